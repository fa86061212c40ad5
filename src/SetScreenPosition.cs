/*
 * Places the object at the screen centre minus offset, converted from pixels at ppu per unit; e.g.
 * 1920x1080, zero offset and ppu 100 give (9.6, 5.4).
 */
using UnityEngine;

public class SetScreenPosition : MonoBehaviour {
    public Vector2 offset;
    public int ppu = 100;
    // Use this for initialization
    void Start () {
        int screenWidth = Screen.width;
        int screenHeight = Screen.height;
        Vector3 position = Vector3.zero;
        position.x = (screenWidth / 2f - offset.x) / ppu;
        position.y = (screenHeight / 2f - offset.y) / ppu;
        transform.position = position;
    }
}
