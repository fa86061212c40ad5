/*
 * Pairs an animator override controller with the inherited string key.
 */
using UnityEngine;

public class NamedAnimationOverrideController : Settings
{
	public AnimatorOverrideController controller;
}
