/*
 * Registers a preloader scene and an empty menu scene, then expects one frame to leave the engine
 * on the menu.
 */
using UnityEngine;
using Xunit;

public class StartTests : TestBase
{
	[Fact]
	public void PreloaderLoadsTheMenu()
	{
		Engine.Scenes["preloader"] = () => new GameObject().AddComponent<Preloader>();
		Engine.Scenes["menu"] = () => { };
		Engine.LoadScene("preloader");
		Engine.Frame();
		Assert.Equal("menu", Engine.Scene);
	}
}
