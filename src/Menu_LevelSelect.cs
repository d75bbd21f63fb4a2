/*
 * Runs level selection and level loading through static state shared with the menus. LoadLevel
 * records the requested number in levelCache; this object's LateUpdate then calls
 * continueLoadingLevel, which instantiates the "lev_N" prefab and the bike from Resources.
 * RegisterLevelDidLoad and RegisterBikeDidLoad set one flag each, and LoadingComplete runs when
 * both are set. Level buttons are scene objects named by their number, and a button is playable
 * when its MeshRenderer is disabled.
 */
using UnityEngine;

public class Menu_LevelSelect : MonoBehaviour
{

	public	static string bikeString="MotorcycleCS";
	
	public GameObject loadingScreen;
	
	public mobileControlsCS		mobControls;
	public	iPhoneTextCS      phoneText;
	
	public GUITexture moreGamesButton;
	
	public static Menu_LevelSelect self;
	
	public static bool playing = false;
	public static bool loading = false;
	
	public static bool has_selected_one_level = false;
	
	static bool needsRefresh = false;
	
	int frameCount = 0;
	bool escWasDown = false;
	
	void Awake()
	{
		self = this;
	}
	
	/// <summary>
	/// -1 means no load is pending; any other value is a level number waiting for LateUpdate.
	/// </summary>
	static int levelCache = -1;
	
	void refresh()
	{
		needsRefresh = false;
		
		// Turn off renderers for passed levels
		
		if (PlayerPrefs.GetInt("levelMax") == 0) { PlayerPrefs.SetInt("levelMax" , 1); }
		
		// Disabling a number's renderer unlocks it, since Update only loads levels whose renderer
		// is off. Example: levelMax 3 turns off "1", "2" and "3"; a stored 0 is first raised to 1
		// so level 1 is always open.
		for (int i=1;i<PlayerPrefs.GetInt("levelMax")+1;i++)
		{
			GameObject.Find( i.ToString() ).GetComponent<MeshRenderer>().enabled = false;	
		}
		
		if (Persistent.testing)
		{	
			for (int i=1;i<21;i++)
			{
				GameObject.Find( i.ToString() ).GetComponent<MeshRenderer>().enabled = false;	
			}
		}		
	}
	
	static GameObject bikeInstance;
	static GameObject levelInstance;
	
	public static int currentLevelID = 0;
	
	
	public static string currentLevel = "lev_1";
	
	public static int levelFrameCount = 0;
	
	void FixedUpdate()
	{
		if (playing)
		{
			levelFrameCount ++;
		}
		
		frameCount ++;
	}
	
	static bool level_has_loaded = false;
	static bool bike_has_loaded = false;
	
	/// <summary>
	/// Result of the simpleAdvert call made when a level spawns; LevelComplete and LevelCrash show
	/// the advert image only if it is true.
	/// </summary>
	static bool adDidLoad = false;
	
	void LateUpdate()
	{
		if (levelCache > -1)
		{
			continueLoadingLevel(levelCache);
		}
	}
	
	void Update()
	{
		if (needsRefresh == true)
		{
			refresh();
		}
		
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		
		
		if (Input.GetKeyDown(KeyCode.F6))
		{
			if (!Persistent.testing)
			{
				Persistent.testing = true;
				refresh();
			}
		}
	
		RaycastHit hit;
		
		if (Physics.Raycast(ray, out hit))
		{
			// Loads on a click over any object whose renderer is off, parsing the object's name as
			// the level number.
			if (Input.GetMouseButtonDown(0))	// only effective for mouse only
			{
				if (hit.collider != null && hit.collider.gameObject.GetComponent<MeshRenderer>() != null) 
				{
					if (hit.collider.gameObject.GetComponent<MeshRenderer>().enabled == false)
					{		
						int clicked = int.Parse(hit.collider.gameObject.name);
						LoadLevel(clicked);
					} 
					
					if (hit.collider.gameObject.name == "undo")
					{
						Menu_LevelSelect.showIntro();
					}
				}
			}
		}
		
		foreach (Touch touch in Input.touches)
		{
	    	if (touch.phase == TouchPhase.Began ) {
	    		Ray ray2 = Camera.main.ScreenPointToRay(touch.position);
				
				RaycastHit hit2;

				if (Physics.Raycast(ray2, out hit2)) 
				{
					if (hit2.collider.gameObject.GetComponent<MeshRenderer>().enabled == false)
					{
						if (loadingScreen != null)
						{
							loadingScreen.SetActive(true);
						}
						
						int clicked = int.Parse(hit2.collider.gameObject.name);
						LoadLevel(clicked);
					}
				}
	    	}
	    }
		
		
		if (!loading && !playing)
		{
			// Escape returns to the intro only when neither loading nor playing, and only after
			// both the press and the release were seen here.
			if (Input.GetKeyUp(KeyCode.Escape)) 
			{   	
				if (escWasDown)	Menu_LevelSelect.showIntro();
				escWasDown = false;
			}
			
			if (Input.GetKeyDown(KeyCode.Escape)) 
			{
				escWasDown = true;
			}
		}
	}
	
	/////////////////////////////////////////////
	
