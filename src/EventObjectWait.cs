using System;
using UnityEngine;

/// <summary>
/// Ждет указанное время и переходит дальше
/// </summary>
public class EventObjectWait : EventObject
{
    /// <summary> Было ли уже сгенерировано случайное время ожидания </summary>
    public bool beingRandomized;

    /// <summary> Флаг, указывающий на то, что время ожидания должно быть случайным </summary>
    public bool random;

    /// <summary> Минимальная и максимальная рэйндж для случайного времени ожидания. </summary>
    public float minRange;
    public float maxRange = 1;

    /// <summary> Время ожидания. </summary>
    public double time = 0.5;

	/// <summary>
	/// Инициация экземпляра EventObjectWait
	/// </summary>
	public EventObjectWait()
	{
        key = "Wait";
        exitNamesArray = new[] { "OnTimeOver" };

        exitNodes = new EventObject[exitNamesArray.Length];
	}

	/// <summary>
	/// Инициация ивент обжекта
	/// </summary>
	protected override void OnEnter()
	{
		// Обязательный вызов родительской версии метода
		base.OnEnter();

        //Если требуется, генерируем случайное время ожидания
        if (random && !beingRandomized)
        {
            // Set before the time is rolled so that a cloned or re-entered node keeps the first
            // random time.
            beingRandomized = true;
            // Range(float, float) includes both ends; for example minRange 0 and maxRange 1 gives
            // a value in [0, 1].
            time = UnityEngine.Random.Range(minRange, maxRange);
        }

        Debug.Log("[Event::EventObjectWait] wait started: " + time);

		//Регестрируем таймер
		TimeManager.Instance.updateEvent += WaitUpdate;
	}

	/// <summary>
	/// Апдейт таймера ожидания
	/// </summary>
	private void WaitUpdate()
	{
		// Decreased in place, so after the wait time is negative and a re-entry without
		// randomizing exits on the next update.
		time -= TimeManager.deltaTime;

		if (time < 0)
		{
			// The handler is removed before OnExit so that a later update cannot exit a second
			// time.
			TimeManager.Instance.updateEvent -= WaitUpdate;

			OnExit();
		}
	}

	/// <summary>
	/// Выход из ивент обжекта
	/// </summary>
	public override void OnExit()
	{
		// Обязательный вызов родительской версии метода
		base.OnExit();

		Debug.Log("[Event::EventObjectWait] wait ended: " + time);
		//Пример перехода в первый выход
        exitNodes[0].OnPreEnter(eventChainKeyTag);
	}

	/// <summary>
	/// Создаёт копию текущего EventObject
	/// </summary>
	/// <returns>Новый EventObject с параметрами текущего</returns>
	public override EventObject GetNewInstance()
	{
        return new EventObjectWait();
	}

    /// <summary>
    /// Нужно вызывать, когда EventObject больше не нужен.
    /// На случай нужды очистить какие-то данные.
    /// </summary>
    public override void OnDestroy()
    {
		// Обязательный вызов родительской версии метода
        base.OnDestroy();

		TimeManager.Instance.updateEvent -= WaitUpdate;
    }

    public override EventObject Clone()
    {
        var res = base.Clone() as EventObjectWait;

        // beingRandomized and the partly spent time are copied too, so a clone of an entered node
        // does not restart its wait.
        res.beingRandomized = beingRandomized;
        res.random = random;
        res.minRange = minRange;
        res.maxRange = maxRange;
        res.time = time;

        return res;
    }
}
