using UnityEngine;

// The "LEVEL n" text shown while a level is played.
public class iPhoneTextCS : MonoBehaviour
{
	public static iPhoneTextCS self;
	
	void Awake()
	{
		self = this;
	}
	
	public static void clearMe()
	{
		if (self != null) self.gameObject.SetActive(false);
	}
}
