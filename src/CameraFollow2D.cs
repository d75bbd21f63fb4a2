using UnityEngine;

public class CameraFollow2D : MonoBehaviour
{
	public static CameraFollow2D self;
	
	Vector3 startPosition;
	
	void Awake()
	{
		self = this;
		startPosition = transform.localPosition;
	}
	
	// Back to where the level select is seen, the position the camera had when its scene started.
	public static void setCamPos()
	{
		self.transform.localPosition = self.startPosition;
	}
}
