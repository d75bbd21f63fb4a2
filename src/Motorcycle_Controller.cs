using UnityEngine;

// The bike; the code that sets crashed is not part of this front end.
public class Motorcycle_Controller : MonoBehaviour
{
	public static bool crashed = false;
}
