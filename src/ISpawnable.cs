/*
 * Told when it is spawned; exposes the GameObject that was spawned.
 */
using UnityEngine;

public interface ISpawnable
{
    void OnBeingSpawned();

    GameObject GetGameObject();
}
