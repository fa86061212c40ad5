/*
 * Turns the object each frame to share the main camera's view direction, so it faces the viewer.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{

    void LateUpdate()
    {
        transform.rotation = Quaternion.LookRotation(Camera.main.transform.forward);
    }
}
