/*
 * Edits a training room's training time and training key, and refuses changes to a default preset
 * while a brush is present.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WorldEditorTrainingRoomContextPanel : WorldEditorBaseRoomContextPanel
{
	[SerializeField] private UIEditableField trainingTime;
	[SerializeField] private UIEditableField trainingKey;
	
	private TrainingRoomData data;
	public override Type GetAssociatedType()
	{
		return typeof(TrainingRoomData);
	}

	public override void Show(IContextual contextual)
	{
		base.Show(contextual);

		data = GetData() as TrainingRoomData;
		trainingTime.Setup("Training time", data.trainingTime.ToString(), ApplyDataChange);
		trainingKey.Setup("Trainging key", data.trainingKey, ApplyDataChange);
	}

	public override void ApplyDataChange()
	{
		if (brush != null && GetData().isDefault)
		{
			Debug.Log("Trying to mod default preset");
			return;
		}
		
		base.ApplyDataChange();
		// float.Parse throws on bad time text, and in that case trainingKey is not written either.
		data.trainingTime = float.Parse(trainingTime.GetValue());
		data.trainingKey = trainingKey.GetValue();
	}
}
