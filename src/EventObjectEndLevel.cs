/*
 * Terminal event-chain node that ends the level. On a win it marks the current location's key true
 * in saved data, clears LevelStarted and saves; a loss saves nothing. With silent set it loads the
 * next level or restarts at once, otherwise it opens the win or fail window. It has no exits, so
 * the chain stops here.
 */
using UnityEngine;
using Torretix.UI;

public class EventObjectEndLevel : EventObject {

    public bool isWin;
    public bool silent;

	public EventObjectEndLevel()
	{
		key = "EndLevel";
        description = key;
        exitNamesArray = new string[]{  };
        exitNodes = new EventObject[exitNamesArray.Length];
	}

    protected override void OnEnter()
    {
		base.OnEnter();
        Debug.Log("Is win: "+ isWin +". Is silent: "+silent);
		if (isWin)
		{
			// The save is written before the next level loads or the window opens, so the result
			// is stored on both paths.
			StreamedSaves.Set(Location.Instance.currentLocationSettings.key, true);
			StreamedSaves.Set("LevelStarted", false);
			StreamedSaves.Save();
			if (silent)
			{
                SingletonMonoBehaviour<GameUtilities>.Instance.LoadNextLevel();
            }
			else
			{
				SingletonMonoBehaviour<UIManager>.Instance.
					ToggleWindow<EndLevelWinWindow>().
					Setup();
			}
		}
		else
		{
			if (silent)
			{
                SingletonMonoBehaviour<GameUtilities>.Instance.RestartCurrentLevel();
			}
            else
            {
                SingletonMonoBehaviour<UIManager>.Instance.
                    ToggleWindow<EndLevelFailWindow>().
                    Setup();
            }
		}

        OnExit();
    }

	public override EventObject GetNewInstance()
	{
		return new EventObjectEndLevel();
	}

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

	public override EventObject Clone() {
		EventObjectEndLevel clone = base.Clone() as EventObjectEndLevel;
        clone.isWin = isWin;
        clone.silent = silent;
		return clone;
	}
}
