/*
 * Models one room of a building as a span of cells. For each cell it tracks which employee is
 * pre-assigned, assigned and present, and it drives the room's highlight, action button and
 * electricity views. Setup attaches the views and collider, then runs OnRoomBuilt either at once
 * or as the build progress view's callback. Only OnRoomBuilt sizes the three slot lists to
 * roomData.size, so slot i is matched to cells[i]. Slot changes raise per-cell events carrying the
 * index, and build, remove, lock and unlock raise lifecycle events that a RoomBehaviour on the
 * same object handles.
 */
using System;
using System.Collections.Generic;
using Torretix.Input;
using Torretix.UI;
using UnityEngine;
using UnityEngine.EventSystems;

public class Room : MonoBehaviour, ITouchable, ISelectable, UnityEngine.EventSystems.ISelectHandler, IContextual
{
	/// <summary>
	/// Lifecycle events: build fires from OnRoomBuilt and remove from DeleteRoom, while unlock and
	/// lock follow the building's fraction being 1 or not.
	/// </summary>
	public event Action onRoomBuild;
	public event Action onRoomRemove;
	public event Action onRoomLock;
	public event Action onRoomUnlock;

	/// <summary>
	/// Per-cell events; the int is the slot index, which is also the index into cells.
	/// </summary>
	public event Action<int> onEmployeeReachedRoomCell;
	public event Action<int> onEmployeeLeavesRoomCell;
	public event Action<int> onEmployeeAssignesToRoomCell;
	public event Action<int> onEmployeeDisassignesFromRoomCell;

	/// <summary>
	/// Parallel slot lists where a null entry marks a free slot. They stay empty until OnRoomBuilt
	/// fills each with roomData.size nulls, so every index-taking method below needs a built room
	/// and an index below roomData.size.
	/// </summary>
	private List<Employee>	assignedEmployees	= new List<Employee>();
	private List<Employee>	preAssignedEmployees	= new List<Employee>();
	private List<Employee>	presentEmployees	= new List<Employee>();

	public Building			building;

	private GameObject		selection;
	private GameObject		selectionForCharacter;
	private RoomElectricityConsumptionView	electicityControl;

	private RoomData		roomData;
	private RoomBehaviour	roomBehaviour;

	private GameObject		doorGroup;
	private Dictionary<RoomData, Action>	onSelectActions;
	private List<RoomCell>	cells;
	/// <summary>
	/// Non-null only while construction is in progress; IsBuilding reads it and OnRoomBuilt clears
	/// it.
	/// </summary>
	private CellProgressView	buildingProgressView;
	/// <summary>
	/// Set when an employee leaves a cell and cleared by Update once the configured delay has
	/// passed; while set, HasNotPreassignedSpace reports no space.
	/// </summary>
	private bool			isAutomaticPreAssignmentDelayActive;
	private float			automaticPreAssignmentDelayProgress;

	void OnDrawGizmos()
	{
		if (selection.activeInHierarchy)
			Gizmos.DrawIcon(transform.position, "selected.png", false);
		else
			Gizmos.DrawIcon(transform.position, "selectable.png", false);
	}

	/// <summary>
	/// One ActionSetup created in Start and reused by every action button this room offers;
	/// OnSelect overwrites its action and description each time.
	/// </summary>
	ActionSetup action;
	/// <summary>
	/// The "FuncRoomUpgrade" lock must report true, and then the answer comes from RoomBehaviour.
	/// The component is fetched lazily because this can be called before Start has cached it.
	/// </summary>
	public ActionAvailability IsUpgradeAvailable()
	{
		if (!LockManager.Instance.GetLockState("FuncRoomUpgrade"))
			return ActionAvailability.UNAVAILABLE;
		
		if (roomBehaviour == null)
			roomBehaviour = GetComponent<RoomBehaviour>();
		if (roomBehaviour != null)
			return roomBehaviour.IsUpgradeAvailable();
		return ActionAvailability.UNAVAILABLE;
	}

