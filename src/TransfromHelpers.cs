/*
 * A component whose Start and Update methods are empty, so it performs no work.
 */
using DG.Tweening;
using UnityEngine;

public class TransfromHelpers : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
