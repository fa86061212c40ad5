/*
 * Shows a timed progress bar over a cell, filling in game days. When full it plays a sound, calls
 * the handler, saves the location and destroys its own GameObject. Setup must run before the first
 * Update, since the bar and the total are assigned there.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CellProgressView : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer preview;
    [SerializeField]
    private Image shadow;

    private float progress;
    private float totalProgress;

    private Action callback;

    SlicedProgressBar progressBar;

    public void Setup(float total, Action handler, int size = 1, string spriteName = "")
    {
        SetPreview(spriteName);

        progressBar = gameObject.AttachGameObject("progressBar").GetComponentInChildren<SlicedProgressBar>();
        progressBar.transform.localPosition = Vector3.up * 0.16f;
        progressBar.Setup(new Vector2(32, 3), Color.white);

        // Shadow width grows with the cell count: size 1 gives 36 and size 2 gives 76.
        shadow.rectTransform.sizeDelta = new Vector2(size * 0.4f * 100f - 4, 36);

        totalProgress = total;
        progress = 0;
        callback = handler;

        AudioController.Play("Start", transform);
    }

    public void SetPreview(string spriteName)
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Progress is counted in game days, so a total of 0.5 fills in half of
        // gameDayLengthInSeconds.
        progress += Time.deltaTime/TimeManager.gameDayLengthInSeconds;
        progressBar.SetProgress(progress/totalProgress);
        if(progress>=totalProgress)
        {
            AudioController.Play("Done", transform.position);
            callback();

            // Saving after the callback stores the state the callback produced.
            Location.Instance.Save();

            Destroy(this.gameObject);
        }
    }
}
