/*
 * Drives the main menu in a built menu scene: the play button's ad, connection and scene change,
 * the connection error path, the return from a game, the store and cross-promo buttons with
 * quitting, and the rules and translation labels under a chosen system language. Open registers
 * two scene builders, one making the OnlineManager, the ad manager and a PhotonConnection whose
 * buttons and screens are plain objects, the other making nothing, then loads the menu. Tests set
 * static flags on Advertisement, PhotonNetwork and Input before stepping frames.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class MenuTests : TestBase
{
	PhotonConnection menu;

	[Fact]
	public void PlayShowsTheAdThenLoadsTheGameOrTheMenuAgainWhenSkipped()
	{
		Open();
		Advertisement.Ready = true;
		// A skipped ad is expected to cancel play: the scene stays menu, nothing connects and the
		// fade is hidden again; a finished ad then loads the game and joins a room.
		Advertisement.Result = ShowResult.Skipped;
		menu.StartGame();
		Run(1f);
		Assert.Equal("menu", Engine.Scene);
		Assert.False(PhotonNetwork.connected);
		Assert.False(menu.fade.gameObject.activeSelf);
		Advertisement.Result = ShowResult.Finished;
		menu.StartGame();
		Run(1f);
		Assert.Equal("game", Engine.Scene);
		Assert.True(PhotonNetwork.inRoom);
	}

	[Fact]
	public void FailedConnectionShowsTheErrorAndResetsPlay()
	{
		Open();
		PhotonNetwork.ServerReachable = false;
		menu.StartGame();
		// The block is checked in the failure's own frame: the animation would hide it a frame later.
		for (int i = 0; i < 50 && !menu.connection_error_screen.activeSelf; i++)
			Engine.Frame();
		Assert.True(menu.connection_error_screen.activeSelf);
		Assert.False(menu.play.block.activeSelf);
		Assert.False(menu.fade.gameObject.activeSelf);
	}

	[Fact]
	public void BackFromAGameRunsTheAdAndPlaysAmbientAgain()
	{
		Open();
		Advertisement.Ready = true;
		menu.StartGame();
		Run(1f);
		// Marks the exit as coming from a game, with the ambient sound paused, before the menu
		// scene loads again.
		OnlineManager.Instance.exit_to_menu = true;
		OnlineManager.Instance.audio_source_ambient.Pause();
		Engine.LoadScene("menu");
		Engine.Frame();
		// In the first frame the fade shows and the flag is consumed; by the next the fade is
		// gone, ambient plays again and the network is disconnected.
		Assert.True(menu.fade.gameObject.activeSelf);
		Assert.False(OnlineManager.Instance.exit_to_menu);
		Engine.Frame();
		Assert.False(menu.fade.gameObject.activeSelf);
		Assert.True(OnlineManager.Instance.audio_source_ambient.isPlaying);
		Assert.False(PhotonNetwork.connected);
	}

	[Fact]
	public void MenuButtonsOpenCrossPromoAndTheStoreAndQuit()
	{
		Open();
		var log = new StringWriter();
		TextWriter console = Console.Out;
		// Console output is captured to read the store address passed to OpenURL, and restored
		// before asserting so a failure still prints.
		Console.SetOut(log);
		menu.RateUs();
		Console.SetOut(console);
		Assert.Contains("OpenURL market://details?id=", log.ToString());
		menu.MoreGames();
		// By the time Escape quits, MoreGames is expected to have opened the cross-promo screen.
		Input.keysDown.Add(KeyCode.Escape);
		Run(1f);
		Assert.True(menu.crosspromo.activeSelf);
		Assert.True(Engine.Quit);
	}

	[Fact]
	public void RulesTellTheRoleInTheSystemLanguage()
	{
		var game = new GameObject().AddComponent<GameManager>();
		game.PlayerIsHunter = true;
		// The rules text is expected to name the role set in GameManager: hunter in Russian,
		// student in English.
		Assert.Contains("Поймать всех студентов", Rules(SystemLanguage.Russian));
		game.PlayerIsHunter = false;
		Assert.StartsWith("You are a Student", Rules(SystemLanguage.English));
	}

	[Fact]
	public void TranslationsFollowTheSystemLanguage()
	{
		Application.systemLanguage = SystemLanguage.Russian;
		var label = new GameObject().AddComponent<Text>();
		label.gameObject.AddComponent<TranslationLabel>().Parameter = "Comics_Skip";
		var skip = new GameObject().AddComponent<SkipButton>();
		var caption = new GameObject().AddComponent<Text>();
		// SkipButton is expected to translate the Text on its child, not on its own object.
		caption.transform.parent = skip.transform;
		// The translated image gets both sprites; with Russian set its Image is expected to show
		// Rus.
		var image = new GameObject().AddComponent<Image>().gameObject.AddComponent<TranslateLabelImage>();
		image.Rus = new Sprite();
		image.Eng = new Sprite();
		Engine.Frame();
		Assert.Equal("Пропустить", label.text);
		Assert.Equal("Пропустить", caption.text);
		Assert.Same(image.Rus, image.LabelImage.sprite);
	}

	[Fact]
	public void TranslationLabelWithoutTextSetsNothing()
	{
		new GameObject().AddComponent<TranslationLabel>().Parameter = "Comics_Skip";
		// Record.Exception returns null when the frame throws nothing, so a label with no Text is
		// only passed over.
		Assert.Null(Record.Exception(() => Engine.Frame()));
	}

	void Open()
	{
		Engine.Scenes["menu"] = Menu;
		Engine.Scenes["game"] = () => { };
		Engine.LoadScene("menu");
		Engine.Frame();
	}

	void Menu()
	{
		// Each object is built inactive and switched on after its fields are set, so its startup
		// code sees them already filled.
		GameObject online = Hidden("online");
		var manager = online.AddComponent<OnlineManager>();
		manager.audio_source_ambient = online.AddComponent<AudioSource>();
		manager.audio_source_button = online.AddComponent<AudioSource>();
		online.SetActive(true);
		new GameObject("ads").AddComponent<AdColonyManager>();
		GameObject go = Hidden("menu");
		menu = go.AddComponent<PhotonConnection>();
		menu.play = Button();
		menu.more_games = Button();
		menu.rate_us = Button();
		menu.exit = Button();
		menu.fade = new GameObject("fade").AddComponent<Image>();
		menu.connection_error_screen = Hidden("error");
		menu.crosspromo = Hidden("crosspromo");
		go.SetActive(true);
	}

	static GameObject Hidden(string name)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	/// <summary>
	/// A menu button: a TextAnimation with a hidden block object, which a failed connection is
	/// expected to leave hidden, and an Image label.
	/// </summary>
	static TextAnimation Button()
	{
		var button = new GameObject().AddComponent<TextAnimation>();
		button.block = Hidden("block");
		button.label = new GameObject().AddComponent<Image>();
		return button;
	}

	static string Rules(SystemLanguage language)
	{
		Application.systemLanguage = language;
		var rules = new GameObject().AddComponent<Rules>();
		rules.Label = rules.gameObject.AddComponent<Text>();
		Engine.Frame();
		return rules.Label.text;
	}
}
