/*
 * Declares an empty component with a constructor that does nothing.
 */
using UnityEngine;

public class Blood : MonoBehaviour 
{
	public Blood()
	{
	}
}
