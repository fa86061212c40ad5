/*
 * Registers each serialized animator override controller in the shared
 * NamedAnimationOverrideController database, keyed by the controller asset's name. It does this
 * once per run and keeps its GameObject across scene loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimationManager : MonoBehaviour
{
	private void Awake()
	{
		// The static flag outlives scenes, so a later copy of this component removes only itself,
		// not its GameObject, and adds nothing.
		if (AnimationManager.loaded)
		{
			UnityEngine.Object.Destroy(this);
			return;
		}
		foreach (AnimatorOverrideController animatorOverrideController in this.animationOverridesBase)
		{
			NamedAnimationOverrideController namedAnimationOverrideController = new NamedAnimationOverrideController();
			namedAnimationOverrideController.key = animatorOverrideController.name;
			namedAnimationOverrideController.controller = animatorOverrideController;
			Database<NamedAnimationOverrideController>.GetInstance().Add(namedAnimationOverrideController, false);
		}
		AnimationManager.loaded = true;
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	private static bool loaded;

	[SerializeField]
	private List<AnimatorOverrideController> animationOverridesBase;
}
