using UnityEngine;

public class MoreGamesButton : MonoBehaviour
{
	//////////////////////////////////////////////////////////////////
	// should not be an actual button, but just send the user to the server
	//////////////////////////////////////////////////////////////////
	
	bool buttonActive = false;
	
	bool downIn = false;
	
	bool wasDown = false;
	
	public GUITexture myTexture;
	
	void Start()
	{
		// Overwrites any texture set in the inspector with this object's own GUITexture.
		myTexture = GetComponent<GUITexture>();
	}
	
	bool clicked ()
	{
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) 
		{
			// Triggers once a tap, on the frame a touch begins inside.
			foreach (Touch thisTouch in Input.touches)
			{
				if (thisTouch.phase == TouchPhase.Began && this.GetComponent<GUITexture>().HitTest(thisTouch.position))
				{
					return true;
				}
			}
		} 
		else 
		{
			if (Input.GetMouseButtonDown(0))
			{
				if (this.GetComponent<GUITexture>().HitTest(Input.mousePosition))
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	void Update ()
	{
		if (myTexture != null)
		{
			// Active only during live play, not after a crash or at the finish.
			if (Menu_LevelSelect.playing && Motorcycle_Controller.crashed == false && BodyTrigger.finish == false)
			{
				if (clicked())
				{
					Application.OpenURL(Persistent.moreGamesURL);			
				}
				
			}
		}
	}
	
	
}
