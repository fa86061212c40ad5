/*
 * Holds the image parts of a character portrait; Awake gathers the six parts into allParts in a
 * fixed order.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterAvatar : MonoBehaviour
{

    public Image body, head, eyes, nose, mouth, hair;

    public string combinationID;

    public Image[] allParts;

    void Awake()
    {
        allParts = new Image[]
        {
            body, head, eyes, nose, mouth, hair
        };
    }
}
