/*
 * Runs the title screen: each frame it tries to place an in-house advert once the IAS list has
 * downloaded, requests the top-right AdHandler advert once, and quits on Escape pressed then
 * released. openLevelSelect switches to level select and clears both added flags, so the adverts
 * are placed again the next time the intro is shown.
 */
using UnityEngine;
using LitJson;

public class Menu_Intro : MonoBehaviour
{	
	bool buttonActive = false;
	
	public	static Menu_Intro self = null;
	
	public GameObject levelSelect;
	
	static bool addedIAS = false;
	static bool addedAdmob = false;
	
	void Start()
	{
		self = this;
		
		gameObject.SetActive(true);
		
		if (Persistent.testing)
		{
			PlayerPrefs.SetInt("shownRateScreen" , 0);
		}
		
	}
	
	int frameCount = 0;
	
	void Update()
	{
		if (Persistent.self != null)
		{
			if (Persistent.disableIAS == false && addedIAS == false && IASConnect.has_downloaded_adverts)
			{
				addedIAS = IASConnect.simpleAdvert(true);
				
				if (addedIAS)
				{
					Persistent.self.adTexture.gameObject.SetActive(true);
				}
			}
			
			if (Persistent.disableAds == false && addedAdmob == false)
			{
				addedAdmob = true;
				
				AdHandler.showTopRightAdvert(true);
			}
			
		}
		
		if (Input.GetKeyUp(KeyCode.Escape)) 
		{   	
			// Quitting needs the key to have gone down while this screen was running, so a press
			// begun elsewhere does not quit.
			if (escWasDown)	Application.Quit();
			escWasDown = false;
		}
		
		if (Input.GetKeyDown(KeyCode.Escape)) 
		{
			escWasDown = true;
		}
		
		frameCount ++;
	}
	
	bool escWasDown = false;
	
	
	/////////////////////////////////////////
	
	public static void goToLevelSelect()
	{
		if (self != null) self.openLevelSelect();
	}
	
	void openLevelSelect()
	{
		levelSelect.SetActive(true);
		
		Menu_LevelSelect.show();
		
		gameObject.SetActive(false);
		
		Persistent.self.adTexture.gameObject.SetActive(false);
		
		addedIAS = false;
		addedAdmob = false;
		
		frameCount = 0;
	}
	
	/////////////////////////////////////////
}
