/*
 * Once per run, loads the inspector-set colour, gradient and material pairs into their shared
 * Database instances and keeps its GameObject across scene loads. Any later instance destroys only
 * this component and adds nothing.
 */
using System;
using UnityEngine;

public class ColorDatabase : MonoBehaviour
{
	private void Awake()
	{
		if (ColorDatabase.loaded)
		{
			UnityEngine.Object.Destroy(this);
			return;
		}
		foreach (KeyColorPair colorPair in this.colors)
		{
			Database<KeyColorPair>.GetInstance().Add(colorPair, false);
		}
		foreach (KeyGradientPair gradientPair in this.gradients)
		{
			Database<KeyGradientPair>.GetInstance().Add(gradientPair, false);
		}
		foreach (KeyMaterialPair materialPair in this.materials)
		{
			Database<KeyMaterialPair>.GetInstance().Add(materialPair, false);
		}
		ColorDatabase.loaded = true;
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	private static bool loaded;

	public KeyColorPair[] colors;

	public KeyGradientPair[] gradients;

	public KeyMaterialPair[] materials;
}
