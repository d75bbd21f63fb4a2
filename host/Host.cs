// The example that does Unity's part: it builds the game's two scenes as the Unity scenes hold them,
// runs the frames, takes typed commands and prints what is on screen (800 by 480, 0 0 at the bottom left).
using System;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Host
{
	// Milliseconds a frame, for about 60 frames a second.
	public static int pace = 16;
	
	public static void Main(string[] args)
	{
		// Only the exact word android as the first argument changes the platform; anything else
		// keeps the Linux player default set in Application.
		if (args.Length > 0 && args[0] == "android") Application.platform = RuntimePlatform.Android;
		
		// start runs 60 frames before the first screen is printed, so the scene that LoadLevel(0)
		// asked for has been built, awoken and started by then.
		start();
		Console.WriteLine(screen());
		
		string line;
		// quit is checked before each read, so after a command that calls Application.Quit the
		// screen is printed once more and the loop ends; end of input also ends it.
		while (!Application.quit && (line = Console.ReadLine()) != null)
		{
			command(line);
			Console.WriteLine(screen());
		}
	}
	
	public static void start()
	{
		// addScene numbers scenes by list position, so the loading scene is level 0 and the game
		// scene level 1; this order is what LoadLevel indexes rely on.
		Application.addScene(loadingScene);
		Application.addScene(gameScene);
		// LoadLevel only records the index; frame builds the scene at the end of the next frame,
		// which is why run follows.
		Application.LoadLevel(0);
		run(60);
	}
	
	public static void run(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			Application.frame();
			// With pace 0, as the tests set it, frames run back to back.
			Thread.Sleep(pace);
		}
	}
	
	////////////////////////////////////////
	
	public static void command(string line)
	{
		// Extra spaces are dropped; an empty line gives no words, so words[0] throws
		// IndexOutOfRangeException and the usage is printed.
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (words[0])
			{
				case "click":
					// The position stays set after the click. The button is down for one frame;
					// frame clears the sets at its end, so the up added next is seen only in the
					// first of the 30 frames run after the switch.
					Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
					Input.buttonsDown.Add(0);
					run(1);
					Input.buttonsUp.Add(0);
					break;
				case "touch":
					// A single touch in the Began phase lasts one frame; there is no ended phase,
					// the array is simply emptied.
					Input.touches = new Touch[] { new Touch { position = new Vector2(float.Parse(words[1]), float.Parse(words[2])), phase = TouchPhase.Began } };
					run(1);
					Input.touches = new Touch[0];
					break;
				case "key":
					// Enum.Parse throws ArgumentException for a name KeyCode lacks, which falls to
					// the usage; only Return, Space, R, Escape and F6 exist.
					KeyCode key = Enum.Parse<KeyCode>(words[1]);
					Input.keysDown.Add(key);
					run(1);
					Input.keysUp.Add(key);
					break;
				case "loaded":
					// Registers both the level and the bike as loaded at once; no frame runs here,
					// the 30 frames after the switch let the game react.
					Menu_LevelSelect.RegisterLevelDidLoad();
					Menu_LevelSelect.RegisterBikeDidLoad();
					break;
				case "finish":
					Menu_LevelSelect.LevelComplete();
					Menu_Ingame.showLevelPassed();
					break;
				case "crash":
					Menu_LevelSelect.LevelCrash();
					Menu_Ingame.showRestartScreen();
					break;
				case "enjoy":
					Menu_Ingame.showEnjoyScreen();
					break;
				default:
					// An unknown word is turned into a FormatException so that it gets the usage
					// rather than a stack trace.
					throw new FormatException();
			}
		}
		catch (Exception e)
		{
			// A command that can't be read prints the usage; what the game throws is printed as Unity's console does.
			bool unread = e is FormatException || e is ArgumentException || e is IndexOutOfRangeException;
			Console.WriteLine(unread ? "usage: click X Y | touch X Y | key Escape|Return|Space|R|F6 | loaded | finish | crash | enjoy (X 0 to 800, Y 0 to 480 from the bottom)" : e.ToString());
			// A failed command runs no frames, so the screen printed after it is unchanged.
			return;
		}
		// 30 frames, about half a second at the default pace, before the screen is printed.
		run(30);
	}
	
	// Each active object that draws or takes clicks, and the instantiated level and bike.
	public static string screen()
	{
		StringBuilder shown = new StringBuilder();
		// FindObjectsOfType gives only objects active in the hierarchy, and each object has one
		// Transform, so each shown object is visited once.
		foreach (Transform item in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			string name = item.gameObject.name;
			if (item.GetComponent<GUITexture>() != null) shown.AppendLine(name + ": texture at " + show(item.GetComponent<GUITexture>().GetScreenRect()));
			if (item.GetComponent<GUIText>() != null) shown.AppendLine(name + ": text \"" + item.GetComponent<GUIText>().text + "\"");
			// Only the level markers get colliders, and each is given a MeshRenderer, whose
			// enabled state is printed.
			if (item.GetComponent<Collider>() != null) shown.AppendLine(name + ": collider at " + show(item.GetComponent<Collider>().rect) + (item.GetComponent<MeshRenderer>().enabled ? ", renderer on" : ", renderer off"));
			// Instantiate names its copies with (Clone), which is how the level and bike show up
			// here.
			if (name.EndsWith("(Clone)")) shown.AppendLine(name);
		}
		return shown.ToString();
	}
	
	static string show(Rect rect)
	{
		// x and y are rounded; width and height print as they are. The Fancy button at 0.75, 0.6
		// prints as 550,268 100x40.
		return rect.x.ToString("0") + "," + rect.y.ToString("0") + " " + rect.width + "x" + rect.height;
	}
	
	////////////////////////////////////////
	
	static GameObject make(string name, GameObject parent, bool active = true)
	{
		GameObject made = new GameObject(name);
		if (parent != null) made.transform.parent = parent.transform;
		// SetActive calls wake, which does nothing while a scene is being built, so no Awake runs
		// before the whole scene exists.
		made.SetActive(active);
		return made;
	}
	
	static GUITexture texture(string name, GameObject parent, float x, float y, bool active = true)
	{
		GUITexture made = make(name, parent, active).AddComponent<GUITexture>();
		made.transform.localPosition = new Vector3(x, y, 0);
		// Every texture is 100 by 40 pixels centred on its position, given as a fraction of the
		// 800 by 480 screen.
		made.pixelInset = new Rect(-50, -20, 100, 40);
		return made;
	}
	
	static MenuButton button(string name, GameObject parent, float x, float y)
	{
		// The caller sets the MenuButton's flag after it is made, which is before any Awake since
		// the scene is still being built.
		return texture(name, parent, x, y).gameObject.AddComponent<MenuButton>();
	}
	
	static void loadingScene()
	{
		make("Loading", null).AddComponent<LoadingScript>();
	}
	
	static void gameScene()
	{
		GameObject camera = make("Main Camera", null);
		camera.AddComponent<Camera>();
		camera.AddComponent<CameraFollow2D>();
		camera.transform.localPosition = new Vector3(0, 0, -10);
		
		GameObject root = make("Persistent", null);
		// Persistent's Awake marks this root to be kept, so it and its children, the banner among
		// them, survive every later LoadLevel.
		Initialiser initialiser = root.AddComponent<Initialiser>();
		Persistent persistent = root.AddComponent<Persistent>();
		root.AddComponent<IASConnect>();
		persistent.adTexture = texture("Banner", root, 0.2f, 0.5f, false);
		persistent.adTexture.gameObject.AddComponent<MenuButton>().adButton = true;
		
		// Intro starts inactive; the initialiser is handed it as startObject.
		GameObject intro = make("Intro", null, false);
		initialiser.startObject = intro;
		button("Fast", intro, 0.75f, 0.8f).fastButton = true;
		button("Fancy", intro, 0.75f, 0.6f).fancyButton = true;
		button("Bikini", intro, 0.75f, 0.4f).bikiniButton = true;
		button("More games", intro, 0.75f, 0.2f).moreGamesButton = true;
		
		GameObject levels = make("Level select", null, false);
		intro.AddComponent<Menu_Intro>().levelSelect = levels;
		Menu_LevelSelect select = levels.AddComponent<Menu_LevelSelect>();
		// Twenty numbered markers and a 21st named undo, in rows of five 150 pixels apart, rows 90
		// pixels down from y 380. Marker 7: (6 % 5) * 150 + 70 = 220, 380 - (6 / 5) * 90 = 290, so
		// 220,290 60x60; undo lands at 70,20.
		for (int i = 1; i <= 21; i++)
		{
			GameObject marker = make(i <= 20 ? i.ToString() : "undo", levels);
			marker.AddComponent<MeshRenderer>();
			marker.AddComponent<Collider>().rect = new Rect(70 + (i - 1) % 5 * 150, 380 - (i - 1) / 5 * 90, 60, 60);
		}
		select.loadingScreen = texture("Loading screen", null, 0.5f, 0.5f, false).gameObject;
		
		GameObject controls = make("Controls", null, false);
		select.mobControls = controls.AddComponent<mobileControlsCS>();
		// The driving controls sit along the bottom at y 0.1, that is 48 - 20 = 28 pixels up.
		initialiser.throttleTexture = texture("Throttle", controls, 0.9f, 0.1f);
		initialiser.brakeTexture = texture("Brake", controls, 0.1f, 0.1f);
		initialiser.leftTexture = texture("Left", controls, 0.3f, 0.1f);
		initialiser.rightTexture = texture("Right", controls, 0.45f, 0.1f);
		initialiser.ollieTexture = texture("Ollie", controls, 0.75f, 0.1f);
		MenuButton undo = button("Undo", controls, 0.1f, 0.9f);
		undo.restartIngame = true;
		// The initialiser gets the GUITextures of the Undo and Exit buttons, whose MenuButton
		// flags handle the clicks.
		initialiser.undoTexture = undo.GetComponent<GUITexture>();
		MenuButton exit = button("Exit", controls, 0.25f, 0.9f);
		exit.exitIngame = true;
		initialiser.exitTexture = exit.GetComponent<GUITexture>();
		
		GameObject levelText = make("Level text", null, false);
		select.phoneText = levelText.AddComponent<iPhoneTextCS>();
		levelText.AddComponent<GUIText>();
		select.moreGamesButton = texture("More games button", null, 0.9f, 0.9f, false);
		select.moreGamesButton.gameObject.AddComponent<MoreGamesButton>();
		
		// The in-game menu is active, but each screen below it starts inactive.
		GameObject ingame = make("Ingame menu", null);
		Menu_Ingame menu = ingame.AddComponent<Menu_Ingame>();
		menu.WinScreen = make("WinScreen", ingame, false);
		button("Next", menu.WinScreen, 0.6f, 0.5f).nextButton = true;
		button("Menu", menu.WinScreen, 0.4f, 0.5f).menuButton = true;
		menu.WinScreenLastLevel = make("WinScreenLastLevel", ingame, false);
		button("Menu", menu.WinScreenLastLevel, 0.4f, 0.5f).menuButton = true;
		menu.RestartScreen = make("RestartScreen", ingame, false);
		button("Restart", menu.RestartScreen, 0.6f, 0.5f).restartButton = true;
		button("Menu", menu.RestartScreen, 0.4f, 0.5f).menuButton = true;
		menu.enjoyScreen = make("enjoyScreen", ingame, false);
		button("Yes", menu.enjoyScreen, 0.6f, 0.5f).yesEnjoyButton = true;
		button("No", menu.enjoyScreen, 0.4f, 0.5f).noRateButton = true;
		menu.rateScreen = make("rateScreen", ingame, false);
		button("Rate", menu.rateScreen, 0.6f, 0.5f).yesRateButton = true;
		button("No", menu.rateScreen, 0.4f, 0.5f).noRateButton = true;
		menu.MenuBackground = make("MenuBackground", ingame, false);
		menu.clickGuard = texture("clickGuard", ingame, 0, 0, false).gameObject;
	}
}
