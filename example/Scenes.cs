using System;
using UnityEngine;

/// <summary>
/// The engine's part of the start: which scripts each scene (0 splash, 1 login, 2 main menu, 3 table)
/// puts on which named object. The scene files themselves are engine assets and are not in the repository.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		EngineHost.RegisterScene(0, "Splash",
			new SceneObject("Controller", typeof(SplashManager)),
			new SceneObject("GameSparks", typeof(GameSparksManager), typeof(GameSparks.Platforms.GameSparksUnity)),
			new SceneObject("UltimateController", typeof(UltimateController)),
			new SceneObject("GSHelper", typeof(GSHelper)),
			new SceneObject("Listener", typeof(Listener)),
			new SceneObject("FBHelper", typeof(FBHelper)),
			new SceneObject("NotificationManager", typeof(NotificationManager)));
		EngineHost.RegisterScene(1, "Login",
			new SceneObject("Controller", typeof(FullLoginScript), typeof(Loader)));
		EngineHost.RegisterScene(2, "MainMenu",
			new SceneObject("Controller", typeof(MainMenuController), typeof(SocialController), typeof(ProfileMenuController),
				typeof(BankController), typeof(Purchaser), typeof(InboxController)) { tag = "MainMenuController" },
			new SceneObject("Sound", typeof(SoundManager)),
			new SceneObject("Main Camera", typeof(Camera)));
		EngineHost.RegisterScene(3, "Table",
			new SceneObject("Controller", typeof(InGameController), typeof(InGameCountdown), typeof(CardPositionChecker)),
			new SceneObject("Sound", typeof(SoundManager)),
			new SceneObject("Main Camera", typeof(Camera)));
	}
}
