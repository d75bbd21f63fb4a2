/*
 * A configurable on-screen button: each bool field selects an action, and Update runs every
 * selected action when clicked() reports a completed press on the object's GUITexture. Enter,
 * Space and R trigger next and restart actions directly. After any click clickTimer blocks input
 * for 20 frames, and its starting value of 20 makes a newly created button ignore input the same
 * way.
 */
using UnityEngine;

public class MenuButton : MonoBehaviour
{
	public bool  buttonActive = false;
	
	public bool  restartButton = false;
	public bool  menuButton = false;
	public bool  nextButton = false;
	public bool  yesEnjoyButton = false;
	public bool  yesRateButton = false;
	public bool  noRateButton = false;
	public bool fastButton = false; 
	public bool fancyButton = false;
	public bool bikiniButton = false;
	public bool restartIngame = false;
	public bool exitIngame = false;
	public bool adButton = false;
	public bool moreGamesButton = false;
	
	bool wasDownInside = false;
	
	int lastNumTouches = 0;
	
	public int clickTimer = 20;
	int frameCount = 0;
	
	bool clicked()
	{
		// While the cooldown runs any held press is forgotten, so a touch carried over from the
		// previous screen cannot complete a click.
		if (clickTimer > -1)
		{
			wasDownInside = false;
			return false;
		}
		
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			bool noTouchInside = true;
			
			// A touch release is detected by the touch count dropping: a click is a frame where a
			// touch had been inside and there are now fewer touches than last frame.
			int thisNumTouches = Input.touches.Length;
			
			foreach (Touch thisTouch in Input.touches)
			{
				if (this.GetComponent<GUITexture>().HitTest(thisTouch.position))
				{
					noTouchInside = false;
				}
			}
			
			if (noTouchInside == false)
			{
				wasDownInside = true;
			}
			
			// Example: one finger inside gives 1 touch and sets wasDownInside; lifting it gives 0
			// on a later frame, 1 > 0, so the click fires.
			if (wasDownInside && lastNumTouches > thisNumTouches)
			{
				wasDownInside = false;
				
				lastNumTouches = thisNumTouches;
				
				return true;
			}	
			
			if (noTouchInside == true)
			{
				wasDownInside = false;
			}
			
			lastNumTouches = thisNumTouches;	
		} 
		else 
		{
			// With a mouse, a click needs both button down and button up over the texture; leaving
			// it in between clears the press.
			if (this.GetComponent<GUITexture>().HitTest(Input.mousePosition))
			{
				if (Input.GetMouseButtonDown(0)) 
				{
					wasDownInside = true;
				}
				if (Input.GetMouseButtonUp(0)) 
				{
					if (wasDownInside)
					{
						wasDownInside = false;
					
						return true;
					}
					
					wasDownInside = false;
				}
			} 
			else 
			{
				wasDownInside = false;
			}
		}
		
		return false;
	}
	
	
	void Update()
	{		
		if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space)) 
		{
			if (nextButton) 	Menu_LevelSelect.nextLevel();	
			if (restartButton)  Menu_LevelSelect.restartLevel();
		}
		
		if (Input.GetKeyDown(KeyCode.R)) 
		{
			if (restartIngame) 	Menu_LevelSelect.restartLevel();	
		}
		
		// Counting down before clicked() means input is accepted again once the timer reaches -1,
		// on the 21st frame after a click.
		if (clickTimer > -1) clickTimer--;
		
		if (clicked())
		{
			clickTimer = 20;
			
			if (adButton) 
			{
				Application.OpenURL(AdvertButton.adURL);
			}
			
			if (restartButton || restartIngame) 
			{
				Menu_LevelSelect.restartLevel();
				GoogleAnalytics.recordEvent ("Level Restarted: "+Menu_LevelSelect.currentLevelID);
			}
			if (menuButton    || exitIngame ) 
			{
				if (Persistent.testing)
				{
					Persistent.self.disableUI();
				}
				else
				{
					GoogleAnalytics.recordEvent ("Level Exited: "+Menu_LevelSelect.currentLevelID);
					Menu_LevelSelect.show();
				}
			}
			
			if (nextButton) 	doNextLevel();
			if (noRateButton)   doNextLevel();
						
			if (yesEnjoyButton) Menu_Ingame.showRateScreen();
			if (yesRateButton)  
			{
				Application.OpenURL(Persistent.rateURL);
				Menu_LevelSelect.show();
			}
			
			if (moreGamesButton) 
			{
				Application.OpenURL(Persistent.moreGamesURL);
			}
			
			if (Persistent.self != null && Menu_Intro.self != null)
			{
				if (fastButton) 	
				{
					Persistent.setGraphicsFast();
					Menu_Intro.goToLevelSelect();
				}
				if (fancyButton)    
				{
					Persistent.setGraphicsFancy();
					Menu_Intro.goToLevelSelect();
				}
				if (bikiniButton)   
				{
					Persistent.setGraphicsBikini();
					Menu_Intro.goToLevelSelect();
				}
			}			
		}
		
	}
	
	void doNextLevel()
	{
		// The rate screen appears once, on the first advance from level 12 or later, and only
		// while both the saved preference and Persistent.shownRateScreen are unset. Otherwise
		// level 20 returns to level select instead of loading a next level.
		if (Menu_LevelSelect.currentLevelID >= 12 &&  PlayerPrefs.GetInt("shownRateScreen") != 1 && Persistent.shownRateScreen == false)
		{
			PlayerPrefs.SetInt("shownRateScreen",1);
			Persistent.shownRateScreen = true;
			Menu_Ingame.showRateScreen();
		}
		else
		{
			if (Menu_LevelSelect.currentLevelID != 20)
				Menu_LevelSelect.nextLevel();
			else
				Menu_LevelSelect.show();
		}
	}
	
	void  OnMouseEnter()
	{
		buttonActive = true;
	}
	
	void  OnMouseExit()
	{
		//Deselect Button
		buttonActive = false;
	}
}
