using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Thought bubble over a character. ThoughtManager puts a thought in it; the bubble hides again
/// after showTime seconds of game time.
/// </summary>
public class ThoughtController : MonoBehaviour
{
    [SerializeField] private GameObject bubble;
    [SerializeField] private Text thoughtText;
    [SerializeField] private float showTime = 3f;

    private float hideTime;

    private void Awake()
    {
        SetShown(false);
    }

    /// <summary>
    /// A new thought replaces the one shown and starts its time again.
    /// </summary>
    public void ShowThought(string text)
    {
        thoughtText.text = text;
        SetShown(true);
        hideTime = Time.time + showTime;
    }

    private void Update()
    {
        if (bubble.activeSelf && Time.time >= hideTime)
        {
            SetShown(false);
        }
    }

    /// <summary>
    /// The text is switched too, for a text that does not sit inside the bubble.
    /// </summary>
    private void SetShown(bool shown)
    {
        bubble.SetActive(shown);
        thoughtText.gameObject.SetActive(shown);
    }
}