	public ActionAvailability IsDeleteAvailable()
	{
		// Non-removable room data blocks deletion before RoomBehaviour is asked.
		if (!LockManager.Instance.GetLockState("FuncRoomDelete") || !roomData.removable)
			return ActionAvailability.UNAVAILABLE;
		
		if (roomBehaviour == null)
			roomBehaviour = GetComponent<RoomBehaviour>();
		if (roomBehaviour != null)
			return roomBehaviour.IsDeleteAvailable();
		return ActionAvailability.UNAVAILABLE;
	}

	public Type GetAssociatedType()
	{
		return roomData.GetType();
	}

	/// <summary>
	/// Returns the slot index, or -1 when the employee holds no assigned slot.
	/// </summary>
	public int GetAssignmentId(Employee employee)
	{
		return assignedEmployees.IndexOf (employee);
	}

	/// <summary>
	/// Swaps only the data; slot lists, cells, collider and views keep the sizes set up from the
	/// earlier data.
	/// </summary>
	public void ResetRoomData(RoomData Data)
	{
		roomData = Data;
	}

	public bool HasAssignedEmployee(int i)
	{
		return assignedEmployees [i] != null;
	}

	public bool HasPreAssignedEmployee(int i)
	{
		return preAssignedEmployees[i] != null;
	}

	public bool HasEmployeePresent(int i)
	{
		return presentEmployees [i] != null;
	}

	public void Update()
	{
		if (isAutomaticPreAssignmentDelayActive) {
			// For example, with automaticPreAssignmentDelay at 1.5 and a deltaTime of 0.5, the
			// flag clears on the third frame after the leave.
			automaticPreAssignmentDelayProgress += TimeManager.deltaTime;
			if (automaticPreAssignmentDelayProgress >= StreamingAssetManager.Instance.GetSettings<GlobalSettings>().automaticPreAssignmentDelay)
				isAutomaticPreAssignmentDelayActive = false;
		}
	}

	public void ToggleElectricityView(bool state)
	{
		// Left unchanged while a character is selected, so the move highlight is not covered.
		if (CharacterSelection.Instance.IsCharacterSelected())
			return;
		
		// Electricity rooms show their slots as a positive amount, and other rooms show their
		// consumption negated, so a consumption of 3 shows -3. Rooms consuming nothing are not
		// toggled at all.
		if (roomData is ElectricityRoomData)
		{
			electicityControl.SetConsumption((roomData as ElectricityRoomData).electricitySlots);
			electicityControl.Toggle(state);
		}
		else if (roomData.electricityConsumption > 0)
		{
			electicityControl.SetConsumption(-roomData.electricityConsumption);
			electicityControl.Toggle(state);
		}
	}

	public void SetEmployeeAssignment(Employee employee)
	{
		// Takes the first free slot, and only in assignable rooms; when every slot is taken
		// nothing happens and no event is raised.
		if (roomData.isAssignable) {
			for (int i = 0; i < roomData.size; i++) {
				if (assignedEmployees [i] == null) {
					AudioController.Play("Working", this.transform.position);					
					assignedEmployees [i] = employee;


					if (onEmployeeAssignesToRoomCell != null) 
					{
						onEmployeeAssignesToRoomCell (i);
					}

					StatisticsTracker.TrackEvent ("assign_to_room_" + roomData.key, 1);

					return;
				}
			}
		}
	}

	/// <summary>
	/// Unlike assignment, this ignores isAssignable; a full room silently drops the request.
	/// </summary>
	public void PreAssignEmployee(Employee employee)
	{
		for (int i = 0; i < roomData.size; i++) {
			if (preAssignedEmployees [i] == null) {
				preAssignedEmployees [i] = employee;
				return;
			}
		}
	}

