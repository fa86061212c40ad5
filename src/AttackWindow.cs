/*
 * Launches an attack: submitting sends the chosen characters to the target building, or shows a
 * hint when nobody is chosen.
 */
using Rewired;
using Torretix.UI;

public class AttackWindow : BaseCharactersTransitionWindow {

	protected override void Submit(InputActionEventData data)
	{
		base.Submit(data);

		if (charactersList.Count > 0) {

			SingletonMonoBehaviour<NavigationBar>.Instance.SetRaidAlarm(targetBuilding, true);
			// The raid alarm raised just above is switched off by this callback, which is the last
			// argument passed to the movement transaction.
			new CharacterMovementTransaction(charactersList, targetBuilding, false, () => { SingletonMonoBehaviour<NavigationBar>.Instance.SetRaidAlarm(targetBuilding, false); });

			SingletonMonoBehaviour<UIManager>.Instance.CloseActiveWindow();
		} else {
			SingletonMonoBehaviour<InfoMessage>.Instance.Show("nt_select_characters_first".Localize());
		}
	}
}
