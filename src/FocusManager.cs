/*
 * Tracks one focused IFocusable plus a stack of earlier ones. SetFocus tells the old item it lost
 * focus, pushes it, then tells the new one it has focus. The restore methods go back one step or
 * to the oldest entry, and ClearFocusQueueToOneItem trims the stack to that oldest entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FocusManager : SingletonMonoBehaviour<FocusManager> {

    public IFocusable CurrentlyFocused {
        get {
            return currentlyFocused;
        }
    }

    IFocusable currentlyFocused;

    Stack<IFocusable> previouslyFocused = new Stack<IFocusable>();

    public void SetFocus(IFocusable newFocused) {
        if (currentlyFocused != null)
        {
            LostFocus(currentlyFocused);
            previouslyFocused.Push(currentlyFocused);
        }

        currentlyFocused = newFocused;
        BecomeFocus(currentlyFocused);

    }

    public void RestorePreviousFocus() {
        // With an empty stack the item is told it lost focus but stays as currentlyFocused.
        LostFocus(currentlyFocused);
        
        if(previouslyFocused.Count > 0) {
            currentlyFocused = previouslyFocused.Pop();
            BecomeFocus(currentlyFocused);
        }
    }

    public void RestoreMostFirstFocus() {

        LostFocus(currentlyFocused);

        // Entries above the oldest are discarded without notifications.
        while(previouslyFocused.Count > 1) {
            previouslyFocused.Pop();
        }

        if(previouslyFocused.Count > 0) {
            currentlyFocused = previouslyFocused.Pop();
            BecomeFocus(currentlyFocused);
        }
    }

    public void ClearFocusQueueToOneItem() {
        while ( previouslyFocused.Count > 1 ) {
            previouslyFocused.Pop();
        }
    }

    void BecomeFocus(IFocusable temp) {
        if (currentlyFocused != null)
        {
            currentlyFocused.OnFocusBecome();
        }
    }

    void LostFocus(IFocusable temp) {
        if (currentlyFocused != null)
        {
            currentlyFocused.OnFocusLost();
        }
    }
}
