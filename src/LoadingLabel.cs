/*
 * Cycles a Text label through one, two and three trailing dots for as long as the object runs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LoadingLabel : SingletonMonoBehaviour<LoadingLabel>
{
    private static readonly string[] labels = { "Loading.", "Loading..", "Loading..." };

    public float step;

    private Text label;
    private int index;

    private IEnumerator Start()
    {
        label = GetComponent<Text>();

        while (true)
        {
            // The index grows on every pass, and the modulo maps it onto the three labels: 0, 1,
            // 2, then back to 0.
            label.text = labels[index++ % labels.Length];
            yield return new WaitForSeconds(step);
        }
    }
}
