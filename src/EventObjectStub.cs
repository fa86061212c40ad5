using UnityEngine;

/// <summary>
/// Останавливет цепочку событий или производит переход
/// </summary>
public class EventObjectStub : EventObject
{
    /// <summary> Нода, на которую идет переход. null, если переход не нужен. </summary>
    public EventObject scopeJumpNode;

	/// <summary>
	/// Инициация экземпляра EventObjectStub
	/// </summary>
	public EventObjectStub()
	{
        key = "Stub";
        // A stub has no exits; it either ends the chain or jumps to scopeJumpNode.
        exitNamesArray = new string[] { };

        exitNodes = new EventObject[exitNamesArray.Length];
	}

	/// <summary>
	/// Инициация ивент обжекта
	/// </summary>
	protected override void OnEnter()
	{
		// Обязательный вызов родительской версии метода
		base.OnEnter();

        OnExit();
	}

	/// <summary>
	/// Создаёт копию текущего EventObject
	/// </summary>
	/// <returns>Новый EventObject с параметрами текущего</returns>
	public override EventObject GetNewInstance()
	{
        return new EventObjectStub();
	}

    /// <summary>
    /// Выход из ивент обжекта
    /// </summary>
    public override void OnExit()
    {
		// Обязательный вызов родительской версии метода
		base.OnExit();

        Debug.LogWarning("Exiting EventChain");
        if (scopeJumpNode != null)
        {
			Debug.Log("EventChain jump");

            // The jump keeps this chain's eventChainKeyTag, so the target node runs as part of the
            // same chain.
            scopeJumpNode.OnPreEnter(eventChainKeyTag);
        }
		else
		{
			Debug.Log("EventChain stop");
		}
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
	
	public override EventObject Clone()
	{
		var res = base.Clone() as EventObjectStub;

		// The reference is shared, not cloned, so the clone jumps to the same node object.
		res.scopeJumpNode = scopeJumpNode;

		return res;
	}
}
