/*
 * Empty behaviour, so enabling it has no effect.
 */
using UnityEngine;

public class PauseButton : MonoBehaviour
{
	void OnEnable ()
	{
	
	}
}
