/*
 * Passes trigger-enter colliders to OnTriggerEntered subscribers, but only while listen is true;
 * it starts false.
 */
using System;
using UnityEngine;

public class TriggerListener : MonoBehaviour
{
    public event Action<Collider> OnTriggerEntered;
    public bool listen = false;
    void OnTriggerEnter(Collider other)
    {
        if (listen)
        {
            if (OnTriggerEntered != null)
            {
                OnTriggerEntered(other);
            }
        }
    }
}
