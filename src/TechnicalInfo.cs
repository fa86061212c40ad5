/*
 * Shows the project version, prefixed with "v.", in the assigned Text on Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class TechnicalInfo : MonoBehaviour
{
    [SerializeField] Text version;

    void Awake()
    {
        version.text = string.Concat("v.", ProjectInfo.Version);
    }
}
