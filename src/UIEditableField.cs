/*
 * A labeled text input. Setup fills it, the stored callback runs when input completes, and
 * GetValue returns the field's current text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIEditableField : MonoBehaviour
{
    [SerializeField] private Text label;
    [SerializeField] private InputField inputField;

    private Action onCompleteAction;

    public void Setup(string text, string val, Action callback = null)
    {
        label.text = text;
        // A null value is shown as an empty field.
        inputField.text = string.IsNullOrEmpty(val) ? string.Empty : val;
        onCompleteAction = callback;
    }

    public void OnCompleteInput()
    {
        if (onCompleteAction != null)
            onCompleteAction();
    }

    public string GetValue()
    {
        return inputField.text;
    }
}
