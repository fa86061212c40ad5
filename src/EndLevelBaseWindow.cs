/*
 * End-of-level window. Setup adds a stats panel listing days played, per-colour sales and kill
 * counts from StatisticsTracker, and wires the editor, menu and restart buttons to GameUtilities.
 * When the window gains focus, it selects the first control and turns on the editor and restart
 * buttons only in a playTest session.
 */
using UnityEngine;
using Torretix.UI;

public class EndLevelBaseWindow : BlockInteractionWindow {

	[SerializeField] UnityEngine.UI.Button backToEditorButton;
	[SerializeField] UnityEngine.UI.Button backToMenuButton;
	[SerializeField] UnityEngine.UI.Button restartButton;

	[SerializeField] PanelStats panelStatsPrefab;
	[SerializeField] Transform panelStatsAnchor;
	PanelStats panelStatsInstance;

	public virtual void Setup () { 

		// Each Setup call adds another stats panel and another listener per button, so calling it
		// twice duplicates the rows and the button actions.
		panelStatsInstance = Instantiate<PanelStats>(panelStatsPrefab);
		panelStatsInstance.transform.SetParent (panelStatsAnchor, false);

		int soldGreen = StatisticsTracker.GetEventOccurancies ("sell_Green");
		int soldPurple = StatisticsTracker.GetEventOccurancies ("sell_Purple");
		int soldBrown = StatisticsTracker.GetEventOccurancies ("sell_Brown");
		int soldWhite = StatisticsTracker.GetEventOccurancies ("sell_White");
		int killedNeutral = StatisticsTracker.GetEventOccurancies ("kill_neutral");
		int killedIA = StatisticsTracker.GetEventOccurancies ("kill_ai");

		// The empty string prefix turns each number into text.
		panelStatsInstance.AddStatsEntry ("ui_days_played".Localize (), "" + TimeManager.GetDayNumber ());
		panelStatsInstance.AddStatsEntry ("ui_sold_green".Localize (), "" + soldGreen);
		panelStatsInstance.AddStatsEntry ("ui_sold_purple".Localize (), "" + soldPurple);
		panelStatsInstance.AddStatsEntry ("ui_sold_brown".Localize (), "" + soldBrown);
		panelStatsInstance.AddStatsEntry ("ui_sold_white".Localize (), "" + soldWhite);
		panelStatsInstance.AddStatsEntry ("ui_neutrals_killed".Localize (), "" + killedNeutral);
		panelStatsInstance.AddStatsEntry ("ui_gangs_killed".Localize (), "" + killedIA);

		backToEditorButton.onClick.AddListener (SingletonMonoBehaviour<GameUtilities>.Instance.LoadEditor);
		backToMenuButton.onClick.AddListener (SingletonMonoBehaviour<GameUtilities>.Instance.LoadMainMenu);
		restartButton.onClick.AddListener (SingletonMonoBehaviour<GameUtilities>.Instance.RestartCurrentLevel);
	}

	public override void OnFocusBecome() {

		base.OnFocusBecome();
		SelectFirstControl();

		// Se a sessão atual é playTest, aparece a opção de reiniciar a fase e de voltar ao editor.
		if( Location.Instance.currentLocationSettings.key == "playTest" )
		{
			backToEditorButton.gameObject.SetActive (true);
			restartButton.gameObject.SetActive (true);
		}
	}
}
