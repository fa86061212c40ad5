/*
 * Selectable row whose Chose toggles the chosen state, recolours the highlights and backing, and
 * copies the choice into the data's tempSelection and the owning window's list. A double click or
 * the window's commands call Chose. Focusing a row highlights its employee's building in the
 * navigation bar.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BaseCharactersTransitionWindowItem : BaseCharacterManagementWindowItem, ISelectHandler {

	protected bool chosed = false;

	public bool IsChosed {
		get { return chosed; }
	}

	public CharacterStatus CharacterStatus {
		get { return CharacterHelper.GetCharacterStatus( this.employee ); }
	}

	public override void UpdateState() {
		base.UpdateState();

		// Restores a choice kept in tempSelection after the row is rebuilt.
		if (data.tempSelection)
			Chose();
	}

	public virtual void Chose() {
		if (IsChosed) {
			AudioController.Play("Close");
			data.tempSelection = false;
			foreach (Image image in highlightImages.Values) {
				image.color = Database<KeyColorPair>.GetInstance().GetItem("descback_normal").color;
			}
			backing.color = Database<KeyColorPair>.GetInstance().GetItem("descback_normal").color;
			(myWindow as BaseCharactersTransitionWindow).RemoveOffender(data);
		} else {
			AudioController.Play("Open");
			data.tempSelection = true;
			foreach (Image image in highlightImages.Values) {
				image.color = Database<KeyColorPair>.GetInstance().GetItem("descback_selected").color;
			}
			backing.color = Database<KeyColorPair>.GetInstance().GetItem("descback_selected").color;
			(myWindow as BaseCharactersTransitionWindow).AddOffender(data);
		}

		Highlight(null);
		// chosed flips only after the window list is updated, so the branch above reads the old
		// state.
		chosed = !chosed;
	}

	public override void OnPointerClick(PointerEventData eventData)
	{
		base.OnPointerClick(eventData);
		// A single click runs only the base handling; the second click of a double click toggles
		// the choice.
		if (eventData.clickCount == 2)
		{
			Chose();
		}
	}

	public override void OnSelect(BaseEventData eventData)
	{
		base.OnSelect(eventData);

		if( NavigationBar.DoesInstanceExist() )
		{
			NavigationBar.Instance.ResetHighlights();
			NavigationBar.Instance.Highlight(data.building);
		}
	}
}
