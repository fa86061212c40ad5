/*
 * Hides the door view for doorOpenTime seconds after ToogleDoor, then shows it again. The closing
 * sound plays only on the frame the view reappears.
 */
using UnityEngine;

public class EntranceDoor : MonoBehaviour
{
    [SerializeField]
    private GameObject doorView;

    private float doorOpenProgress;

    private float doorOpenTime = 1f;

    public void ToogleDoor()
    {
        AudioController.Play("door_opening", transform.position);
        doorOpenProgress = 0;
    }

    void Update()
    {
        // Progress starts at 0, so the door also stays open for its first second.
        if(doorOpenProgress > doorOpenTime)
        {
            if(!doorView.activeSelf)
            {
                AudioController.Play("door_closing", transform.position);
            }

            doorView.SetActive(true);
        }
        else
        {
            doorOpenProgress += Time.deltaTime;
            doorView.SetActive(false);
        }
    }
}