	public static void showIntro()
	{
		ClearLevel(false);
		
		self.gameObject.SetActive(false);
		Menu_Intro.self.gameObject.SetActive(true);
		
		Persistent.self.adTexture.gameObject.SetActive(false);
		self.moreGamesButton.gameObject.SetActive(false);
		
		GoogleAnalytics.recordEvent ("Level Select");
		
		Persistent.self.adTexture.gameObject.SetActive(false);
	}
	
	
	public static void ClearLevel(bool reloadingSameLevel = false)
	{
			if (bikeInstance != null ) 
			{
				GameObject.Destroy(bikeInstance);
				bike_has_loaded = false;
			}
			
			// A same-level reload keeps the level object and currentLevelID and replaces only the
			// bike.
			if (reloadingSameLevel == false)
			{				
				if (levelInstance != null )
				{							
					GameObject.Destroy(levelInstance);
					level_has_loaded = false;
				}
				
				// Resetting the ID to 0 makes the next LoadLevel, even for the same number, count
				// as a new level and instantiate it afresh.
				currentLevelID = 0;
			}
			
			Menu_Ingame.clearMe();

			mobileControlsCS.clearMe();

			iPhoneTextCS.clearMe();
			
			playing = false;	
			
			levelFrameCount = 0;
	}
	
	public static void nextLevel()
	{	
		if (!Persistent.disableAds)
		{
			AdHandler.showLargeAd();
		}
		
		LoadLevel(currentLevelID+1);
	}
	
	public static void restartLevel()
	{
		LoadLevel(currentLevelID);
	}
	
	public static void LoadLevel(int inLevel)
	{	
		loading = true;
		self.gameObject.SetActive(true);
		
		has_selected_one_level = true;
		
		levelCache = inLevel;
		
		Persistent.self.adTexture.gameObject.SetActive(false);
		
		// A different level clears the old one, shows the loading screen and leaves spawning to
		// LateUpdate; the same level, as from restartLevel, clears only the bike and respawns it
		// straight away.
		if (inLevel != currentLevelID)
		{
			ClearLevel(false);	
			self.loadingScreen.SetActive(true);
		}
		else
		{
			ClearLevel(true);
			continueLoadingLevel(levelCache);
		}
		
	}
	
	
	
	private static void continueLoadingLevel(int inLevel)
	{
		levelCache = -1;
		
		string thisString = "lev_"+inLevel.ToString();
		
		// currentLevelID still holds the previous level here; when it equals inLevel the existing
		// level instance is reused.
		if (currentLevelID != inLevel)
		{
			levelInstance =  (GameObject) Instantiate( Resources.Load(thisString , typeof(GameObject) ));	
		}
		
		bikeInstance = (GameObject) Instantiate( Resources.Load(bikeString , typeof(GameObject) ));
					
		currentLevel = thisString;
		
		currentLevelID = inLevel;
		
		// ad!
		
		adDidLoad = IASConnect.simpleAdvert(false);
		
		self.gameObject.SetActive(false);		
	}
	
	public static void show()
	{
		if (Persistent.self != null && Persistent.disableAds == false)
		{
			AdHandler.hideAdverts();
			AdHandler.showTopRightAdvert(true);
		}
		
		Persistent.self.adTexture.gameObject.SetActive(false);
		
		self.moreGamesButton.gameObject.SetActive(false);
		
		ClearLevel(false);
		
		CameraFollow2D.setCamPos();
		
		// The unlock refresh runs in this object's next Update, which the activation below
		// enables.
		needsRefresh = true;
		
		if (self != null)
		{
			self.gameObject.SetActive (true);
		}
	}
	
	public static void RegisterBikeDidLoad()
	{
		bike_has_loaded = true;
		
		// Whichever of the bike and level reports last triggers LoadingComplete; ClearLevel clears
		// these flags when it destroys the objects.
		if (bike_has_loaded && level_has_loaded) LoadingComplete();
	}
	
	public static void RegisterLevelDidLoad()
	{
		level_has_loaded = true;
		
		if (bike_has_loaded && level_has_loaded) LoadingComplete();
	}
	
	
	private static void LoadingComplete()
	{
		self.mobControls.gameObject.SetActive(true);
		
		self.loadingScreen.SetActive(false);

		self.phoneText.gameObject.GetComponent<GUIText>().text = "LEVEL "+currentLevelID;
		self.phoneText.gameObject.SetActive(true);
		
		self.moreGamesButton.gameObject.SetActive(true);
			
		if (!Persistent.disableAds)
		{
			AdHandler.hideAdverts();
		}
		
		int numPlays = PlayerPrefs.GetInt("numPlays", 0);
		numPlays ++;
		PlayerPrefs.SetInt("numPlays", numPlays);
		GoogleAnalytics.recordEvent ("Num Plays: "+numPlays);
		
		// playing makes FixedUpdate count levelFrameCount and stops Escape in Update from leaving
		// to the intro.
		playing = true;
		loading = false;
	}
	
	public static void LevelComplete()
	{
		if (adDidLoad)
		{
			Persistent.self.adTexture.gameObject.SetActive(true);
		}
		
		GoogleAnalytics.recordEvent ("Level Passed: "+currentLevelID);
		
		self.moreGamesButton.gameObject.SetActive(false);
		
		showMiddleAdmob();
	}
	
	public static void LevelCrash()
	{
		if (adDidLoad)
		{
			Persistent.self.adTexture.gameObject.SetActive(true);
		}
		
		GoogleAnalytics.recordEvent ("Level Failed: "+currentLevelID);
		
		self.moreGamesButton.gameObject.SetActive(false);
		
		showMiddleAdmob();
	}
	
	public static void showMiddleAdmob()
	{
		if (Persistent.self != null && Persistent.disableAds == false)
		{
			AdHandler.hideAdverts();

			AdHandler.showTopRightAdvert(false);
		}		

	}
}
