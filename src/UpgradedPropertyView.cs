/*
 * One row in an upgrade description, naming a property the upgrade changes and writing the change
 * as a signed amount or a multiplier. RoomUpgradesWindow builds one row per property change
 * through Setup; SetupManually fills a row from a given text, value and backing color.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradedPropertyView : MonoBehaviour
{
    [SerializeField]
    private Text descLabel;
    [SerializeField]
    private Text valueLabel;
    [SerializeField]
    private Color below0;
    [SerializeField]
    private Color above0;
    [SerializeField]
    private Image backing;

    public void Setup(UpgradePropertyChange propChange)
    {
        descLabel.text = propChange.nameKey.Localize();
        switch (propChange.type)
        {
            case UpgradePropertyChangeType.Add:
                // Additive changes show sign and size apart, so -2.5 reads "- 2.5"; a change
                // within Mathf.Epsilon of zero hides the whole row.
                valueLabel.text = (propChange.val >= 0 ? "+ " : "- ") + Mathf.Abs(propChange.val);
                if(Mathf.Abs(propChange.val) < Mathf.Epsilon)
                {
                    gameObject.SetActive(false);
                    return;
                }
                break;
            // A zero multiplier also hides the row; types other than Add and Mul leave the value
            // label as it is.
            case UpgradePropertyChangeType.Mul:
                valueLabel.text = "x" + propChange.val;
                if (Mathf.Abs(propChange.val) < Mathf.Epsilon)
                {
                    gameObject.SetActive(false);
                    return;
                }
                break;
            default:
                break;
        }
    }

    public void SetupManually(string desc, string val, Color back)
    {
        descLabel.text = desc.Localize();
        // An empty value or the text "0" hides only the value label and keeps the name.
        if (string.IsNullOrEmpty(val)
            || val == "0")
        {
            valueLabel.gameObject.SetActive(false);
        }
        else
        {
            valueLabel.text = val;
        }
        backing.color = back;
    }

    private void SetBackingColor(float val, bool sign, float comp)
    {
        if (sign)
            backing.color = val > comp ? below0 : above0;
        else
            backing.color = val < comp ? below0 : above0;
    }
}
