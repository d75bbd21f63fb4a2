/*
 * Activates the assigned start object, publishes itself through the static self field so other
 * scripts can reach the control textures, and keeps its GameObject alive across scene loads.
 */
using UnityEngine;

public class Initialiser : MonoBehaviour {
		
	
	////////////////////////////////////////
	
	public GameObject startObject;

	public GUITexture throttleTexture;
	public GUITexture    brakeTexture;
	public GUITexture     leftTexture;
	public GUITexture    rightTexture;
	public GUITexture    ollieTexture;
	public GUITexture     undoTexture;
	public GUITexture     exitTexture;
	
	////////////////////////////////////////
	
	public static Initialiser self;
	
	////////////////////////////////////////
	
	void Start () 
	{
		if (startObject != null)
		{
			startObject	.SetActive(true);
		}	
		
		self = this;
		
		DontDestroyOnLoad(gameObject);
	}
	
	////////////////////////////////////////
	
	
	void Update () 
	{
	
	}
	
	////////////////////////////////////////
}
