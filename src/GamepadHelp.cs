/*
 * Empty component whose object PauseWindow shows only while a gamepad is present.
 */
using UnityEngine;

public class GamepadHelp : MonoBehaviour {

	void Start () {
		
	}
	
	void Update () {
		
	}
}
