/// <summary>
/// Инициирует отображение нотификации уведомляющей игрока о каком-либо событии
/// </summary>
public class EventObjectShowNotification : EventObject
{
    /// <summary> Текст уведомления. </summary>
    public string text;

    /// <summary> Время по прошествии которого нотификация мигнёт. Если 0, то это перманентное уведомление. </summary>
    public float time;

    /// <summary> Флаг, выполнять ли выход мгновенно. Если да, будет перейдено к первому выходу. </summary>
    public bool exitImmediately;

    /// <summary> Флаг, переходить ли в первый или второй выход если сработает таймер нотификации </summary>
    public bool useOnTimeOver;

    /// <summary> Флаг, является ли уведомление удаляемым при клике </summary>
    public bool removable;

    /// <summary> Стиль уведомления </summary>
    public NotificationStyle style;

	private bool exited;
	private EventObject exit;
	private InteractiveNotificationModel notification;

	/// <summary>
	/// Инициация экземпляра EventObjectShowNotification
	/// </summary>
	public EventObjectShowNotification()
	{
        key = "ShowNotification";
        // Exit index 0 is "OnClick" and index 1 is "OnTimeOver"; OnClick, OnTimeOver and
        // exitImmediately all pick from this order.
        exitNamesArray = new[] { "OnClick", "OnTimeOver" };

        exitNodes = new EventObject[exitNamesArray.Length];

        removable = true;
	}

	/// <summary>
	/// Инициация ивент обжекта
	/// </summary>
	protected override void OnEnter()
	{
		// Обязательный вызов родительской версии метода
		base.OnEnter();

        //Сохраняем состояние локации перед выполнением
        Location.Instance.Save();

		// Reset on every entry so that a re-entered node can exit again; the handlers rely on it
		// to run OnExit at most once per entry.
		exited = false;

        // Создаём модель уведомления и отображаем перманентное если таймер выключен, или флагающее в противном случае
        notification = time > 0.01f
	                    ? new TimerInteractiveNotificationModel(text, text, text, time, false, style, OnClick, OnTimeOver, removable)
	                    : new InteractiveNotificationModel(text, text, text, style, OnClick, removable);
	    NotificationManager.AddInteractiveNotification(notification);

		// Если идёт мгновенный выход
	    if (exitImmediately)
	    {
		    // With exitImmediately the chain goes on at once, but the notification stays shown and
		    // its later click is ignored.
		    exit = exitNodes[0];
		    OnExit();
	    }
	}

	/// <summary>
	/// Иниция перехода в выход по истечению таймера нотификации
	/// </summary>
	private void OnTimeOver()
	{
		if (exited) return;
		// useOnTimeOver chooses between the two exits when the timer fires; when false, a timeout
		// goes the same way as a click.
		exit = useOnTimeOver ? exitNodes[1] : exitNodes[0];
		OnExit();
	}

	/// <summary>
	/// Иниция перехода в первый выход по клику на нотификацию 
	/// </summary>
	private void OnClick()
	{
		// A non-removable or immediately exited notification never moves the chain on by click.
		if (exited || !removable || exitImmediately) return;
		exit = exitNodes[0];
		OnExit();
	}

	/// <summary>
	/// Выход из ивент обжекта
	/// </summary>
	public override void OnExit()
	{
		// Обязательный вызов родительской версии метода
		base.OnExit();

        exited = true;

        // exit is set by whichever handler called OnExit, so OnExit must not be called without
        // setting it first.
        exit.OnPreEnter(eventChainKeyTag);
	}

	/// <summary>
	/// Создаёт копию текущего EventObject
	/// </summary>
	/// <returns>Новый EventObject с параметрами текущего</returns>
	public override EventObject GetNewInstance()
	{
        return new EventObjectShowNotification();
	}

    /// <summary>
    /// Нужно вызывать, когда EventObject больше не нужен.
    /// На случай нужды очистить какие-то данные.
    /// </summary>
    public override void OnDestroy()
    {
		// Обязательный вызов родительской версии метода
        base.OnDestroy();

		// notification exists only after OnEnter, so a node that was never entered has nothing
		// to remove here.
		if (notification != null)
			notification.Remove();
    }
	
	/// <summary>
	/// Copies the editable settings only; the runtime state (exited, exit, notification) stays
	/// fresh in the copy.
	/// </summary>
	public override EventObject Clone()
	{
		var res = base.Clone() as EventObjectShowNotification;

        res.text = text;
        res.time = time;
		res.exitImmediately = exitImmediately;
		res.useOnTimeOver = useOnTimeOver;
		res.removable = removable;
		res.style = style;

        return res;
	}
}