	public void SetEmployeePresence(Employee employee)
	{
		// The presence slot is chosen on its own and need not match the employee's assigned slot.
		for (int i = 0; i < roomData.size; i++) {
			if (presentEmployees[i] == null) {
				presentEmployees[i] = employee;
				// Places the employee at the slot's offset from the room, so a room at (1, 2, 0)
				// with point (0.4, 0.1) puts them at (1.4, 2.1, 0).
				employee.transform.position = this.transform.position + new Vector3 (roomData.assignmentPointX [i], roomData.assignmentPointY [i], 0);
				
				if (onEmployeeReachedRoomCell != null) 
				{
					onEmployeeReachedRoomCell (i);
				} 

				return;
			}
		}
	}

	public void CleanupRoomCharacterConnections()
	{
		ClearAssignments ();
		ClearPreAssignments ();
		ClearPresence ();
	}

	/// <summary>
	/// Unlike ClearAssignments, this does not call the employee's OnAssignmentCleared; an employee
	/// with no slot only produces a warning.
	/// </summary>
	public void ClearEmployeeAssignment(Employee employee)
	{
		if (assignedEmployees == null)
		{
			Debug.LogWarning("ERROR: assignedEmployees in null");
			return;
		}

		int pos = assignedEmployees.IndexOf (employee);
		if (pos < 0 || assignedEmployees.Count <= 0) {
			Debug.LogWarning("ERROR: assignedEmployees.Count <= 0 or employee is not found in assignedEmployees.");
			return;
		}

		assignedEmployees[pos] = null;

		if (onEmployeeDisassignesFromRoomCell != null) {
			onEmployeeDisassignesFromRoomCell (pos);
		}
	}

	/// <summary>
	/// The employee is told before its slot is nulled, and the disassign event follows for that
	/// index.
	/// </summary>
	void ClearAssignments()
	{
		for (int i = 0; i < assignedEmployees.Count; i++)
		{
			if (assignedEmployees[i] != null)
			{
				assignedEmployees[i].OnAssignmentCleared();
				assignedEmployees[i] = null;

				if (onEmployeeDisassignesFromRoomCell != null) {
					onEmployeeDisassignesFromRoomCell (i);
				}
			}
		}
	}

	public void ClearEmployeePreAssignment(Employee employee)
	{
		int pos = preAssignedEmployees.IndexOf (employee);
		if (pos != -1)
			preAssignedEmployees[pos] = null;
	}

	void ClearPreAssignments()
	{
		for (int i = 0; i < preAssignedEmployees.Count; i++)
		{
			if (preAssignedEmployees[i] != null)
			{
				preAssignedEmployees[i].OnPreAssignmentCleared();
				preAssignedEmployees[i] = null;
			}
		}
	}
	
	/// <summary>
	/// Moves the employee onto the cell with the same index as their presence slot.
	/// </summary>
	public void ClearEmployeePresence(Employee employee)
	{
		if (presentEmployees.Contains(employee)) {
			int pos = presentEmployees.IndexOf (employee);

			presentEmployees [pos].transform.position = GetRoomCell (pos).CharacterPosition ();

			// The delay only starts when the leave event has subscribers. The slot is nulled after
			// the event, so handlers still see the employee present at pos.
			if (onEmployeeLeavesRoomCell != null) {
					onEmployeeLeavesRoomCell (pos);
					isAutomaticPreAssignmentDelayActive = true;
					automaticPreAssignmentDelayProgress = 0;
			}
				
			presentEmployees [pos] = null;
		}
	}

	/// <summary>
	/// ClearEmployeePresence nulls slot i itself, so this loop keeps walking by index.
	/// </summary>
	void ClearPresence()
	{
		for (int i = 0; i < presentEmployees.Count; i++)
		{
			if (presentEmployees[i] != null)
			{
				presentEmployees[i].OnPresenceCleared();
				ClearEmployeePresence(presentEmployees[i]);
			}
		}
	}

	/// <summary>
	/// Returns the live slot list, nulls included, not a copy.
	/// </summary>
	public List<Employee> GetPresentEmployees ()
	{
		return presentEmployees;
	}

	public List<Employee> GetAssignedEmployees ()
	{
		return assignedEmployees;
	} 

	public bool HasAssignedWorkers()
	{
		foreach (Employee employee in assignedEmployees)
		{
			if (employee != null)
				return true;
		}
		
		return false;
	}
	
