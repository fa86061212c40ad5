using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Display text letter by letter
/// </summary>
[RequireComponent(typeof(Text))]
public class AutoTypeText : MonoBehaviour
{
    public bool withAnimation;
    public bool withSound;

    char[] letters;
    Text textView;
    float animStartTime;
    int currLetter;

    public float letterPause = 0.2f; // Pause between letters

    void Awake()
    {
        textView = GetComponent<Text>();
    }

    /// <summary>
    /// Set Text with or without animation effect
    /// </summary>
    /// <param name="text">Text</param>
    /// <param name="needToAnimate">Do we need to use animated showing of text?</param>
    public void SetText(string text, bool? needToAnimate = null)
    {
        if (needToAnimate.HasValue)
        {
            withAnimation = needToAnimate.Value;
        }

        if (withAnimation)
        {
            // Letters appear on the unscaled clock, so typing still runs while game time is
            // frozen.
            letters = text.ToCharArray();
            currLetter = 0;
            animStartTime = Time.realtimeSinceStartup;
            textView.text = string.Empty;
        }
        else
        {
            letters = null;
            textView.text = text;
        }
    }

    void Update()
    {
        // One letter is added each time letterPause has passed since the last one.
        if (letters != null && currLetter < letters.Length && Time.realtimeSinceStartup - animStartTime >= letterPause)
        {
            textView.text += letters[currLetter++];
            animStartTime = Time.realtimeSinceStartup;
            if (withSound)
            {
                AudioController.Play("NewLetter");   
            }
        }
    }
}
