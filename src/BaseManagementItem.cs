/*
 * Generic base for one row in a BaseManagementWindow list. It stores the data passed to Setup,
 * hands it back through GetData for the window's sorting and lookups, toggles a selection marker,
 * and tints the background of the active sort column. Selecting the row through the event system
 * reports it to myWindow and plays the click sound; deselect, submit and pointer click are empty
 * hooks for subclasses. A subclass must assign myWindow before the row can be selected.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class BaseManagementItem<T> : MonoBehaviour, ISelectHandler, IDeselectHandler, ISubmitHandler, IPointerClickHandler {
    [SerializeField] protected GameObject selection;
    /// <summary>
    /// Filled by subclasses in Setup; Highlight indexes it directly, so a tag with no entry throws
    /// KeyNotFoundException.
    /// </summary>
    protected Dictionary<string, Image> highlightImages;
    protected T data;
    protected BaseManagementWindow<T> myWindow;
    
    /// <summary>
    /// Last non-empty tag passed to Highlight.
    /// </summary>
    private string cachedSortTag;

    public virtual void Setup(T data) {
        this.data = data;
    }

    public virtual void UpdateState() {
    }

    /// <summary>
    /// With a non-empty tag, paints that background in the "active_sorting" color and remembers the
    /// tag. With a null or empty tag, repaints the remembered tag, or does nothing if none was
    /// remembered. No other background is reset here.
    /// </summary>
    public void Highlight(string sortTag) {
        if (string.IsNullOrEmpty(sortTag)) {
            if (!string.IsNullOrEmpty(cachedSortTag)) {
                highlightImages[cachedSortTag].color = Database<KeyColorPair>.GetInstance().GetItem("active_sorting").color;
            }
        } else {
            highlightImages[sortTag].color = Database<KeyColorPair>.GetInstance().GetItem("active_sorting").color;
            cachedSortTag = sortTag;
        }
    }

    public T GetData() {
        return data;
    }

    public void SetSelection(bool state) {
        selection.SetActive(state);
    }

    public virtual void OnSelect(BaseEventData eventData) {
        myWindow.SetSelection(this);
        MusicController.Instance.PlayOnButtonClickSound();
    }

    public virtual void OnDeselect(BaseEventData eventData) {

    }

    public virtual void OnSubmit(BaseEventData eventData) {

    }

    public virtual void OnPointerClick(PointerEventData eventData) {

    }
}
