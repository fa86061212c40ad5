/*
 * Holds a material assigned in the inspector. Its LateUpdate has an empty body.
 */
using UnityEngine;

public class SelectionOutlineFX : MonoBehaviour {
    [SerializeField]
    private Material mat;

	void LateUpdate ()
	{
	}
}
