/*
 * Singleton that instantiates one panel per prefab under view, keys each panel by its associated
 * type, and shows the panel that matches a contextual's type. It tracks the context currently
 * shown and hides it when a window opens while no modal window is active.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Torretix.UI;

public class ContextPanelController : SingletonMonoBehaviour<ContextPanelController> {

	[SerializeField] Transform view;
	[SerializeField] BaseContextPanel [] contextViews;
	IContextual currentContext;

	Dictionary<Type, BaseContextPanel> contextViewsDict = new Dictionary<Type, BaseContextPanel>();

	protected override void Awake() {

		base.Awake();

		foreach(BaseContextPanel panel in contextViews) {

			BaseContextPanel instance = Instantiate(panel);
			instance.transform.SetParent(view, false);
			// Two prefabs with the same associated type make Dictionary.Add throw.
			contextViewsDict.Add(instance.GetAssociatedType(), instance);
		}
	}

	public void Show(IContextual contextual) {

		if (contextual == null) {
			return;
		}

		// While the Employee panel is visible, no other context is shown.
		if( contextViewsDict.ContainsKey(typeof(Employee)) && contextViewsDict[typeof(Employee)].isActiveAndEnabled )
		{
			return;
		}

		// A type with no registered panel makes the indexer throw KeyNotFoundException.
		contextViewsDict[contextual.GetAssociatedType()].Show(contextual);
		currentContext = contextual;
	}

	public void Hide(IContextual contextual) {

		contextViewsDict[contextual.GetAssociatedType()].Hide();

		if (currentContext == contextual) {
			currentContext = null;
		}
	}
	protected void OnEnable() {
		if (SingletonMonoBehaviour<UIManager>.DoesInstanceExist()) {
			SingletonMonoBehaviour<UIManager>.Instance.OnWindowOpen += HideContextOnWindowOpen;
		}
	}

	protected void OnDisable() {
		if (SingletonMonoBehaviour<UIManager>.DoesInstanceExist()) {
			SingletonMonoBehaviour<UIManager>.Instance.OnWindowOpen -= HideContextOnWindowOpen;
		}
	}
	private void HideContextOnWindowOpen(Window window) {
		if (currentContext != null && SingletonMonoBehaviour<UIManager>.Instance.ActiveModalWindow == null ) {
			Hide(currentContext);
		}
	}
}
