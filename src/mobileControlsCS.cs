using UnityEngine;

// The on-screen controls shown while a level is played.
public class mobileControlsCS : MonoBehaviour
{
	public static mobileControlsCS self;
	
	void Awake()
	{
		self = this;
	}
	
	public static void clearMe()
	{
		if (self != null) self.gameObject.SetActive(false);
	}
}
