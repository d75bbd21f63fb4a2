using UnityEngine;

public class AdvertButton : MonoBehaviour
{
	// The link of the banner shown now.
	public static string adURL;
}