	public bool HasWorkers()
	{
		foreach (Employee employee in presentEmployees)
		{
			if (employee != null)
				return true;
		}
		
		return false;
	}

	public bool IsBuilding()
	{
		return buildingProgressView != null;
	}

	public RoomData GetRoomData()
	{
		return roomData;
	}

	/// <summary>
	/// A room never answers another touchable.
	/// </summary>
	public bool TryRespond(ITouchable touchable)
	{
		return false;
	}
	
	/// <summary>
	/// Deselecting an electricity room hides the electricity view on every room in the layout.
	/// </summary>
	public void TriggerSelectionOff()
	{
		if (roomData is ElectricityRoomData)
		{
			foreach (Room room in building.layout.rooms)
			{
				room.ToggleElectricityView(false);
			}
		}

		if (selection != null && selection.gameObject != null){
			selection.gameObject.SetActive(false);
		}
		if (selectionForCharacter != null && selectionForCharacter.gameObject != null){
			selectionForCharacter.gameObject.SetActive(false);
		}
	}
	
	public void TriggerSelectionOn()
	{
		if (roomData is ElectricityRoomData)
		{
			foreach (Room room in building.layout.rooms)
			{
				room.ToggleElectricityView(true);
			}
		}

		// With a gamepad and a selected character of fraction 1, the character-target highlight
		// replaces the normal room highlight.
		if (CharacterSelection.Instance.IsCharacterSelected() && InputManager.IsGamepadPresent && CharacterSelection.Instance.selectedCharacter.GetData().fraction == 1 && selectionForCharacter != null){
			selectionForCharacter.gameObject.SetActive(true);
		}
		else if (selection != null){
			selection.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Subscription follows enable state, so a disabled room ignores SelectionManager
	/// registrations.
	/// </summary>
	void OnEnable()
	{
		SelectionManager.selectedEvent += SelectAfterRegistration;
	}

	void OnDisable()
	{
		SelectionManager.selectedEvent -= SelectAfterRegistration;
	}

	void SelectAfterRegistration(ISelectable ise)
	{
		// Mirrors a SelectionManager registration into the EventSystem. The alreadySelecting check
		// and the current-selection check in OnSelect(BaseEventData) stop the two paths from
		// calling each other again.
		if (ReferenceEquals(ise, this) && !EventSystem.current.alreadySelecting)
		{
			InputManager.Select(this.gameObject);
		}
	}

	public void OnSelect(BaseEventData eventData)
	{
		if (InputManager.IsGamepadPresent && !ReferenceEquals(SelectionManager.GetCurrentSelection(), this))
		{
			SelectionManager.RegisterSelection (this);
		}
	}

	public void OnSelect()
	{
		// Unity's overloaded equality makes a destroyed room compare equal to null, so late calls
		// after Destroy are ignored.
		if (this == null) return;

		TriggerSelectionOn();

		if (CharacterSelection.Instance.IsCharacterSelected() && InputManager.IsGamepadPresent)
		{
			Employee emp = CharacterSelection.Instance.selectedCharacter.GetComponent<Employee>();
			// Characters of another fraction leave early, which also skips showing the context
			// panel.
			if (emp.GetEmployeeData().fraction != 1) return;

			ActionSetup setup = CharacterSelection.Instance.GetMoveAction();

			// The move prompt's wording is chosen in order: heal rooms, rest rooms, assignable
			// rooms with space for this employee, then plain movement.
			if (GetRoomData() is HealRoomData){
				setup.description = "ui_go_heal".Localize();
			}
			else if (GetRoomData() is RestRoomData){
				setup.description = "ui_go_rest".Localize();
			}
			else if (GetRoomData().isAssignable && HasSpace(emp)){
				setup.description = "ui_go_assign".Localize();
			}
			else{
				setup.description = "ui_go_move".Localize();
			}

			GamepadControls.Instance.AddAction(setup);
		}
		else
		{
			// Room buttons appear only for a building of fraction 1 that is not fighting and a
			// room that is not under construction; room types not matched below get no button.
			if (building.fraction == 1 && !building.fightingManager.IsFighting())
			{
				if (!IsBuilding())
				{
						if ((roomData is EmployeeRoomData) && LockManager.Instance.GetLockState ("FuncHireEmployee")) {
							action.action = new Action (() => {
								SingletonMonoBehaviour<UIManager>.Instance.ToggleWindow<HireWindow> ().SetRoom (this);
								RoomActionButton.Instance.Close ();
							}
							);
							action.description = "ui_action_hire".Localize ();
							
							// The button sits 0.22 units above the room's origin, tinted with the
							// "roombutton_normal" colour.
							RoomActionButton.Instance.SetAction (
								action,
								transform.position + Vector3.up * 0.22f,
								Database<KeyColorPair>.GetInstance ().GetItem ("roombutton_normal").color);
						} else if (roomData is GarageRoomData) {
							action.action = new Action (() => {
								SingletonMonoBehaviour<UIManager>.Instance.ToggleWindow<TruckShopWindow> ().SetGarage (this);
								RoomActionButton.Instance.Close ();
							}
							);
							action.description = "ui_action_buy_transport".Localize ();
							
							RoomActionButton.Instance.SetAction (
								action,
								transform.position + Vector3.up * 0.22f,
								Database<KeyColorPair>.GetInstance ().GetItem ("roombutton_normal").color);
						} else if (roomData is ResearchRoomData) {
							action.action = new Action (() => {
								SingletonMonoBehaviour<UIManager>.Instance.ToggleWindow<ResearchWindow> ();
								RoomActionButton.Instance.Close ();
							}
							);
							action.description = "ui_action_research".Localize ();
							
							RoomActionButton.Instance.SetAction (
								action,
								transform.position + Vector3.up * 0.22f,
								Database<KeyColorPair>.GetInstance ().GetItem ("roombutton_normal").color);
						} else if (roomData is UnlockRoomData) {
							action.action = new Action (() => {
								SingletonMonoBehaviour<UIManager>.Instance.ToggleWindow<CharacterItemShopWindow> ().SetWithoutCharacter ();
								RoomActionButton.Instance.Close ();
							}
							);
							action.description = "ui_action_procure".Localize ();

							RoomActionButton.Instance.SetAction (
								action,
								transform.position + Vector3.up * 0.22f,
								Database<KeyColorPair>.GetInstance ().GetItem ("roombutton_normal").color);
						}
				}
			}
		}
		
		ContextPanelController.Instance.Show(this);
	}

	/// <summary>
	/// Undoes OnSelect: highlights off, move action removed, context panel hidden.
	/// </summary>
	public void OnDeselect()
	{
		TriggerSelectionOff();
		GamepadControls.Instance.RemoveAction(CharacterSelection.Instance.GetMoveAction());
		ContextPanelController.Instance.Hide(this);
	}

	public void ProcessTouch(Vector3 pos)
	{
		// When the SelectionManager check returns false, a touch toggles selection: it registers
		// this room, or clears the selection if the room is already selected.
		if (!SelectionManager.TryGetResponse(this))
		{
			if (!SelectionManager.IsCurrentlySelected(this))
			{
				SelectionManager.RegisterSelection (this);
			}
			else
			{
				SelectionManager.ResetCurrentSelection ();
			}
		}
	}

	/// <summary>
	/// Pre-assignments are ignored here: a cell counts as free when it has neither an assigned nor
	/// a present employee. An employee already assigned always fits.
	/// </summary>
	public bool HasSpace(Employee employee)
	{
		if (IsBuilding())
			return false;
		
		if (assignedEmployees.Contains(employee))
			return true;

		for (int i = 0; i < cells.Count; ++i)
		{
			if (!HasAssignedEmployee(i) && !HasEmployeePresent(i))
			{	
				return true;
			}
		}
		return false;
	}

	public RoomCell GetSpace(Employee employee)
	{
		if (IsBuilding())
			return null;
		
		if (assignedEmployees.Contains(employee))
			return cells [assignedEmployees.IndexOf(employee)];
		
		for (int i = 0; i < cells.Count; i++)
		{
			if (!HasAssignedEmployee(i) && !HasEmployeePresent(i))
				return cells[i];
		}

		// A full room still returns its first cell, so callers get a position even without space.
		return cells[0];
	}

	/// <summary>
	/// Needs an assignable room and a slot free in all three lists, and ignores the post-leave
	/// delay.
	/// </summary>
	public bool CanBaPreassignedWithoutDelay()
	{
		for (int i = 0; i < cells.Count; i++)
		{
			if (roomData.isAssignable && !HasAssignedEmployee(i) && !HasPreAssignedEmployee(i) && !HasEmployeePresent(i))
				return true;
		}
		
		return false;
	}
		
	/// <summary>
	/// Unlike CanBaPreassignedWithoutDelay, this ignores isAssignable but reports false while the
	/// post-leave delay runs.
	/// </summary>
	public bool HasNotPreassignedSpace()
	{
		for (int i = 0; i < cells.Count; i++)
		{
			if (!HasAssignedEmployee(i) && !HasPreAssignedEmployee(i) && !HasEmployeePresent(i) && !isAutomaticPreAssignmentDelayActive)
				return true;
		}

		return false;
	}

	public RoomCell GetRoomCell(int i)
	{
		return cells [i];
	}

	public Vector3 CharacterPositionXRandomized()
	{
		// The integer Random.Range excludes its upper bound, so any cell from 0 to cells.Count - 1
		// can be picked.
		return cells[UnityEngine.Random.Range(0, cells.Count)].CharacterPositionXRandomized();
	}

	public virtual void DeleteRoom(bool immediate = false)
	{
		AudioController.Play ("Room delete", this.transform);

		foreach (RoomCell cell in cells) {
			// Cells are moved out from under the room first, so they survive the Destroy below and
			// are replaced by empty cells.
			cell.transform.parent = transform.parent;

			SingletonMonoBehaviour<NavigationBar>.Instance.UpdateCell(cell);

			EmptyRoomCell newCell = CellFactory.UpgradeCell<EmptyRoomCell>(cell, Database<CellSettings>.GetInstance().GetItem("empty_cell"));
			newCell.building.layout.selectables.Add(newCell.GetComponent<UnityEngine.UI.Selectable>());

			if (InputManager.IsGamepadPresent)
				InputManager.Select (newCell.gameObject);
		}

		// Slots are cleared before onRoomRemove, so the lock cleanup in RoomBehaviour finds
		// nothing left to release.
		ClearAssignments ();
		ClearPreAssignments ();
		ClearPresence ();

		building.layout.rooms.Remove (this);
		building.OnAuthorityChanged -= OnAuthorityChanged;

		if (SelectionManager.IsCurrentlySelected(this))
		{
			SelectionManager.ResetCurrentSelection ();
		}
		
		if (onRoomRemove != null) 
		{
			onRoomRemove();
		}

		// The room's selling price goes to the wallet.
		Wallet.Instance.TryProcessTransaction(roomData.SellingPrice, false, true);

		// Destroy is deferred to the end of the frame, so the statistics below still read
		// roomData.
		Destroy(gameObject);

		StatisticsTracker.TrackEvent ("remove_" + roomData.key, 1);
		StatisticsTracker.TrackEvent ("remove_rooms", 1);
		StatisticsTracker.TrackEvent ("rooms_number_" + roomData.key, -1);
	} 

	/// <summary>
	/// Links the cells to this room and attaches the collider and views. It then either finishes
	/// the build now or starts a timed build that ends in OnRoomBuilt.
	/// </summary>
	public void Setup(RoomData data, Building d, List<RoomCell> roomCells, bool immediate)
	{	
		roomData = data;
		building = d;

		cells = roomCells;

		foreach (RoomCell cell in cells)
		{
			cell.SetRoom(this);
		}

		// The collider is 0.4 units per slot, so a three-slot room gets a 1.2 by 0.4 box.
		Vector3 colliderBounds = new Vector3 (this.roomData.size * 0.4f, 0.4f, 0);

		this.gameObject.AddComponent<BoxCollider> ().size = colliderBounds;

		// The tag is set to "Basement" only when IsInUpperFloor is true for the first cell's id.
		if (d.layout.IsInUpperFloor(roomCells[0].id))
		{
			tag = "Basement";
		}

		selection = GameobjectHelpers.AttachGameObject(this.gameObject, "roomSelection");
		selection.transform.localScale *= 0.01f;
		// Width is 40 per cell at 0.01 scale, so three cells give 120 units, which is 1.2 world
		// units, matching the collider.
		selection.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, cells.Count*40);

		selectionForCharacter = GameobjectHelpers.AttachGameObject(this.gameObject, "roomSelectionForCharacter");

		electicityControl = GameobjectHelpers.AttachGameObject(this.gameObject, "roomElectricityConsumptionView").GetComponent<RoomElectricityConsumptionView>();
		electicityControl.ScaleBackground(cells.Count);

		GameObject roomView = GameobjectHelpers.AttachGameObject(this.gameObject, "roomView");
		RoomViewController controller = roomView.GetComponent<RoomViewController>();		
		controller.Setup(this);

		// Cells are renamed and reparented for roomData.size entries, so roomCells needs at least
		// that many.
		for (int i = 0; i < roomData.size; i++) {
			cells[i].name = "roomCell" + i;
			cells[i].transform.parent = this.transform;
		}

		// An immediate build skips the progress view, so IsBuilding is false as soon as Setup
		// returns.
		if (immediate)
		{
			OnRoomBuilt();
		}
		else
		{
			AudioController.Play ("Start", transform);

			buildingProgressView = GameobjectHelpers.AttachGameObject(this.gameObject, "buildingProgress").GetComponent<CellProgressView>();
			buildingProgressView.Setup(roomData.roomBuildTime, OnRoomBuilt, roomData.size);
		}
		
		GameobjectHelpers.AttachFx (gameObject, "Fx_buildDust", 1f);
	}

	/// <summary>
	/// Start runs after Setup when the room is built the same frame, hence the lazy lookups
	/// elsewhere.
	/// </summary>
	void Start()
	{
		roomBehaviour = GetComponent<RoomBehaviour>();

		action = new ActionSetup();
		action.name = RewiredConsts.Action.Submit;
		action.availability = ActionAvailability.AVAILABLE;
	}

	void OnRoomBuilt()
	{
		StatisticsTracker.TrackEvent ("build_" + roomData.key, 1);
		StatisticsTracker.TrackEvent ("rooms_number_" + roomData.key, 1);

		AudioController.Play ("Done", this.transform.position);

		buildingProgressView = null;

		// Fresh lists replace any earlier ones, so every slot begins free, one per cell.
		assignedEmployees = new List<Employee>();
		preAssignedEmployees = new List<Employee>();
		presentEmployees = new List<Employee>();

		// initialize assignment positions for employees
		for (int i = 0; i < roomData.size; i++)
		{
			assignedEmployees.Add(null);
			preAssignedEmployees.Add(null);
			presentEmployees.Add(null);
		}

		name=roomData.key;

		building.OnAuthorityChanged += OnAuthorityChanged;
		
		if (onRoomBuild != null) 
		{
			onRoomBuild();
		}
		
		// Unlock fires only for fraction 1, which is what adds the room to the layout in
		// RoomBehaviour.
		if (building.fraction == 1 && onRoomUnlock != null)
		{
			onRoomUnlock();
		}

		// A room selected while still under construction is registered again now that it is
		// finished.
		if (EventSystem.current.currentSelectedGameObject == this.gameObject){
			SelectionManager.RegisterSelection(this);
		}
	}

	void OnAuthorityChanged()
	{
		if (building.fraction == 1)
		{
			if(onRoomUnlock != null)
				onRoomUnlock();
		}
		else
		{
			if(onRoomLock != null)
				onRoomLock();
		}
	}
}
