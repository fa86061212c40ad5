/*
 * Serializable pair of a button name and its icon sprite.
 */
using System;
using UnityEngine;

[Serializable]
public struct IconMap
{
	public string buttonName;

	public Sprite buttonIcon;
}
