using UnityEngine;

// The rider's trigger; the finish-line code that sets finish is not part of this front end.
public class BodyTrigger : MonoBehaviour
{
	public static bool finish = false;
}
