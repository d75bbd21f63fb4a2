/*
 * Fetches a JSON list of advert slots over HTTP, builds one IASAdvert loader object per slot, and
 * hands finished adverts to the menus. Awake calls reset, which starts the request. Update polls
 * it and passes the text to parseJSON, which spawns loaders into pendingAdverts; Update then moves
 * each loader whose finished() returns true into downloadedAdverts. All state is static, so every
 * instance shares one request and one pair of lists. Callers look adverts up by slot-name
 * substring through isSlotAvailable, getRandomSlot and advertFromID, and simpleAdvert puts the
 * chosen advert's image on Persistent.self.adTexture and its link on AdvertButton.adURL.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class IASConnect : MonoBehaviour
{		

	/// <summary>
	/// Target type for LitJson's JsonMapper, which fills properties by name, so these property
	/// names must match the keys in the downloaded JSON.
	/// </summary>
	public class AdList
	{
		// Members
		public int id_advert {get; set;}
		public List<AdStruct> slots {get; set;}
		public List<int> containers {get; set;}
	}
	public class AdStruct
	{
		// Members
		public string slotid {get; set;}
		public bool active {get; set;}
		public string adurl {get; set;}
		public string imgurl {get; set;}
		public string hd {get; set;}
		public float x {get; set;}
		public float y {get; set;}
		public int updatetime {get; set;}
	}
	
	

	//////////////////////////////////////////////////////////////		MEMBERS
	static bool waitingForJSON;
	/// <summary>
	/// Set true once any advert has moved from pending to downloaded; Menu_Intro polls it before
	/// trying simpleAdvert.
	/// </summary>
	public	static bool  has_downloaded_adverts;

	/// <summary>
	/// Only this list is searched by the lookups, so an advert is not offered until its loader
	/// reports finished.
	/// </summary>
	public static List<IASAdvert> downloadedAdverts;
	public static List<IASAdvert> pendingAdverts;

	public static WWW jsonWWW;
	
	/// <summary>
	/// Time.time when the JSON response was last handed to parseJSON; advertFromID compares against
	/// it to force a full refresh.
	/// </summary>
	static float  lastUpdateTime;
	
	public static bool do_display_when_available;
	public static bool do_display_when_available_bottom_left; 

	///////////////////////////////////////////////////////////////////////////////////////////////
	///////////////////////////////////////////////////////////////////////////////////////////////
	///////////////////////////////////////////////////////////////////////////////////////////////

	static bool  initialised = false;
	
	void Start()
	{
		// Awake runs first, and pendingAdverts fills only from parseJSON inside Update, so here
		// the lists hold no adverts and are just recreated.
		clearDownloadedAdverts();
	}

	static void  quickDebug(string inString)
	{
	}

	//////////////////////////////////////////////////

	static void reset() 
	{
		if (jsonWWW != null)
		{
			jsonWWW.Dispose();
		}
		
		clearDownloadedAdverts();

		// This must be cleared before downloadJSON, which starts a request only while initialised
		// is false.
		initialised = false;
		downloadJSON();
	}

	//////////////////////////////////////////////////
	
	static void  clearDownloadedAdverts()
	{	
		has_downloaded_adverts = false;
		
		if (downloadedAdverts != null)
		{
			foreach (IASAdvert thisAd in downloadedAdverts) Destroy(thisAd.gameObject);
			foreach (IASAdvert thisAd in pendingAdverts) Destroy(thisAd.gameObject);
		}
		
		downloadedAdverts = new List<IASAdvert>();
		pendingAdverts = new List<IASAdvert>();
	}
	
	//////////////////////////////////////////////////
	
	void Awake()
	{
		if (!Persistent.disableIAS) 
		{
			reset();
		}
	}
	
	//////////////////////////////////////////////////
	
	static void  downloadJSON()
	{
		if (!Persistent.disableIAS) 
		{
			// Repeated calls do nothing: only the first call after reset creates a request, and it
			// turns on waitingForJSON so Update starts polling.
			if (!initialised)
			{
				jsonWWW = new WWW("http://adserver.example/ad/10.json");
				initialised = true;
				waitingForJSON = true;
			}
		}
	}
	
	//////////////////////////////////////////////////
	
	void  Update()
	{
		if (initialised)
		{
			if (jsonWWW != null && waitingForJSON)
			{
				// Progress reaches 1 on both success and failure, so a failed request lands in
				// parseJSON with whatever text came back; parseJSON stops the waiting once the list is read.
				if (jsonWWW.progress == 1)
				{
					initialised = true;
					
					quickDebug("IASConnect - downloaded JSON data");
					
					parseJSON(jsonWWW.text);
					
					lastUpdateTime = Time.time;
				}
			}

			// Promotion waits until the list has been parsed, since waitingForJSON is cleared only
			// when parseJSON finds slots.
			if (waitingForJSON == false && pendingAdverts != null)
			{
				for (int i = pendingAdverts.Count-1;i>-1;i--)	// count down because we may remove items from list while inside loop
				{
					if (pendingAdverts[i].finished() && pendingAdverts[i].added== false)
					{
						IASAdvert tempAd = pendingAdverts[i];
						tempAd.added = true;				// order of these two is important to keep array count sensible
						downloadedAdverts.Add(tempAd);
						pendingAdverts.Remove(tempAd);
						has_downloaded_adverts = true;
					}
				}
				
			}
		}	
	}
	
	//////////////////////////////////////////////////
	
	static void parseJSON(string inString) 
	{	
		quickDebug("IASConnect - parsing data "+inString);
		
		AdList adList = null;
		
		try
		{
			// JsonMapper throws JsonException on malformed text, such as an error page; adList
			// then stays null and the failure branch below runs.
			adList = JsonMapper.ToObject<AdList> (inString);
		}
		catch (JsonException)
		{
		}
		
		if (adList != null && adList.slots != null) 
		{			
			waitingForJSON = false;
			
			foreach (AdStruct thisStruct in adList.slots)
			{
				downloadAdvert(thisStruct);
			}
			
		} 
		else 
		{
			quickDebug("IASConnect - JSON Parsing failed. Oh noes.");
			
			// Still waiting, with no request: the next lookup that misses downloads the list again.
			jsonWWW.Dispose();
			jsonWWW = null;
		}
		
	}
	
	//////////////////////////////////////////////////

	static void downloadAdvert(AdStruct inStruct)
	{
		quickDebug ("Downloading adver: "+inStruct.slotid);
		
		GameObject loader = new GameObject("Adloader"+inStruct.slotid);
		
		loader.AddComponent<IASAdvert>();
		
		loader.GetComponent<IASAdvert>().init(inStruct);
		
		pendingAdverts.Add(loader.GetComponent<IASAdvert>());
	}

	//////////////////////////////////////////////////

	public static bool isSlotAvailable(string inString)
	{
		// simple inline string matching - could theoretically return the wrong string but this isn't cutting edge stuff ladies!
		
		foreach (IASAdvert thisAd in downloadedAdverts)
		{
			// Returns at the first entry whose slot name contains the requested text, ignoring
			// case; an empty request matches any entry.
			if (thisAd.getSlotName().ToLower().IndexOf(inString.ToLower()) > -1)
			{
				return true;
			}
		}
		
		// A lookup that misses after the list failed to download starts the download again.
		if (initialised)
		{
			if (waitingForJSON && jsonWWW == null)
			{
				reset();
			}
		}

		return false;
		
	}

	//////////////////////////////////////////////////
	
	public static bool simpleAdvert(bool bottomLeft = false)
	{
		// Bottom-left placement looks for slots whose names contain "1", otherwise "3";
		// getRandomSlot also tries the letter-suffixed variants.
		string tempSlot = getRandomSlot(bottomLeft? "1" : "3");
		
		if (tempSlot !=null && tempSlot !=string.Empty)
		{
			IASAdvert tempAdvert = advertFromID(tempSlot);
			
			if (tempAdvert != null)
			{
				if (Persistent.self.adTexture != null)
				{
					if (Persistent.self.adTexture.texture != null)
					{
						Persistent.self.adTexture.texture = null;
					}
					
					if (advertTexture != null)
					{
						// The previous advert texture is destroyed before a new one is made,
						// because Unity textures are not freed by garbage collection.
						DestroyImmediate(advertTexture);
					}
					
					// The 40x40 size is only a starting point: LoadImageIntoTexture replaces the
					// texture's size and contents with the downloaded image.
					advertTexture = new Texture2D(40,40,TextureFormat.RGB24,false);
					
					tempAdvert.myLoader.LoadImageIntoTexture(advertTexture);
				
					Persistent.self.adTexture.texture = advertTexture;
					
					if (bottomLeft) 
					{
						Persistent.self.adTexture.transform.localPosition = new Vector3(0.2f, 0.5f, 0.0f);
					}
					else
					{
						Persistent.self.adTexture.transform.localPosition = new Vector3(0.5f,0.2f, 0.0f);
					}
					
					AdvertButton.adURL = tempAdvert.getLinkURL();
				}
				
				return true;
			}
			else
			{
				Debug.Log("SimpleAdvert - slot name returned correctly but null IASAdvert");
			}
		}
		
		Persistent.self.adTexture.gameObject.SetActive(false);
		
		return false;
	}

	//////////////////////////////////////////////////

	public static string getRandomSlot(string inString)
	{
		List<string> possibles = new List<string>();
		

		if (isSlotAvailable(inString))
		{
			possibles.Add(inString);			
		}
		
		if (isSlotAvailable(inString+"a"))
		{
			possibles.Add(inString+"a");			
		}

		if (isSlotAvailable(inString+"b"))
		{
			possibles.Add(inString+"b");			
		}	

		if (isSlotAvailable(inString+"c"))
		{
			possibles.Add(inString+"c");			
		}	

		if (isSlotAvailable(inString+"d"))
		{
			possibles.Add(inString+"d");			
		}	

		if (isSlotAvailable(inString+"e"))
		{
			possibles.Add(inString+"e");			
		}	

		if (isSlotAvailable(inString+"f"))
		{
			possibles.Add(inString+"f");			
		}	

		if (isSlotAvailable(inString+"g"))
		{
			possibles.Add(inString+"g");			
		}	

		if (possibles.Count > 0 )
		{
			// Example: for "3" with slot names containing "3a" and "3c", the bare "3" also
			// matches, so possibles is ["3", "3a", "3c"] and Random.Range(0, 3) returns 0, 1 or 2,
			// as its integer form excludes the upper bound.
			int index = UnityEngine.Random.Range(0, possibles.Count);
			
			quickDebug("getRandomSlot - returning index "+index+" of "+possibles.Count+" : "+possibles[index]);
			
			return possibles[index];
		}

		return string.Empty;
	}

	//////////////////////////////////////////////////

	static Texture2D advertTexture;
	static bool has_added_when_available;

	public static IASAdvert advertFromID(string inString)
	{
		// 60*30 is 1800 seconds; once that long has passed since the last response, the advert set
		// is rebuilt and this call returns null. Until the first response arrives lastUpdateTime
		// is zero, so the check fires once Time.time passes 1800.
		if (Time.time > lastUpdateTime + (60*30) ) // roughly - this is not important if it misfires. 
		{
			reset();
			quickDebug("IASConnect resetting");
			return null;
		}
		
		// simple inline string matching - could theoretically return the wrong string but this isn't cutting edge stuff ladies!
		
		IASAdvert tempAd = null;
		
		foreach (IASAdvert thisAd in downloadedAdverts)
		{
			if (thisAd.getSlotName().ToLower().IndexOf(inString.ToLower()) > -1)
			{
				// There is no break, so when several entries match, the last one in the list is
				// returned, unlike isSlotAvailable, which stops at the first.
				tempAd = thisAd;
			}
		}
		
		if (tempAd != null)
		{
			return tempAd;
		}
		
		quickDebug("IASConnect - Requested advert does not exist: "+inString);
		
		return null;
	}
	
}
