/*
 * Keeps one object alive across scene loads and holds the game's switches and store addresses.
 * Awake records the instance in self for static callers and marks its object to survive LoadLevel.
 * disableUI hides the in-level overlays, the banner and the level select's more-games button. The
 * three graphics setters each pair a quality level with the bike name that the level select
 * instantiates.
 */
using UnityEngine;

public class Persistent : MonoBehaviour
{
	public static Persistent self;
	
	public static bool testing = false;
	public static bool disableIAS = false;
	public static bool disableAds = false;
	public static bool shownRateScreen = false;
	
	public static string rateURL = "http://store.example/motorcycle-trial";
	public static string moreGamesURL = "http://publisher.example/games";
	
	public GUITexture adTexture;
	
	////////////////////////////////////////
	
	void Awake()
	{
		self = this;
		
		DontDestroyOnLoad(gameObject);
	}
	
	////////////////////////////////////////
	
	// Hides all that is drawn over the level.
	public void disableUI()
	{
		Menu_Ingame.clearMe();
		mobileControlsCS.clearMe();
		iPhoneTextCS.clearMe();
		
		adTexture.gameObject.SetActive(false);
		Menu_LevelSelect.self.moreGamesButton.gameObject.SetActive(false);
	}
	
	////////////////////////////////////////
	
	public static void setGraphicsFast()
	{
		QualitySettings.SetQualityLevel(0);
		Menu_LevelSelect.bikeString = "MotorcycleCS";
	}
	
	public static void setGraphicsFancy()
	{
		QualitySettings.SetQualityLevel(5);
		Menu_LevelSelect.bikeString = "MotorcycleCS";
	}
	
	public static void setGraphicsBikini()
	{
		QualitySettings.SetQualityLevel(5);
		Menu_LevelSelect.bikeString = "MotorcycleCS_Bikini";
	}
}
