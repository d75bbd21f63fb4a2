/*
 * Holds the in-game result and rating screens in a single instance that survives scene loads, and
 * static methods reach them through self. clearMe turns every screen and the click guard off; the
 * show methods turn specific ones on.
 */
using UnityEngine;

public class Menu_Ingame : MonoBehaviour {
	
	static bool created = false;

	public static Menu_Ingame self;

	public GameObject WinScreen;
	public GameObject WinScreenLastLevel;
	public GameObject RestartScreen;
	public GameObject MenuBackground;
	
	public GameObject enjoyScreen;
	public GameObject rateScreen;
	
	public GameObject clickGuard;

	public static void clearMe()
	{
		if (self != null)
		{
			self.WinScreen		.SetActive(false);
			self.WinScreenLastLevel		.SetActive(false);
			self.RestartScreen	.SetActive(false);
			self.MenuBackground	.SetActive(false);
			
			self.enjoyScreen.SetActive(false);
			self.rateScreen.SetActive(false);
			
			self.clickGuard.SetActive(false);

			
		}
	}
	
	
	void Awake()
	{
		// created is static, so any later copy, such as one in a reloaded scene, destroys itself
		// and self keeps pointing to the first.
		if (created == false)
		{
			DontDestroyOnLoad(gameObject);
			created = true;
			self = this;
			
			if (clickGuard != null)
			{
				// The click guard is stretched to the screen size measured at this moment.
				clickGuard.GetComponent<GUITexture>().pixelInset = new Rect(0,0, Screen.width, Screen.height);
			}
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	public static void showEnjoyScreen()
	{
		Persistent.self.disableUI();
		
		self.enjoyScreen.SetActive(true);
		self.clickGuard.SetActive(true);		
	}
	
	public static void showRateScreen()
	{
		clearMe();
		
		self.rateScreen.SetActive(true);
		self.clickGuard.SetActive(true);
		
		AdHandler.hideAdverts();
	}
	
	public static void showLevelPassed()
	{
		if (Menu_LevelSelect.currentLevelID != 20)
			self.WinScreen		.SetActive(true);
		else
			self.WinScreenLastLevel.SetActive(true);
	}
	
	public static void showRestartScreen()
	{
		self.RestartScreen.SetActive(true);
	}
}
