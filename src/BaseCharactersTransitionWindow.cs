/*
 * Shared window for picking employees to move to a target building. SetTargetBuilding stores the
 * target, builds the list of eligible employees and shows it. Rows toggle themselves through
 * Chose, which calls AddOffender or RemoveOffender to keep charactersList in step and refresh the
 * start button. Gamepad buttons map to select all, select none, select free, toggle the focused
 * row and submit. Submit does nothing here and is overridden by subclasses. Each employee's
 * tempSelection flag carries a choice across list rebuilds and is cleared on Close.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Torretix.UI;

public class BaseCharactersTransitionWindow : BaseManagementWindow<EmployeeData> {

	[Header("Sorting bar")]
	[SerializeField] protected Button nameButton;
	[SerializeField] protected Button salaryButton;
	[SerializeField] protected Button hpButton;
	[SerializeField] protected Button dmgButton;
	[SerializeField] protected Button stamButton;
	[SerializeField] protected Button prodButton;

	[SerializeField] protected Image effectsImage;
	[SerializeField] protected Image equipImage;
	[SerializeField] protected Button statusButton;

	[Header("Action controls")]
	[SerializeField] protected Button startTransitionButton;
	[SerializeField] protected Image startTransitionIcon;
	[SerializeField] protected CanvasGroup startTransitionGroup;

	[Header("Selection controls")]
	[SerializeField] protected Image chooseSelectedIcon;
	[SerializeField] protected Image chooseNoneIcon;
	[SerializeField] protected Image chooseAllIcon;
	[SerializeField] protected Image chooseFreeIcon;

	/// <summary>
	/// The building the chosen characters go to; employees already in it are left out of the list.
	/// </summary>
	protected Building targetBuilding = null;
	/// <summary>
	/// Characters currently chosen; AddOffender keeps it free of duplicates, and UpdateListView
	/// rebuilds it from the rows' chosen state.
	/// </summary>
	protected List<CharacterData> charactersList = new List<CharacterData>();

	// Para conseguir determinar qual foi o item escolhido para ter seu botão selecionado depois do sort.
	bool afterSortMode = false;

	protected override void Awake() {
		base.Awake();

		// Coloque aqui todos os sorting buttons disponíveis.
		this.sortingDelegates = new Dictionary<string, System.Func<EmployeeData, object>>
		{
			{ "name", (x) => x.Name},
			{ "salary", (x) => x.salary },
			{ "hp", (x) => x.currentHealth },
			{ "dmg", (x) => x.damage.currentValue },
			{ "stam", (x) => x.stamina.currentValue },
			{ "prod", (x) => x.productivity.currentValue },
			{ "status", (x) => x.tempStatus }
		};

		// Uses the same keys as sortingDelegates above.
		this.sortingButtons = new Dictionary<string, Button>
		{
			{ "name", nameButton },
			{ "salary", salaryButton },
			{ "hp", hpButton },
			{ "dmg", dmgButton },
			{ "stam", stamButton },
			{ "prod", prodButton },
			{ "status", statusButton }
		};
		SetSortingButtons(this.sortingButtons.Values);
	}

	public override void Close() {
		// Clears every cached employee's tempSelection so the next opening starts with nobody
		// chosen, because a row's UpdateState re-chooses any employee still flagged.
		foreach (EmployeeData data in this.cachedData)
		{
			data.tempSelection = false;
		}

		base.Close();
	}

	protected override void UpdateListView()
	{
		base.UpdateListView();
		// Rebuilt from scratch after the base refresh and filled only with rows still marked
		// chosen; AddOffender also refreshes the start button for each one.
		charactersList = new List<CharacterData>();
		foreach (BaseManagementItem<EmployeeData> item in itemsList) {
			// Every row must be a BaseCharactersTransitionWindowItem; for any other row type the
			// as cast yields null.
			BaseCharactersTransitionWindowItem tempItem = item as BaseCharactersTransitionWindowItem;
			if (tempItem.IsChosed) {
				AddOffender(tempItem.GetData());
			}
		}
	}

	public void SetTargetBuilding(Building building) {
		this.targetBuilding = building;
		// The target must be set before PrepareData runs, because IsEmployeeAvailable compares
		// each employee's building with it.
		SetupView(PrepareData());
		startTransitionButton.interactable = charactersList.Count > 0;
		// The group's alpha copies the alpha of the named colour entry, which dims the start
		// controls while nothing is chosen.
		startTransitionGroup.alpha = (float)Database<KeyColorPair>.GetInstance().GetItem((charactersList.Count > 0) ? "gamepad_normal" : "gamepad_unavailable").color.a;
	}

	public override void Sort(string sortTag) {

		base.Sort(sortTag);
		// Set after the base sort so that Update moves focus to the first row on the next vertical
		// input.
		this.afterSortMode = true;
	}

	public void AddOffender(CharacterData data) {
		// Ignores duplicates, so choosing a character already in the list leaves the count
		// unchanged.
		if ( charactersList.Contains(data) )
			return;
		charactersList.Add(data);
		// Start is enabled only while at least one character is chosen; for example, when the
		// count goes from 0 to 1 the button becomes interactable.
		startTransitionButton.interactable = charactersList.Count > 0;
		startTransitionGroup.alpha = (float)Database<KeyColorPair>.GetInstance().GetItem((charactersList.Count > 0) ? "gamepad_normal" : "gamepad_unavailable").color.a;
	}

	public void RemoveOffender(CharacterData data) {
		// Ignores characters that are not in the list.
		if ( ! charactersList.Contains(data) )
			return;
		charactersList.Remove(data);
		startTransitionButton.interactable = charactersList.Count > 0;
		startTransitionGroup.alpha = (float)Database<KeyColorPair>.GetInstance().GetItem((charactersList.Count > 0) ? "gamepad_normal" : "gamepad_unavailable").color.a;
	}

	public void SelectAll()
	{
		// Parameterless overloads for UI button events; they pass a default event value, which the
		// handlers never read.
		SelectAll(default(InputActionEventData));
	}

	public void SelectNone()
	{
		SelectNone(default(InputActionEventData));
	}

	public void SelectFree()
	{
		SelectFree(default(InputActionEventData));
	}

	public void Submit()
	{
		Submit(default(InputActionEventData));
	}

	private void SelectAll(InputActionEventData data)
	{
		AudioController.Play("Open");
		// Chose toggles, so only unchosen rows are passed to it; calling it on a chosen row would
		// unchoose that row.
		foreach( BaseManagementItem<EmployeeData> item in itemsList ) {
			BaseCharactersTransitionWindowItem tempItem = item as BaseCharactersTransitionWindowItem;
			if (!tempItem.IsChosed) {
				tempItem.Chose();
			}
		}
	}

	private void SelectNone(InputActionEventData data)
	{
		AudioController.Play("Open");
		foreach( BaseManagementItem<EmployeeData> item in itemsList ) {
			BaseCharactersTransitionWindowItem tempItem = item as BaseCharactersTransitionWindowItem;
			// Only chosen rows are toggled here, which unchooses them.
			if (tempItem.IsChosed) {
				tempItem.Chose();
			}
		}
	}

	private void SelectFree(InputActionEventData data)
	{
		AudioController.Play("Open");
		foreach( BaseManagementItem<EmployeeData> item in itemsList ) {

			BaseCharactersTransitionWindowItem tempItem = item as BaseCharactersTransitionWindowItem;

			if( tempItem.IsChosed )
				continue;

			// Adds rows whose status is IDLE or TRAINING; rows that are already chosen are skipped
			// above so that Chose does not toggle them off.
			if( tempItem.CharacterStatus == CharacterStatus.IDLE || tempItem.CharacterStatus == CharacterStatus.TRAINING )
			{
				tempItem.Chose();
			}
		}
	}

	// Precisa de um método aqui pois o botão de transição tem que ser foco
	// do player quando ele sinaliza para transição.
	private void SelectTransitionItem(InputActionEventData data)
	{
		if( this.currSelectedItem == null )
			return;

		ChoseSelected();
	}

	public void ChoseSelected()
	{
		// Toggles the focused row if it has a BaseCharactersTransitionWindowItem component;
		// otherwise nothing happens.
		BaseCharactersTransitionWindowItem item = this.currSelectedItem.GetComponent<BaseCharactersTransitionWindowItem>();
		if (item != null) {
			item.Chose();
		}
	}

	protected override void UpdateButtonIconState()
	{
		base.UpdateButtonIconState();

		// The two lists pair by position: chooseSelectedIcon shows the "Submit" button and
		// startTransitionIcon shows the "Option1" button, matching the bindings in OnEnable.
		List<Image> itens = new List<Image>
		{
			this.chooseSelectedIcon,
			startTransitionIcon
		};
		List<string> buttons = new List<string>
		{
			"Submit",
			"Option1"
		};

		GamepadUtilities.UpdateButtons(itens, buttons );
	}

	/// <summary>
	/// Empty here; subclasses such as AttackWindow override it to act on charactersList.
	/// </summary>
	protected virtual void Submit(InputActionEventData data)
	{

	}

	protected override void OnEnable() {
		base.OnEnable();

		// Bindings are D-up for all, D-down for none, D-right for free, Option1 for submit, and
		// Submit to toggle the focused row; OnDisable removes all five.
		InputManager.Instance.player.AddInputEventDelegate(SelectAll, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "D-up");
		InputManager.Instance.player.AddInputEventDelegate(SelectNone, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "D-down");
		InputManager.Instance.player.AddInputEventDelegate(SelectFree, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "D-right");
		InputManager.Instance.player.AddInputEventDelegate(Submit, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Option1");
		InputManager.Instance.player.AddInputEventDelegate(SelectTransitionItem, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Submit");
	}

	protected override void OnDisable() {

		base.OnDisable();
		if( InputManager.DoesInstanceExist() )
		{
			InputManager.Instance.player.RemoveInputEventDelegate(SelectAll);
			InputManager.Instance.player.RemoveInputEventDelegate(SelectNone);
			InputManager.Instance.player.RemoveInputEventDelegate(SelectFree);
			InputManager.Instance.player.RemoveInputEventDelegate(SelectTransitionItem);
			InputManager.Instance.player.RemoveInputEventDelegate(Submit);
		}

		if( NavigationBar.DoesInstanceExist() )
		{
			// Clears the building highlight that a row's OnSelect sets.
			NavigationBar.Instance.ResetHighlights();
		}
	}

	protected override void Update() {
		base.Update();

		// Seleciona o primeiro item após alguma orientação no controle.
		if( afterSortMode && Mathf.Abs(InputManager.Input.GetAxis("Vertical")) > 0 )
		{
			SelectFirtsItem();
		}
	}

	private void SelectFirtsItem()
	{
		// With no rows, afterSortMode stays true, so the check runs again on later vertical input.
		if (itemsList.Count > 0) {

			GameObject firstItem = itemsList[0].gameObject;

			// Focus moves only when a gamepad is present, but the flag is cleared either way.
			if( InputManager.IsGamepadPresent )
			{
				InputManager.Select(firstItem);
			}
			afterSortMode = false;
		}
	}

	private List<EmployeeData> PrepareData() {
		List<EmployeeData> list = new List<EmployeeData>();
		// Filters employees through IsEmployeeAvailable, keeps only those whose Character is
		// found, and fills tempStatus with the status name that the "status" sort key reads.
		foreach (EmployeeData employee in EmployeeManager.Instance.GetEmployees((e) => { return IsEmployeeAvailable(e); } )) {

			Character c = employee.building.characterManager.GetCharacter(employee);
			if (c != null) {

				Employee e = c.GetComponent<Employee>();
				employee.tempStatus = CharacterHelper.GetCharacterStatusName( e );
				list.Add(employee);
			}
		}
		return list;
	}

	private bool IsEmployeeAvailable(EmployeeData employee) {
		// An employee is eligible when it has a Character in its building, that building is not
		// the target, the employee is not leaving, and the building is not fighting. The && chain
		// stops at the first false test, so the null check comes before the later GetComponent
		// call.
		return employee.building.characterManager.GetCharacter(employee) != null &&
			employee.building != targetBuilding &&
			!employee.building.characterManager.GetCharacter(employee).GetComponent<Employee>().IsLeavingBuilding() &&
			!employee.building.fightingManager.IsFighting();
	}
}
