/*
 * Implementers handle a touch at the given Vector3 position.
 */
using UnityEngine;

public interface ITouchable
{
    void ProcessTouch(Vector3 pos);
}
