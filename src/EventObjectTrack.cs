using System;
using UnityEngine;

/// <summary>
/// Начинает трекинг событий и переходит дальше, если было произведено целевое кол-во действий за время
/// Неограничонно, если время = -1
/// По окончанию пишем в статистику за пределами этого объекта
/// </summary>
public class EventObjectTrack : EventObject
{
    /// <summary> Название задачи </summary>
    public string taskName;

    /// <summary> Название отслеживаемого события </summary>
    public string trackedEventName;

    /// <summary> Целевое значение для завершения задачи по трекингу </summary>
    public int trackedEventVal;

	// Нужно ли отображать нотификацию задачи
	public bool showTaskNotification = true;

	// Нужно ли отображать прогресс задачи в нотификации
	public bool showTaskProgress = true;

    /// <summary> Стратегия трекинга события задачи </summary>
    public EventTrackingStrategy trackedEventStrategy;

    /// <summary> Стратегия определения завершения задачи </summary>
    public TaskTrackingStrategy taskTrackingStrategy;

    /// <summary> Задача имеет ограничение по времени </summary>
    public bool useTime;

    /// <summary> Нужно ли записать факты трекинга, произошедшие до начала трекинга события </summary>
    public bool usePreviousTrackRecords;

    /// <summary> Действие которое будем отслеживать </summary>
    public TrackedEvent trackedEvent;

    /// <summary> Время в течение которого нужно совершить целевое кол-во действий, чтобы завершить задачу </summary>
    public float time;

    /// <summary>
    /// Событие на каждый трекинг
    /// </summary>
    public event Action<TrackedEvent> eventTracked;

	// Модель текущей задачи трекинга
	private TaskNotificationModel task;

	// Выходная нода
	private EventObject exitNode;

    /// <summary>
    /// Инициация экземпляра EventObjectTrack
    /// </summary>
    public EventObjectTrack()
    {
        key = "Track";
        // Index 0 "OnTracked" is taken on success and index 1 "OnTimeOver" on timeout.
        exitNamesArray = new[] { "OnTracked", "OnTimeOver" };

        exitNodes = new EventObject[exitNamesArray.Length];
    }

	/// <summary>
	/// trackedEvent, task and the eventTracked subscribers are not copied; the clone builds its own
	/// on entry.
	/// </summary>
	public override EventObject Clone()
	{
		var res = base.Clone() as EventObjectTrack;

		res.taskName = taskName;
		res.trackedEventName = trackedEventName;
		res.trackedEventVal = trackedEventVal;
		res.trackedEventStrategy = trackedEventStrategy;
		res.taskTrackingStrategy = taskTrackingStrategy;

		res.useTime = useTime;
		res.usePreviousTrackRecords = usePreviousTrackRecords;

		res.showTaskNotification = showTaskNotification;
		res.showTaskProgress = showTaskProgress;

		res.time = time;

		return res;
	}

    /// <summary>
    /// Начало ивент объекта
    /// </summary>
    protected override void OnEnter()
    {
		// Обязательный вызов родительской версии метода
        base.OnEnter();

        //Сохраняем состояние локации перед выполнением
        Location.Instance.Save();

		Debug.Log("[Track::EventObjectTrack] tracking started: " + trackedEventName);
			
		// Создаём задачу
		if (showTaskNotification)
		{
			// time is passed to the task so that the notification can show the limit; the node's
			// own countdown runs in TimeOverUpdate.
			task = new TaskNotificationModel("checkbox", "ui_help", this, time, false, NotificationStyle.Info);
			NotificationManager.AddTaskNotification(task);
		}
		
		// Создаём трекинг
		trackedEvent = new TrackedEvent(trackedEventName, 0, trackedEventStrategy);

		// Вешаем слушателя
		trackedEvent.OnTrack += OnTrack;

		// Without useTime, time is never decreased and the task can end only by tracking.
		if (useTime)
		{
			TimeManager.Instance.updateEvent += TimeOverUpdate;
		}

		// Registered last, after the listener is attached, so that previous records replayed here
		// reach OnTrack.
		StatisticsTracker.RegisterTaskTracking(this, usePreviousTrackRecords);
    }

	private void TimeOverUpdate()
	{
		// time is decreased in place, so the field holds the time left; a re-entry continues from
		// the remaining value.
		time -= TimeManager.deltaTime;

		// The exit fires once time drops below zero, so a limit of 0 still waits one update.
		if (time < 0)
		{
			OnTimeOver();
		}
	}

	/// <summary>
	/// Получает факт трекинга действия, за которым ведется слежка
	/// </summary>
	/// <param name="trackedEvent">Факт трекинга</param>
	private void OnTrack(TrackedEvent trackedEvent)
	{
	    // Вызываем событие трекинга
	    eventTracked?.Invoke(trackedEvent);

		// More and Less are strict comparisons and MoreOrEqual is not; with target 5, More needs 6
		// and MoreOrEqual needs 5.
		switch (taskTrackingStrategy)
		{
			case TaskTrackingStrategy.More:
			{
				if (trackedEvent.val > trackedEventVal)
				{
					OnTrackComplete();
				}
				break;
			}

			case TaskTrackingStrategy.Less:
			{
				if (trackedEvent.val < trackedEventVal)
				{
					OnTrackComplete();
				}
				break;
			}

			case TaskTrackingStrategy.MoreOrEqual:
			{
				if (trackedEvent.val >= trackedEventVal)
				{
					OnTrackComplete();
				}
				break;
			}

			default:
				// Any other strategy value throws on the first tracked event.
				throw new ArgumentOutOfRangeException();
		}
    }

	public void OnTrackComplete()
	{
		Debug.Log("[Track::EventObjectTrack] track complete: " + trackedEventName);

		exitNode = exitNodes[0];
		OnExit();
	}

	public void OnTimeOver()
	{
		Debug.Log("[Track::EventObjectTrack] time over: " + trackedEventName);

		exitNode = exitNodes[1];
		OnExit();
	}

    /// <summary>
    /// Выход из ивент обжекта
    /// </summary>
    public override void OnExit()
    {
		// Обязательный вызов родительской версии метода
		base.OnExit();

		// Both unsubscribes run even when useTime was off; removing a handler that is not attached
		// does nothing.
		trackedEvent.OnTrack -= OnTrack;
		TimeManager.Instance.updateEvent -= TimeOverUpdate;

		if (showTaskNotification)
		{
			NotificationManager.RemoveInteractiveNotification(task);
		}

		StatisticsTracker.DeregisterTaskTracking(this);

        // exitNode is set only by OnTrackComplete or OnTimeOver, which are the only paths into
        // OnExit.
        exitNode?.OnPreEnter(eventChainKeyTag);
    }

    /// <summary>
    /// Создаёт копию текущего EventObject
    /// </summary>
    /// <returns>Новый EventObject с параметрами текущего</returns>
    public override EventObject GetNewInstance()
    {
        return new EventObjectTrack();
    }

    /// <summary>
    /// Нужно вызывать, когда EventObject больше не нужен.
    /// На случай нужды очистить какие-то данные.
    /// </summary>
    public override void OnDestroy()
    {
		// Обязательный вызов родительской версии метода
        base.OnDestroy();

		TimeManager.Instance.updateEvent -= TimeOverUpdate;

		if (showTaskNotification)
		{
			NotificationManager.RemoveInteractiveNotification(task);
		}

		StatisticsTracker.DeregisterTaskTracking(this);
	}
}
