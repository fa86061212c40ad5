/*
 * Sets orthographic size so one unit spans ppu pixels; 1080 pixels high at 100 gives 5.4.
 */
using UnityEngine;

[RequireComponent (typeof (Camera))]
public class SimplePixelPerfect : MonoBehaviour {
    public int ppu = 100;
    void Awake () {
        GetComponent<Camera> ().orthographicSize = Screen.height / 2f / ppu;
    }
}
