/*
 * Win window that also offers the next level and hides that button on the last level.
 */
using UnityEngine;

public class EndLevelWinWindow : EndLevelBaseWindow {

	[SerializeField] UnityEngine.UI.Text nextLevelLabel;
	[SerializeField] UnityEngine.UI.Button nextLevelButton;

	public override void Setup() {

		base.Setup();
		if( SingletonMonoBehaviour<GameUtilities>.Instance.IsThisTheLastLevel() ) {
			nextLevelButton.gameObject.SetActive(false);
		} else {
			nextLevelLabel.text = "ui_next_level".Localize();
		}

		// The listener is added even when the button is hidden.
		nextLevelButton.onClick.AddListener (SingletonMonoBehaviour<GameUtilities>.Instance.LoadNextLevel);
	}
}
