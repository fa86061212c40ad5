/*
 * Single stats row that writes a label and its value text into two Text fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelStatsEntry : MonoBehaviour {

	[SerializeField] Text keyLabel;
	[SerializeField] Text valueLabel;

	public void Setup(string key, string value)
	{
		keyLabel.text = key;
		valueLabel.text = value;
	}
}
