/*
 * A labeled toggle. Setup sets its label, state and callback, OnCompleteInput runs the callback if
 * one was given, and GetValue reads the toggle's current state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIToggleField : MonoBehaviour
{
    [SerializeField] private Text label;
    [SerializeField] private Toggle inputToggle;

    private Action onCompleteAction;

    public void Setup(string text, bool val, Action callback = null)
    {
		label.text = text;
		inputToggle.isOn = val;
        onCompleteAction = callback;
    }

    public void OnCompleteInput()
    {
        if (onCompleteAction != null)
            onCompleteAction();
    }

    public bool GetValue()
    {
        return inputToggle.isOn;
    }
}
