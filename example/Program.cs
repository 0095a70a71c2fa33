// The engine's part: what the scene and prefab files would hold, then frames with the user's input.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.UI;

const int Ground = 8;
string adServiceFile = Path.Combine(Path.GetTempPath(), "ad_service.json");
File.WriteAllText(adServiceFile, "{\"ad_service\": {\"service\": \"UNITY\"}}");

Engine.Scenes["preloader"] = () => Obj("Preloader").AddComponent<Preloader>();

Engine.Scenes["menu"] = () =>
{
	GameObject manager = Obj("OnlineManager");
	OnlineManager online = manager.AddComponent<OnlineManager>();
	online.audio_source_ambient = manager.AddComponent<AudioSource>();
	online.audio_source_button = manager.AddComponent<AudioSource>();
	Obj("AdColonyManager").AddComponent<AdColonyManager>();
	Obj("VideoPriority").AddComponent<VideoPriority>().json_url = new Uri(adServiceFile).AbsoluteUri;

	GameObject canvas = Obj("Canvas");
	canvas.AddComponent<Canvas>();
	PhotonConnection menu = Obj("PhotonConnection", canvas).AddComponent<PhotonConnection>();
	menu.play = TextAnim("play", canvas);
	menu.more_games = TextAnim("more_games", canvas);
	menu.rate_us = TextAnim("rate_us", canvas);
	menu.exit = TextAnim("exit", canvas);
	menu.fade = Obj("fade", canvas).AddComponent<Image>();
	menu.connection_error_screen = Obj("connection_error_screen", canvas, default, false);
	menu.crosspromo = Obj("crosspromo", canvas, default, false);
	menu.start_play = Obj("start_play", canvas).AddComponent<Button>();
	menu.reconnect_button = Obj("reconnect_button", menu.connection_error_screen).AddComponent<Button>();
};

Engine.Scenes["game"] = () =>
{
	Obj("GameManager").AddComponent<GameManager>();
	GameObject ground = Obj("ground", null, new Vector3(0f, -0.5f, 0f));
	ground.layer = Ground;
	ground.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
	BuildPlayer();

	GameObject canvas = Obj("Canvas");
	Canvas canvasComponent = canvas.AddComponent<Canvas>();
	UseBar bar = Obj("use_bar", canvas, default, false).AddComponent<UseBar>();
	bar.filler = Obj("filler", bar.gameObject).AddComponent<Image>();
	bar.normal_color = Color.white;
	bar.special_color = new Color(1f, 0.3f, 0.3f);
	canvas.AddComponent<CanvasElements>().UseBar = bar;
	TouchInput touch = canvas.AddComponent<TouchInput>();
	touch.canvas = canvasComponent;
	GameObject stick = Obj("stick", canvas);
	stick.AddComponent<Stick>();
	touch.Stick = stick.AddComponent<RectTransform>();
	touch.Stick.sizeDelta = new Vector2(200f, 200f);
	touch.StickPoint = Obj("stick_point", stick).AddComponent<RectTransform>();
	Obj("rules", canvas).AddComponent<Rules>().Label = Obj("rules_text", canvas).AddComponent<Text>();

	AmbienceSound ambience = Obj("ambience").AddComponent<AmbienceSound>();
	ambience.source = ambience.gameObject.AddComponent<AudioSource>();
	ambience.clips = new[] { new AudioClip { name = "wind" } };

	GameObject bot = Obj("BotVictim2", null, new Vector3(10f, 2.25f, 10f));
	bot.AddComponent<Rigidbody>().useGravity = false;
	VictimDetection detection = Detection(bot);
	GameObject botView = Obj("phantom", bot);
	botView.AddComponent<PhotonView>();
	Phantom phantom = botView.AddComponent<Phantom>();
	phantom.bot = true;
	phantom.victim = botView.AddComponent<Victim>();
	AttackVictim attack = Obj("attack", canvas).AddComponent<AttackVictim>();
	attack.victim = phantom.victim;
	attack.victim_detection = detection;
	attack.image = attack.gameObject.AddComponent<Image>();

	GameObject chestObject = Obj("chest", null, new Vector3(-5f, 0.5f, 8f));
	chestObject.AddComponent<PhotonView>();
	ChestDetection chest = chestObject.AddComponent<ChestDetection>();
	chest.open_sound = chestObject.AddComponent<AudioSource>();
	chest.doll = Obj("doll", chestObject, default, false);
	chest.doll.AddComponent<PhotonView>();
	DollDetection doll = chest.doll.AddComponent<DollDetection>();
	OpenChest open = Obj("open_chest", canvas).AddComponent<OpenChest>();
	open.chest = chest;
	open.ChestIcon = open.gameObject.AddComponent<Image>();
	Obj("take_doll", canvas).AddComponent<TakeDoll>().doll = doll;
};

for (int i = 0; i <= 2; i++)
	Engine.Prefabs["OtherPlayerVictim" + i] = () => Avatar(false);
Engine.Prefabs["OtherPlayerHunter"] = () => Avatar(true);

// The user's environment: an ad video is ready and watched to the end.
Advertisement.Ready = true;
Advertisement.Result = ShowResult.Finished;

Engine.LoadScene("preloader");
Run(1f);
UnityEngine.Object.FindObjectOfType<PhotonConnection>().StartGame();
for (int i = 0; i < 500 && Engine.Scene != "game"; i++)
	Engine.Frame();
