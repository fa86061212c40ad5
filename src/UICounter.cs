/*
 * A bounded integer counter shown in a label. Every change is reported through valueChangedEvent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UICounter : MonoBehaviour
{
    [SerializeField] private Text counterLabel;
    private int minValue;
    private int maxValue;
    private int counterValue;

    public event Action<int> valueChangedEvent;

    /// <summary>
    /// This steps up by one but stops at maxValue. It still refreshes and plays the sound at the
    /// bound.
    /// </summary>
    private void OnAdd()
    {
        if (counterValue < maxValue)
        {
            counterValue++;
        }

        UpdateView();
        AudioController.Play("Open");
    }

    public void SetValue(int val)
    {
        // Example: after Setup(0, 5), SetValue(9) stores 5.
        counterValue = Mathf.Clamp(val, minValue, maxValue);
        UpdateView();
    }

    /// <summary>
    /// Only the bounds are stored here. The current value is not clamped or redrawn until the next
    /// change.
    /// </summary>
    public void Setup(int min, int max)
    {
        minValue = min;
        maxValue = max;
    }

    public void Reset()
    {
        counterValue = minValue;
        UpdateView();
    }

    private void OnRemove()
    {
        if (counterValue > minValue)
        {
            counterValue--;
        }

        AudioController.Play("Open");
        UpdateView();
    }

    private void UpdateView()
    {
        // The event fires on every refresh, even when the value did not change.
        if (valueChangedEvent != null)
            valueChangedEvent(counterValue);

        counterLabel.text = counterValue.ToString();
    }
}
