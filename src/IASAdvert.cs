using UnityEngine;

// One downloaded banner: its slot from the ad list and the download of its image.
public class IASAdvert : MonoBehaviour
{
	public WWW myLoader;
	
	public bool added = false;
	
	IASConnect.AdStruct myStruct;
	
	public void init(IASConnect.AdStruct inStruct)
	{
		myStruct = inStruct;
		myLoader = new WWW(inStruct.imgurl);
	}
	
	public bool finished()
	{
		return myLoader.progress == 1;
	}
	
	public string getSlotName()
	{
		return myStruct.slotid;
	}
	
	public string getLinkURL()
	{
		return myStruct.adurl;
	}
}
