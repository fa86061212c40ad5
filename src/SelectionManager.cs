using System;

/// <summary>
/// The one current selection of the world (a room, cell, character, truck, editor brush...).
/// Registering a new one deselects the old one first. A touch on the world is first offered to
/// the current selection (TryGetResponse), which may act on it (an employee walks to the touched
/// cell, a brush paints it) instead of the touch selecting something else.
/// </summary>
public static class SelectionManager
{
	private static ISelectable current;

	/// <summary>Raised after a new selection was registered, with that selection.</summary>
	public static event Action<ISelectable> selectedEvent;

	/// <summary>Raised after the current selection was deselected.</summary>
	public static event Action deselectedEvent;

	/// <summary>
	/// The manager is static and always present; kept for the callers that check it the way they
	/// check scene singletons.
	/// </summary>
	public static bool DoesInstanceExist()
	{
		return true;
	}

	/// <summary>
	/// The current selection, or null. A selection whose object was destroyed (a scene change, a
	/// removed room) is dropped without being called.
	/// </summary>
	public static ISelectable GetCurrentSelection()
	{
		if (current is UnityEngine.Object && (current as UnityEngine.Object) == null)
		{
			current = null;
		}
		return current;
	}

	public static bool IsCurrentlySelected(ISelectable s)
	{
		return s != null && ReferenceEquals(GetCurrentSelection(), s);
	}

	/// <summary>
	/// Deselects the current selection (when it is another one), then selects s. Null only
	/// deselects.
	/// </summary>
	public static void RegisterSelection(ISelectable s)
	{
		if (IsCurrentlySelected(s))
		{
			return;
		}
		ResetCurrentSelection();
		if (s == null)
		{
			return;
		}
		current = s;
		s.OnSelect();
		if (selectedEvent != null)
		{
			selectedEvent(s);
		}
	}

	/// <summary>
	/// Deselects and selects the current selection again, so its panels and actions refresh.
	/// </summary>
	public static void ReregisterSelection()
	{
		ISelectable s = GetCurrentSelection();
		if (s == null)
		{
			return;
		}
		ResetCurrentSelection();
		RegisterSelection(s);
	}

	public static void ResetCurrentSelection()
	{
		ISelectable s = GetCurrentSelection();
		if (s == null)
		{
			return;
		}
		current = null;
		s.OnDeselect();
		if (deselectedEvent != null)
		{
			deselectedEvent();
		}
	}

	/// <summary>
	/// Offers the touch on t to the current selection; true when it responded (then the touch is
	/// used up). Nothing responds to a touch on itself.
	/// </summary>
	public static bool TryGetResponse(ITouchable t)
	{
		ISelectable s = GetCurrentSelection();
		if (s == null || ReferenceEquals(s, t))
		{
			return false;
		}
		return s.TryRespond(t);
	}
}
