using System;
using UnityEngine;

public class ColorDatabase : MonoBehaviour
{
	private void Awake()
	{
		// Loads only once. Later instances remove just this component.
		if (ColorDatabase.loaded)
		{
			UnityEngine.Object.Destroy(this);
			return;
		}
		foreach (KeyColorPair value in this.colors)
		{
			Database<KeyColorPair>.GetInstance().Add(value, false);
		}
		foreach (KeyGradientPair value2 in this.gradients)
		{
			Database<KeyGradientPair>.GetInstance().Add(value2, false);
		}
		foreach (KeyMaterialPair value3 in this.materials)
		{
			Database<KeyMaterialPair>.GetInstance().Add(value3, false);
		}
		// Set only after all three arrays are added, so a failure midway leaves loading open for a
		// later instance.
		ColorDatabase.loaded = true;
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	private static bool loaded;

	public KeyColorPair[] colors;

	public KeyGradientPair[] gradients;

	public KeyMaterialPair[] materials;
}
