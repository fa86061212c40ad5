/*
 * Destroys its own game object destroyTime seconds after Start runs.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour {
    public float destroyTime = 1f;
    private void Start()
    {
        Destroy(gameObject, destroyTime);
    }
}
