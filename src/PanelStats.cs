/*
 * Adds one key and value row under this transform per AddStatsEntry call, filling it before
 * parenting it.
 */
using UnityEngine;

public class PanelStats : MonoBehaviour {

	[SerializeField] PanelStatsEntry entryPrefab;

	public void AddStatsEntry(string key, string value)
	{
		PanelStatsEntry instance = Instantiate<PanelStatsEntry> (entryPrefab);
		instance.Setup (key, value);
		instance.transform.SetParent (this.transform, false);
	}
}
