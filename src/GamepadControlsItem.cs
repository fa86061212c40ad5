/*
 * One gamepad hint, made of an icon and an action label. Its ActionAvailability state decides
 * whether it is shown and how opaque it is.
 */
using Torretix.Input;
using UnityEngine;
using UnityEngine.UI;

public class GamepadControlsItem : MonoBehaviour
{
    public Image icon;
    [SerializeField] private Text action;
    private bool available;
    private ActionAvailability state;
    [SerializeField, Range(0.0f, 1.0f)]
    private float notAvailableAlpha = 0.5f;

    /// <summary>
    /// Available shows or hides the whole game object. It does not record the availability state.
    /// </summary>
    public bool Available {
        get { return available; }
        set {
            available = value;
            gameObject.SetActive(available);
        }
    }

    public ActionAvailability State
    {
        get { return state; }
        set
        {
            // AVAILABLE shows the hint at full opacity. INACCESSIBLE shows it dimmed to
            // notAvailableAlpha, 0.5 by default. Any other state hides it.
            if (value == ActionAvailability.AVAILABLE)
            {
                Available = true;
                SetAlpha(1.0f);
            }
            else if (value == ActionAvailability.INACCESSIBLE)
            {
                Available = true;
                SetAlpha(notAvailableAlpha);
            }
            else
            {
                Available = false;
            }

            state = value;
        }
    }

    public void SetDescription(string desc)
    {
        action.text = desc;
    }

    private void SetAlpha(float alpha)
    {
        // The label and the icon take the same alpha, so they dim together.
        action.color = action.color.SetAlpha(alpha);
        icon.color = icon.color.SetAlpha(alpha);
    }
}
