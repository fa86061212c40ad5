using UnityEngine;

/// <summary>
/// Вызывает отображение подсказки
/// </summary>
public class EventObjectShowTip : EventObject
{
	/// <summary> Id TipPrefab для отображения </summary>
	public string tipId;

	/// <summary>
	/// Инициация экземпляра EventObjectShowTip
	/// </summary>
	public EventObjectShowTip()
	{
        key = "ShowTip";
        exitNamesArray = new[] { "OnTipDisplayed" };

        exitNodes = new EventObject[exitNamesArray.Length];
	}

	/// <summary>
	/// Инициация ивент обжекта
	/// </summary>
	protected override void OnEnter()
	{
		// Обязательный вызов родительской версии метода
		base.OnEnter();

		// The tip id is only logged here; the node exits in the same call, so the chain never
		// waits on the tip.
		Debug.Log("Showing Tip" + tipId);
		OnExit();
	}

	/// <summary>
	/// Выход из ивент обжекта
	/// </summary>
	public override void OnExit()
	{
		// Обязательный вызов родительской версии метода
		base.OnExit();

		Debug.Log("Tip ended");
		exitNodes[0].OnPreEnter(eventChainKeyTag);
	}

	/// <summary>
	/// Создаёт копию текущего EventObject
	/// </summary>
	/// <returns>Новый EventObject с параметрами текущего</returns>
	public override EventObject GetNewInstance()
	{
		return new EventObjectShowTip();
	}

    /// <summary>
    /// Нужно вызывать, когда EventObject больше не нужен.
    /// На случай нужды очистить какие-то данные.
    /// </summary>
    public override void OnDestroy()
    {
		// Обязательный вызов родительской версии метода
        base.OnDestroy();
    }

	/// <summary>
	/// Only tipId is copied on top of the base clone.
	/// </summary>
	public override EventObject Clone()
	{
		var res = base.Clone() as EventObjectShowTip;

		res.tipId = tipId;

		return res;
	}
}
