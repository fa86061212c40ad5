/*
 * Implementers are told which Selectable is now the current element.
 */
using UnityEngine.UI;

public interface IHaveIndexElements
{
    void UpdateCurrSelectedElementIndex(Selectable s);
}
