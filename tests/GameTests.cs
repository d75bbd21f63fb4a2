/*
 * Drives the game through the host with xunit. The LaunchedGame fixture starts one game for the
 * whole class, with PlayerPrefs in a fresh temp file, a python http.server serving the ad
 * directory, WWW_HOST pointed at it and Console output captured in log. Each test issues host
 * commands through play, which returns only what was printed during those commands, and checks
 * what is shown with GameObject.Find. As all tests share one running game and its PlayerPrefs,
 * each reaches the screen it needs through intro, levelSelect, level or load and puts back the
 * statics it changes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// Launched once, as the host launches it, with a fresh PlayerPrefs file and the stand-in ad server.
public class LaunchedGame : IDisposable
{
	public static StringWriter log = new StringWriter();
	/// <summary>
	/// Four folders up from the test build folder, to the ad files in stubs/adserver.
	/// </summary>
	public static string adServer = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/adserver"));
	public static string address;
	public static string launchLog;
	public static string launchScreen;
	
	Process server;
	
	public LaunchedGame()
	{
		// The temp file exists but is empty, so GetInt reads an empty dictionary and numLoads
		// starts from 0.
		PlayerPrefs.file = Path.GetTempFileName();
		server = serve(adServer, out address);
		// Set before start so that the game's first downloads already go to the local server.
		Environment.SetEnvironmentVariable("WWW_HOST", address);
		Console.SetOut(log);
		Host.pace = 0;
		Host.start();
		// Frames run until the Fancy button is active, that is until the intro is shown.
		GameTests.until(() => GameObject.Find("Fancy") != null);
		launchLog = log.ToString();
		launchScreen = Host.screen();
	}
	
	public static Process serve(string directory, out string address)
	{
		// Port 0 lets the system pick a free port; -u keeps python's output unbuffered so its
		// first line can be read at once.
		Process started = Process.Start(new ProcessStartInfo("python3", "-u -m http.server 0 --bind 127.0.0.1 --directory \"" + directory + "\"") { RedirectStandardOutput = true });
		address = "127.0.0.1:" + started.StandardOutput.ReadLine().Split(' ')[5];
		return started;
	}
	
	public void Dispose()
	{
		server.Kill();
	}
}

public class GameTests : IClassFixture<LaunchedGame>
{
	////////////////////////////////////////	helpers
	
	// Runs host commands and answers what the game printed meanwhile.
	static string play(params string[] commands)
	{
		// The log's length before the commands marks where their output starts.
		int mark = LaunchedGame.log.GetStringBuilder().Length;
		foreach (string command in commands) Host.command(command);
		return LaunchedGame.log.ToString().Substring(mark);
	}
	
	internal static void until(Func<bool> condition)
	{
		// Up to 1000 frames with short sleeps give background downloads time; the assert
		// afterwards fails the test if the condition never came true.
		for (int i = 0; i < 1000 && !condition(); i++)
		{
			Application.frame();
			Thread.Sleep(5);
		}
		Assert.True(condition());
	}
	
	static bool shown(string name)
	{
		return GameObject.Find(name) != null;
	}
	
	// The centre of a shown button or level marker.
	static string at(string name)
	{
		GameObject found = GameObject.Find(name);
		// Level markers are found by their collider and buttons by their texture. Fancy at 550,268
		// 100x40 gives 600 288.
		Rect place = found.GetComponent<Collider>() != null ? found.GetComponent<Collider>().rect : found.GetComponent<GUITexture>().GetScreenRect();
		return (place.x + place.width / 2) + " " + (place.y + place.height / 2);
	}
	
	static void intro()
	{
		if (!shown("Intro"))
		{
			Menu_LevelSelect.showIntro();
			Host.run(30);
		}
	}
	
	static void levelSelect()
	{
		// From the intro this goes through Fancy, which also sets fancy graphics and the plain
		// bike.
		if (shown("Intro"))
		{
			play("click " + at("Fancy"));
		}
		else
		{
			Menu_LevelSelect.show();
			Host.run(30);
		}
	}
	
	// Plays level 1, 2 or 3 from the level select.
	static void level(int number)
	{
		// With levelMax 3, levels 1 to 3 can be clicked.
		PlayerPrefs.SetInt("levelMax", 3);
		levelSelect();
		play("click " + at(number.ToString()), "loaded");
	}
	
	// Loads any level as the level select's own call does.
	static void load(int number)
	{
		// Loads any level directly, whatever levelMax is, and then reports it loaded.
		Menu_LevelSelect.LoadLevel(number);
		Host.run(2);
		play("loaded");
	}
	
	static void adverts()
	{
		until(() => IASConnect.has_downloaded_adverts && IASConnect.pendingAdverts.Count == 0);
	}
	
	static void thirtyMinutes()
	{
		// The loop runs 108001 frames, just over 1800 seconds of Time.time at 60 frames a second.
		for (int i = 0; i <= 30 * 60 * 60; i++) Application.frame();
	}
	
	////////////////////////////////////////	the screens and buttons
	
	[Fact]
	public void launchCountsAndShowsTheIntro()
	{
		// Exactly 1 holds because the fixture's PlayerPrefs file started empty.
		Assert.Equal(1, PlayerPrefs.GetInt("numLoads"));
		Assert.Contains("Times Loaded: 1", LaunchedGame.launchLog);
		Assert.Contains("Fancy: texture", LaunchedGame.launchScreen);
	}
	
	[Fact]
	public void bannerShowsASlotImageAndOpensItsLink()
	{
		intro();
		until(() => shown("Banner"));
		Host.run(30);
		GUITexture banner = Persistent.self.adTexture;
		string slot = AdvertButton.adURL.Split('/').Last();
		Assert.Contains(slot, new string[] { "1a", "1b" });
		// The texture holds the PNG file's raw bytes, so it must equal the served file.
		Assert.Equal(File.ReadAllBytes(Path.Combine(LaunchedGame.adServer, "img", slot + ".png")), ((Texture2D) banner.texture).data);
		Assert.Equal((0.2f, 0.5f), (banner.transform.localPosition.x, banner.transform.localPosition.y));
		Assert.Contains("OpenURL: http://adserver.example/go/" + slot, play("click " + at("Banner")));
	}
	
	[Fact]
	public void graphicsButtonsSetQualityAndBikeAndOpenTheLevelSelect()
	{
		foreach ((string button, int quality, string bike) in new[] { ("Fast", 0, "MotorcycleCS"), ("Fancy", 5, "MotorcycleCS"), ("Bikini", 5, "MotorcycleCS_Bikini") })
		{
			intro();
			// Cleared so that a bike name left by an earlier test cannot pass.
			Menu_LevelSelect.bikeString = null;
			Assert.Contains("SetQualityLevel: " + quality, play("click " + at(button)));
			Assert.Equal(bike, Menu_LevelSelect.bikeString);
			Assert.True(shown("Level select"));
			Assert.False(shown("Intro"));
		}
	}
	
	// The only test that opens more than three levels, as F6 opens them all for good; it also takes
	// the exit in test mode, which F6 turns on.
	[Fact]
	public void levelSelectOpensLevelsUpToLevelMaxAndLoadsTheClickedOne()
	{
		adverts();
		PlayerPrefs.SetInt("levelMax", 3);
		levelSelect();
		// Markers above levelMax have their renderer on; the others have it off.
		for (int i = 1; i <= 20; i++) Assert.Equal(i > 3, GameObject.Find(i.ToString()).GetComponent<MeshRenderer>().enabled);
		play("click " + at("4"));
		Assert.True(shown("Level select"));
		Assert.False(shown("lev_4(Clone)"));
		
		// Host.command rather than play, to check the loading screen and the new objects before
		// loaded is sent.
		Host.command("click " + at("3"));
		Assert.True(shown("Loading screen"));
		Assert.True(shown("lev_3(Clone)"));
		Assert.True(shown(Menu_LevelSelect.bikeString + "(Clone)"));
		Vector3 banner = Persistent.self.adTexture.transform.localPosition;
		Assert.Equal((0.5f, 0.2f), (banner.x, banner.y));
		play("loaded");
		
		try
		{
			levelSelect();
			// F6 opens every level and sets Persistent.testing, which the finally block resets
			// because the game is shared.
			play("key F6");
			for (int i = 1; i <= 20; i++) Assert.False(GameObject.Find(i.ToString()).GetComponent<MeshRenderer>().enabled);
			play("click " + at("20"), "loaded");
			Assert.DoesNotContain("Level Exited", play("click " + at("Exit")));
			Assert.False(shown("Controls") || shown("Level text") || shown("More games button") || shown("Level select"));
		}
		finally
		{
			Persistent.testing = false;
		}
	}
	
	[Fact]
	public void loadedLevelShowsControlsTextAndMoreGames()
	{
		int plays = PlayerPrefs.GetInt("numPlays");
		level(2);
		Assert.True(shown("Controls") && shown("More games button"));
		Assert.Equal("LEVEL 2", GameObject.Find("Level text").GetComponent<GUIText>().text);
		Assert.Equal(plays + 1, PlayerPrefs.GetInt("numPlays"));
	}
	
	[Fact]
	public void finishShowsTheWinScreenAndNextGoesOn()
	{
		level(1);
		play("finish");
		Assert.True(shown("WinScreen"));
		play("click " + at("Next"), "loaded");
		Assert.True(shown("lev_2(Clone)"));
		Assert.Equal("LEVEL 2", GameObject.Find("Level text").GetComponent<GUIText>().text);
		
		// The first Next after level 12 shows the rate screen; once it has been shown, the same
		// Next goes straight on to level 13.
		load(12);
		play("finish");
		play("click " + at("Next"));
		Assert.True(shown("rateScreen"));
		Assert.Contains("OpenURL: " + Persistent.rateURL, play("click " + at("Rate")));
		Assert.True(shown("Level select"));
		load(12);
		play("finish");
		play("click " + at("Next"));
		Assert.False(shown("rateScreen"));
		Assert.True(shown("lev_13(Clone)"));
		
		load(20);
		play("finish");
		Assert.True(shown("WinScreenLastLevel"));
		play("click " + at("Menu"));
		Assert.True(shown("Level select"));
	}
	
	[Fact]
	public void crashAndRestartRebuildOnlyTheBike()
	{
		level(3);
		string bikeName = Menu_LevelSelect.bikeString + "(Clone)";
		GameObject levelShown = GameObject.Find("lev_3(Clone)");
		play("crash");
		Assert.True(shown("RestartScreen"));
		foreach (string restart in new string[] { "click " + at("Restart"), "key R" })
		{
			GameObject bike = GameObject.Find(bikeName);
			play(restart, "loaded");
			Assert.Same(levelShown, GameObject.Find("lev_3(Clone)"));
			Assert.NotSame(bike, GameObject.Find(bikeName));
			// Exactly one bike remains, so a restart does not leave the old one beside the new.
			Assert.Single(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.gameObject.name == bikeName);
			Assert.True(shown("Controls"));
		}
	}
	
	[Fact]
	public void exitAndMenuReturnToTheLevelSelectAndRecordTheLevelLeft()
	{
		level(3);
		Assert.Contains("Level Exited: 3", play("click " + at("Exit")));
		Assert.True(shown("Level select"));
		Assert.False(shown("lev_3(Clone)") || shown("Controls"));
		level(2);
		play("crash");
		Assert.Contains("Level Exited: 2", play("click " + at("Menu")));
		Assert.True(shown("Level select"));
	}
	
	[Fact]
	public void moreGamesOpensThePublisherPage()
	{
		level(1);
		Assert.Contains("OpenURL: " + Persistent.moreGamesURL, play("click " + at("More games button")));
		intro();
		Assert.Contains("OpenURL: " + Persistent.moreGamesURL, play("click " + at("More games")));
	}
	
	[Fact]
	public void escapeAndUndoGoBackAndEscapeInTheIntroQuits()
	{
		intro();
		levelSelect();
		play("key Escape");
		Assert.True(shown("Intro"));
		levelSelect();
		play("click " + at("undo"));
		Assert.True(shown("Intro"));
		Assert.False(shown("Level select"));
		// Quit here only sets Application.quit, which frame does not read, so the remaining tests
		// still run.
		Assert.Contains("Application.Quit", play("key Escape"));
	}
	
	[Fact]
	public void touchesActAsClicksOnAndroid()
	{
		// platform is a shared static, so the finally block puts back the default.
		Application.platform = RuntimePlatform.Android;
		try
		{
			intro();
			PlayerPrefs.SetInt("levelMax", 3);
			play("touch " + at("Fancy"));
			Assert.True(shown("Level select"));
			play("touch " + at("2"), "loaded");
			Assert.True(shown("lev_2(Clone)"));
		}
		finally
		{
			Application.platform = RuntimePlatform.LinuxPlayer;
		}
	}
	
	[Fact]
	public void enjoyYesLeadsToTheRateScreenWhoseNoGoesOn()
	{
		level(2);
		play("enjoy");
		Assert.True(shown("enjoyScreen"));
		Assert.False(shown("Controls"));
		play("click " + at("Yes"));
		Assert.True(shown("rateScreen"));
		Assert.False(shown("enjoyScreen"));
		play("click " + at("No"), "loaded");
		Assert.True(shown("lev_3(Clone)"));
	}
	
	////////////////////////////////////////	the advert list's rules
	
	[Fact]
	public void slotsAreFoundByAPartOfTheirName()
	{
		adverts();
		// A slot matches on the start of its name, as 1 finds a slot such as 1a; no slot starts
		// with 2.
		Assert.True(IASConnect.isSlotAvailable("1"));
		Assert.StartsWith("1", IASConnect.advertFromID("1").getSlotName());
		Assert.StartsWith("3", IASConnect.advertFromID("3").getSlotName());
		Assert.False(IASConnect.isSlotAvailable("2"));
	}
	
	// After 30 minutes the list is downloaded again, and a lookup while it downloads leaves the download
	// going; from a closed port, or as a list that cannot be read, it gives no banner, and the next
	// lookup downloads it again.
	[Fact]
	public void advertListIsDownloadedAgainAfterThirtyMinutes()
	{
		string unreadable = Directory.CreateTempSubdirectory().FullName;
		Directory.CreateDirectory(Path.Combine(unreadable, "ad"));
		// A list file that is HTML, not JSON.
		File.WriteAllText(Path.Combine(unreadable, "ad", "10.json"), "<html>");
		Process server = LaunchedGame.serve(unreadable, out string unreadableAddress);
		try
		{
			adverts();
			Assert.NotNull(IASConnect.advertFromID("1"));
			// Nothing listens on port 1, so that download fails.
			foreach (string address in new string[] { "127.0.0.1:1", unreadableAddress })
			{
				thirtyMinutes();
				Environment.SetEnvironmentVariable("WWW_HOST", address);
				WWW before = IASConnect.jsonWWW;
				Assert.Null(IASConnect.advertFromID("1"));
				WWW asked = IASConnect.jsonWWW;
				Assert.NotSame(before, asked);
				// A lookup during the download leaves the same download going.
				Assert.False(IASConnect.isSlotAvailable("1"));
				Assert.Same(asked, IASConnect.jsonWWW);
				until(() => asked.progress == 1);
				level(1);
				play("finish");
				Assert.False(shown("Banner"));
			}
			// With the address back, the list downloads again on the next lookups.
			Environment.SetEnvironmentVariable("WWW_HOST", LaunchedGame.address);
			until(() => IASConnect.isSlotAvailable("1"));
			thirtyMinutes();
			// Thirty more minutes make the list stale again, so a lookup gives nothing until it is
			// downloaded.
			Assert.Null(IASConnect.advertFromID("1"));
			adverts();
			Assert.NotNull(IASConnect.advertFromID("1"));
		}
		finally
		{
			server.Kill();
			Environment.SetEnvironmentVariable("WWW_HOST", LaunchedGame.address);
		}
	}
}
