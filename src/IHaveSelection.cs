/*
 * Implementers return the GameObject that is currently their selection.
 */
using UnityEngine;

public interface IHaveSelection
{
    GameObject GetSelection();
}