Run(0.5f);

Vector3 before = Player.Instance.transform.position;
RectTransform stickRect = TouchInput.instance.Stick;
// A finger 100 px above the stick's centre pushes it straight ahead.
var finger = new Vector2(stickRect.anchorMin.x * Screen.width, stickRect.anchorMin.y * Screen.height + 100f);
Input.touches.Add(new Touch { fingerId = 0, position = finger, phase = TouchPhase.Began });
UnityEngine.Object.FindObjectOfType<Stick>().OnPointerEnter(new PointerEventData { pointerId = 0 });
Engine.Frame();
Input.touches[0] = new Touch { fingerId = 0, position = finger, phase = TouchPhase.Stationary };
Run(1.5f);
Input.touches.Clear();
Run(0.5f);

Console.WriteLine("scene: " + Engine.Scene);
Console.WriteLine("player position before the walk: " + before + ", after: " + Player.Instance.transform.position);
Console.WriteLine("player HP: " + Player.Instance.Hp);

static void Run(float seconds)
{
	for (int i = 0; i < (int)(seconds / 0.02f); i++)
		Engine.Frame();
}

static GameObject Obj(string name, GameObject parent = null, Vector3 at = default, bool active = true)
{
	var go = new GameObject(name);
	if (parent != null)
		go.transform.parent = parent.transform;
	go.transform.localPosition = at;
	go.SetActive(active);
	return go;
}

static TextAnimation TextAnim(string name, GameObject canvas)
{
	TextAnimation text = Obj(name, canvas).AddComponent<TextAnimation>();
	text.block = Obj(name + "_block", canvas, default, false);
	text.label = Obj(name + "_label", text.gameObject).AddComponent<Image>();
	return text;
}

// The avatar's trigger stays off until Phantom starts it.
static VictimDetection Detection(GameObject parent)
{
	GameObject go = Obj("victim_detection", parent);
	var trigger = go.AddComponent<BoxCollider>();
	trigger.isTrigger = true;
	trigger.enabled = false;
	return go.AddComponent<VictimDetection>();
}

static GameObject Avatar(bool hunter)
{
	GameObject root = Obj(hunter ? "OtherPlayerHunter" : "OtherPlayerVictim");
	root.AddComponent<Rigidbody>().useGravity = false;
	if (hunter)
		root.AddComponent<HunterAnimation>().Tentacles = new Animator[0];
	else
	{
		root.AddComponent<VictimAnimation>();
		Detection(root);
	}
	return root;
}

static BobbingStructure Stage(string key, float period)
{
	return new BobbingStructure
	{
		key = key, running = key.EndsWith("_Run"), period = period,
		vertical_amplitude = 0.1f, vertical = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f)),
		slope_amplitude = 2f, slope = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 1f), new Keyframe(0.75f, -1f), new Keyframe(1f, 0f)),
	};
}

// Built inactive so that PlayerVoice is wired before its Awake; the markers are found once active.
static void BuildPlayer()
{
	var head = new Vector3(0f, 1.8f, 0f);
	GameObject go = Obj("player", null, new Vector3(0f, 2.25f, 0f), false);
	go.tag = "Player";
	Player player = go.AddComponent<Player>();
	MoveController move = go.AddComponent<MoveController>();
	move.JumpCheckMask = 1 << Ground;
	Rigidbody body = go.AddComponent<Rigidbody>();
	body.useGravity = false;
	body.constraints = RigidbodyConstraints.FreezeRotation;
	go.AddComponent<CapsuleCollider>().height = move.WalkBodySize;
	go.AddComponent<PlayerActions>();
	HPRegen regen = go.AddComponent<HPRegen>();
	regen.HP = 1f;
	regen.TickTime = 1f;
	for (int i = 0; i < 3; i++)
		go.AddComponent<AudioSource>();
	PlayerVoice voice = player.Voice = go.AddComponent<PlayerVoice>();
	voice.Pain = Resources.LoadAll<AudioClip>("sfx/pain/male/");

	GameObject camera = Obj("camera", Obj("vertical", go, head));
	camera.tag = "MainCamera";
	camera.AddComponent<Camera>();
	GameObject headObject = Obj("head", Obj("slope", go, head));
	HeadLeveling leveling = headObject.AddComponent<HeadLeveling>();
	// Bobbing moves its own child of the head, so leveling and bobbing don't fight over one transform.
	HeadBobbing bobbing = Obj("bob", headObject).AddComponent<HeadBobbing>();
	bobbing.BobbingStages.Add(Stage("Stand", 0.5f));
	bobbing.BobbingStages.Add(Stage("Stand_Run", 0.35f));
	Obj("head_stand_position", go, head);
	Obj("head_crouch_position", go, new Vector3(0f, 0.8f, 0f));
	Obj("head_crawl_position", go, new Vector3(0f, 0.2f, 0f));
	GameObject heart = Obj("heart", go);
	heart.AddComponent<AudioSource>();
	heart.AddComponent<HpMeter>().Pitch = new Vector2(1f, 2f);
	Obj("as_voice", go).AddComponent<AudioSource>();

	// Player, MoveController and PlayerVoice FillReferences (MoveController's is internal).
	go.SendMessage("FillReferences");
	go.SetActive(true);
	leveling.FillReferences();
}
