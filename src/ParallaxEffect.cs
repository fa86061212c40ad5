/*
 * Keeps the object's starting local y and z. After the camera moves each frame, it sets local x to
 * the main camera's local x times effectStrength.
 */
using UnityEngine;

public class ParallaxEffect : MonoBehaviour {
    public float effectStrength;
    private Vector3 offsetVector;

    private void Awake()
    {
        offsetVector = transform.localPosition;
    }

    void LateUpdate ()
    {
        offsetVector.x = Camera.main.transform.localPosition.x * effectStrength;
        transform.localPosition = offsetVector;
    }
}
