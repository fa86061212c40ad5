/*
 * Drives one employee character: player commands move it to cells or rooms or set a fight
 * opponent, and automatic moves send it to rest, heal, work and storage rooms. It keeps three room
 * links. Pre-assignment is a reservation made for automated moves, assignment is the work room it
 * returns to, and presence is the room it currently occupies. RoomMove and PosMove start a walk
 * and record the target. OnTargetReached then settles the links on arrival, swapping out an
 * occupant if the room is full. Stamina drains per state each frame, and idle employees check
 * whether they need rest or healing.
 */
using DG.Tweening;
using Torretix.Input;
using UnityEngine;

[RequireComponent(typeof(Character))]
public class Employee : MonoBehaviour, ISelectable, ITouchable, IContextual
{
    [HideInInspector]
    public Fighter fighter;
    [HideInInspector]
    public Character2dAnimator animator;
    Character character;
    CharacterStateMachine stateMachine;
    /// <summary>
    /// True for code-started moves (MoveAuto, GoToLastAssignment). On arrival it decides whether
    /// the room only consumes the reservation or becomes the new assignment.
    /// </summary>
    private bool isAutomated;
    StorageModel storage;
    StorageView storageView;

    private bool isLeavingBuilding;

    /// <summary>
    /// Set true when heading to a drop room and false when heading to a pick-up room. The delayed
    /// storage check uses it to choose which to retry.
    /// </summary>
    private bool isClearingStorage;
    private bool checkLocalStorageDelayed;
    /// <summary>
    /// Level time (Time.timeSinceLevelLoad) after which the delayed storage retry runs again. It is
    /// pushed 2 seconds ahead on each failure.
    /// </summary>
    private float nextTimeToCheck;

    /// <summary>
    /// Reset by every successful player command. Automatic rest and heal trips wait until it
    /// reaches storedActionTime, so a fresh command is not overridden at once.
    /// </summary>
    private float timePassedSinceLastAction;

    /// <summary>
    /// Room being walked to, or null for a plain position move. OnTargetReached branches on it.
    /// </summary>
    private Room targetRoom;
    /// <summary>
    /// Fallback spot used when the reached room is the building or is not assignable.
    /// </summary>
    private Vector3 unsuccessfulRoomReachPoint;

    private Room swapPrevAssignmentRoom;
    /// <summary>
    /// Previous assignment and position saved before a manual reassignment. An employee displaced
    /// from a full room is sent there.
    /// </summary>
    private Vector3 swapPrevPosition;

    private Room currentAssignmentRoom;
    private Room currentPresenceRoom;
    private Room currentPreAssignmentRoom;
    /// <summary>
    /// Spot returned to by GoToLastAssignment when there is no assignment room.
    /// </summary>
    private Vector3 currentAssignedPosition;
    private GlobalSettings settings;

    private Employee swapEmployee;

    private bool gotAssignmentFlag;

    /// <summary>
    /// Sell requirements used to find a pick-up room and returned by the sell getters. Those
    /// getters need SetRoomReq to have been called first.
    /// </summary>
    private SellRoomData savedRoomReq;

    void Awake()
    {
        character = GetComponent<Character>();

        // Setup runs only once the character has its building and data.
        character.OnCharacterSetupDone += Setup;

        fighter = GetComponent<Fighter>();
        animator = GetComponent<Character2dAnimator>();
        stateMachine = GetComponent<CharacterStateMachine>();
        // Starts as the spawn spot, so GoToLastAssignment has a target before any assignment
        // exists.
        currentAssignedPosition = transform.position;

        settings = StreamingAssetManager.Instance.GetSettings<GlobalSettings>();
    }

    void Setup(Building building, CharacterData data)
    {
        // Unsubscribing makes Setup run at most once.
        character.OnCharacterSetupDone -= Setup;

        // A running fight takes priority. A newcomer of a different fraction from the building
        // starts a fight. Otherwise the employee auto-assigns or stays fixed in place.
        if (building.fightingManager.IsFighting())
        {
            building.fightingManager.AddFighter(GetComponent<Fighter>());
        }
        else if (building.fraction != data.fraction)
        {
            building.fightingManager.StartFight();
            building.fightingManager.AddFighter(GetComponent<Fighter>());
        }
        else if (GetEmployeeData().autoAssignOnStart)
        {
            AutoAssignAnywhere();
        }
        else
        {
            character.isFixedToPoint = true;
        }
    }

    void OnEnable()
    {
        character.TargetReachedEvent += OnTargetReached;
        stateMachine.OnEnterState += OnEnterState;
        stateMachine.OnExitState += OnExitState;
    }

    void OnDisable()
    {
        character.TargetReachedEvent -= OnTargetReached;
        stateMachine.OnEnterState -= OnEnterState;
        stateMachine.OnExitState -= OnExitState;

        // A disabled employee must not stay the current selection.
        if (SelectionManager.IsCurrentlySelected(this))
        {
            SelectionManager.ResetCurrentSelection();
        }
    }

    void OnDestroy()
    {
        // Room links are released only for an enabled employee and not during application quit.
        if (enabled && !GameUtilities.applicationQuit)
        {
            ResetPreAssignment();
            ResetAssignment();
            ResetPresence();
        }
    }

    // ==================== Events

    void Update()
    {
        // While time is frozen, stamina drain, stat checks and storage retries all pause.
        if (!TimeManager.IsTimeFrozen())
        {
            timePassedSinceLastAction += TimeManager.deltaTime;

            UpdateState(stateMachine.GetCurrentState());

            if (checkLocalStorageDelayed)
            {
                CheckLocalStorageDelayedUpdate();
            }

            animator.isCarrying = GetStorage().GetTotalCount() > 0;
        }
    }

    void OnTargetReached()
    {
        if (targetRoom != null)
        {
            // targetRoom is cleared before any call below, so a move started here (such as
            // GoToLastAssignment) can set a new target without it being wiped.
            Room roomCopy = targetRoom;
            targetRoom = null;

            swapEmployee = null;

            // A room for which IsBuilding is true is not a real destination and falls to the else
            // branch.
            if (!roomCopy.IsBuilding())
            {
                // A full room displaces someone. Heal and rest rooms take their first present
                // employee, and other rooms take their first assigned one, so those lists are
                // expected to be non-empty when there is no space.
                if (!roomCopy.HasSpace(this))
                {
                    if (roomCopy.GetRoomData() is HealRoomData || roomCopy.GetRoomData() is RestRoomData)
                    {
                        swapEmployee = roomCopy.GetPresentEmployees()[0];
                    }
                    else
                    {
                        swapEmployee = roomCopy.GetAssignedEmployees()[0];
                    }

                    // A displaced employee from a heal or rest room that still has a normal
                    // assignment simply goes back there. Otherwise it loses every link and becomes
                    // manual. If A leaves workshop X for full workshop Y held by B, then B is sent
                    // to X.
                    if ((roomCopy.GetRoomData() is HealRoomData || roomCopy.GetRoomData() is RestRoomData) &&
                        swapEmployee.currentAssignmentRoom && !(swapEmployee.currentAssignmentRoom.GetRoomData() is HealRoomData
                        || swapEmployee.currentAssignmentRoom.GetRoomData() is RestRoomData))
                    {
                        swapEmployee.GoToLastAssignment();
                    }
                    else
                    {
                        swapEmployee.ResetPreAssignment();
                        swapEmployee.ResetAssignment();
                        swapEmployee.ResetPresence();

                        swapEmployee.isAutomated = false;

                        if (swapPrevAssignmentRoom != null && swapPrevAssignmentRoom.GetRoomData().isAssignable)
                        {
                            // If B cannot be assigned on reaching X, it falls back to this space
                            // position.
                            swapEmployee.unsuccessfulRoomReachPoint = swapPrevAssignmentRoom.GetSpace(swapEmployee).CharacterPosition();
                            swapEmployee.RoomMove(swapPrevAssignmentRoom);
                        }
                        else
                        {
                            swapEmployee.PosMove(swapPrevPosition);
                        }
                    }
                }

                // Automated arrival only consumes the reservation and keeps the assignment. Manual
                // arrival makes this room the assignment.
                if (isAutomated)
                {
                    ResetPreAssignment();
                }
                else
                {
                    SetAssignment(roomCopy);
                }

                SetPresence(roomCopy);
            }
            else
            {
                if (isAutomated)
                {
                    GoToLastAssignment();
                }
                else
                {
                    PosMove(unsuccessfulRoomReachPoint);
                }
            }
        }
        else
        {
            // After a position-only move, the stopping point becomes the spot to return to.
            currentAssignedPosition = transform.position;
            targetRoom = null;
        }
    }

    void OnEnterState(CharacterState state)
    {
        // Switches on the state machine's current state rather than the parameter.
        switch (stateMachine.GetCurrentState())
        {
            case CharacterState.Dead:
                ResetAssignment();
                // Only employees of fraction 1 are removed from the EmployeeManager on death.
                if (GetEmployeeData().fraction == 1)
                    EmployeeManager.Instance.RemoveEmployee(GetEmployeeData());
                break;
            case CharacterState.Idle:
                break;

            case CharacterState.Assigned:
                animator.SetFlipX(true);
                animator.SetBackSorting(true);

                // Storage is cleaned whenever work in a room begins.
                GetStorage().Clean();

                StorageCell cell = GetStorage().GetUnemptyCell();

                if (cell != null)
                {
                    StoragableType itemType = cell.itemType;
                    int itemCount = GetStorage().GetCount(itemType);
                }

                break;
        }
    }

    void UpdateState(CharacterState state)
    {
        switch (state)
        {
            case CharacterState.Idle:
                character.isFixedToPoint = true;
                // Idle and walking drain initialStaminaConsumption per second of game time. With
                // 0.5 and deltaTime 0.02, that is 0.01 per frame.
                GetEmployeeData().ConsumeStamina(TimeManager.deltaTime * GetEmployeeData().initialStaminaConsumption);

                if (!isLeavingBuilding)
                {
                    // Leaving employees skip the rest and heal checks so they are not redirected.
                    CheckStats(out gotAssignmentFlag);
                }
                break;

            case CharacterState.Walking:
                GetEmployeeData().ConsumeStamina(TimeManager.deltaTime * GetEmployeeData().initialStaminaConsumption);
                break;

            case CharacterState.Assigned:
                // Drain at the room's own rate applies only while the room reports an employee
                // present at index 0.
                if (currentAssignmentRoom != null && currentAssignmentRoom.HasEmployeePresent(0))
                {
                    GetEmployeeData().ConsumeStamina(TimeManager.deltaTime * (currentAssignmentRoom != null ?
                        currentAssignmentRoom.GetRoomData().staminaConsumption : GetEmployeeData().initialStaminaConsumption));
                }
                break;
        }
    }

    void OnExitState(CharacterState state)
    {
        switch (state)
        {
            case CharacterState.Assigned:
                animator.SetBackSorting(false);
                break;
        }
    }

    void CheckLocalStorageDelayedUpdate()
    {
        // Retries every 2 seconds of level time while the flag is set. A failure at t = 10 tries
        // again after t = 12. Success ends the retries.
        if (Time.timeSinceLevelLoad > nextTimeToCheck)
        {
            // Carrying anything, or being mid-clear, means drop off first; filling is only tried
            // with empty storage.
            if (isClearingStorage || GetStorage().GetTotalCount() > 0)
            {
                if (TryClearStorage())
                {
                    checkLocalStorageDelayed = false;
                }
                else
                {
                    nextTimeToCheck = Time.timeSinceLevelLoad + 2;
                }
            }
            else
            {
                if (TryFullfillStorage())
                {
                    checkLocalStorageDelayed = false;
                }
                else
                {
                    nextTimeToCheck = Time.timeSinceLevelLoad + 2;
                }
            }
        }
    }

    // ============================= INTERFACE

    public ActionAvailability CanBeFired()
    {
        // A locked feature makes the action unavailable regardless of fraction.
        if (!LockManager.Instance.GetLockState("FuncFireEmployee"))
            return ActionAvailability.UNAVAILABLE;

        if (character.GetData().fraction == 1)
            return ActionAvailability.AVAILABLE;
        else
            return ActionAvailability.UNAVAILABLE;
    }

    public ActionAvailability CanBeEquiped()
    {
        if(!LockManager.Instance.GetLockState("FuncEquipment"))
            return ActionAvailability.UNAVAILABLE;

        // Equipping also requires that no fight is running in the building.
        if (character.GetData().fraction == 1 && !character.GetData().building.fightingManager.IsFighting())
            return ActionAvailability.AVAILABLE;
        else
            return ActionAvailability.UNAVAILABLE;
    }

    // ============================= FUNC

    public void CheckLocalStorageDelayed()
    {
        // Only clearing is retried here. The delayed update may try filling if isClearingStorage
        // is already false and storage is empty.
        checkLocalStorageDelayed = !TryClearStorage();
    }

    public StorageView GetStorageView()
    {
        return storageView;
    }

    public bool IsClearingStorage()
    {
        return isClearingStorage;
    }

    public int[] GetReqSellOrder()
    {
        return savedRoomReq.sellOrder;
    }

    public bool[] GetReqSellSetup()
    {
        return savedRoomReq.sellSetup;
    }

    public bool IsLeavingBuilding()
    {
        return isLeavingBuilding;
    }

    public bool IsBusy()
    {
        // An employee counts as busy while it has an assignment or target and is not idle, or at
        // any time while leaving.
        return ((HasAssignment() || targetRoom != null) && stateMachine.GetCurrentState() != CharacterState.Idle) || isLeavingBuilding;
    }

    public void GainExperience(string expType)
    {
        GetEmployeeData().GainExp(expType, transform.position);
    }

    public bool CanGainExperience(string expType)
    {
        return GetEmployeeData().CanGainExp(expType);
    }

    /// <summary>
    /// Places the employee directly without walking, and without the assignable check that
    /// SetPresence skips.
    /// </summary>
    public void InitializeToRoom(Room room)
    {
        SetAssignment(room);
        SetPresence(room);
    }

    public void InitializeToCell(Cell cell)
    {
        transform.position = cell.CharacterPositionXRandomized();
        currentAssignedPosition = transform.position;
    }

    public bool TryClearStorage()
    {
        // Scans storable type values 1 through 4 and stops at the first one held. With counts 0
        // and 3 for types 1 and 2, it looks for a drop room for 3 of type 2. If none is held, type
        // ends as value 4.
        if (GetStorage().GetTotalCount() > 0)
        {
            StoragableType type = StoragableType.Empty;

            for (int i = 0; i < 4; i++)
            {
                type = (StoragableType)i + 1;

                if (GetStorage().GetCount(type) > 0)
                    break;
            }

            Room room = character.GetCurrentBuilding().layout.FindNearestDropStorageRoom(this, type, GetStorage().GetCount(type));
            if (room)
            {
                // Flagged as clearing before the move so the delayed check keeps choosing
                // drop-off.
                isClearingStorage = true;
                MoveAuto(room);
                return true;
            }
        }

        return false;
    }

    public void SetRoomReq(SellRoomData roomReq)
    {
        savedRoomReq = roomReq;
    }

    public bool TryFullfillStorage()
    {
        // Only an empty employee with saved sell requirements looks for a pick-up room.
        if (GetStorage().GetTotalCount() == 0 && savedRoomReq != null)
        {
            Room room = character.GetCurrentBuilding().layout.FindNearestPickUpStorageRoom(this, savedRoomReq);
            if (room)
            {
                isClearingStorage = false;
                character.isFixedToPoint = true;
                MoveAuto(room);
                return true;
            }
        }

        return false;
    }

    public StorageModel GetStorage()
    {
        // Storage is created lazily, on first use, from the employee's storage config.
        if (storage == null)
            SetupStorage();

        return storage;
    }

    public bool GoToNearestRoom<T>() where T : Component
    {
        // With no room of type T found, the employee heads back to its last assignment and false
        // is returned.
        var room = character.GetCurrentBuilding().layout.GetClosestRoomOfType<T>(character.GetCurrentCell(), this);

        if (room != null)
        {
            MoveAuto(room);
            return true;
        }
        else
        {
            GoToLastAssignment();
            return false;
        }
    }

    public bool AssignToNearestRoom<T>() where T : Component
    {
        var room = character.GetCurrentBuilding().layout.GetClosestRoomOfType<T>(character.GetCurrentCell(), this);

        if (room != null)
        {
            // The room becomes the assignment first, so GoToLastAssignment walks to it as an
            // automated move.
            SetAssignment(room);
            GoToLastAssignment();
            return true;
        }
        else
            return false;
    }

    // ============================= TOUCH

    public void ProcessTouch(Vector3 pos)
    {
        // Selects this employee only if the current selection did not already take the touch as a
        // command and it is not yet selected. Leaving employees cannot be selected.
        if (!SelectionManager.TryGetResponse(this) && !SelectionManager.IsCurrentlySelected(this))
        {
            if (!isLeavingBuilding)
            {
                SelectionManager.ResetCurrentSelection();
                SelectionManager.RegisterSelection(this);

                // CharacterSelection registration happens only with mouse or touch input.
                if(!InputManager.IsGamepadPresent)
                    CharacterSelection.Instance.RegisterCharacter(GetComponent<Character>());
            }

        }
    }

    public bool IsDead()
    {
        // Dead by data or by state counts as dead.
        return !GetEmployeeData().IsAlive() || stateMachine.GetCurrentState() == CharacterState.Dead;
    }

    // ============================= RESPONSE 

    public bool TryRespond(ITouchable touchable)
    {
        // The target point comes from the touched cell or room with a gamepad, or from the mouse
        // in world space otherwise.
        bool result = false;

        Vector3 movePos = Vector3.zero;

        if (InputManager.IsGamepadPresent)
        {
            if (touchable is VisibleCell)
                movePos = (touchable as VisibleCell).CharacterPositionXRandomized();
            else if (touchable is Room)
            {
                movePos = (touchable as Room).CharacterPositionXRandomized();
            }
        }
        else
        {
            movePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }

        if (stateMachine.GetCurrentState() == CharacterState.Dead)
            return result;

        // Only fraction 1 employees accept commands. Each matching touchable kind below can set
        // the result.
        if (GetEmployeeData().fraction == 1)
        {
            if (touchable is Employee)
            {
                Employee employee = touchable as Employee;

                // Attacks only a living, non-leaving employee of another fraction in the same
                // building.
                if (employee != null && !employee.isLeavingBuilding && employee.character.GetData().IsAlive() && employee.character.GetData().fraction != character.GetData().fraction &&
                    employee.character.GetData().building == character.GetData().building)
                {
                    fighter.SetOpponent(employee.fighter);
                    result = true;
                }
            }

            if (touchable is Cell)
            {
                Cell cell = touchable as Cell;

                // Ground cells and cells of other buildings are ignored. A valid cell drops the
                // assignment and starts a manual walk.
                if (cell != null && !(cell is GroundCell) && cell.building == GetEmployeeData().building)
                {
                    ResetAssignment();
                    isAutomated = false;
                    
					CursorManager.Instance.MoveToEffect(new Vector3(movePos.x, cell.transform.position.y - 0.13f, 0));
					// ClearArrow runs when the target is reached, removing the cursor arrow.
					character.TargetReachedEvent += CursorManager.Instance.ClearArrow;

                    PosMove(movePos);

                    result = true;
                }
            }

            if (touchable is Room)
            {
                Room room = touchable as Room;

                if (room != null && room.building == GetEmployeeData().building && !room.IsBuilding())
                {
                    // Tapping a heal or rest room while holding a normal assignable assignment
                    // starts an automated visit, so the assignment is kept.
                    if ((room.GetRoomData() is HealRoomData || room.GetRoomData() is RestRoomData) && HasAssignment() && currentAssignmentRoom.GetRoomData().isAssignable &&
                        !(currentAssignmentRoom.GetRoomData() is HealRoomData || currentAssignmentRoom.GetRoomData() is RestRoomData))
                    {
                        MoveAuto(room);
                    }
                    else
                    {
                        // Saved before dropping the assignment so a displaced occupant can take
                        // this employee's old place.
                        swapPrevPosition = currentAssignedPosition;
                        swapPrevAssignmentRoom = currentAssignmentRoom;

                        ResetAssignment();

                        isAutomated = false;

                        if (room.GetRoomData().isAssignable)
                        {
                            // If the room cannot take the employee, it ends up at the tapped
                            // point.
                            unsuccessfulRoomReachPoint = movePos;

                            RoomMove(room);
                        }
                        else
                        {
							CursorManager.Instance.MoveToEffect(new Vector3(movePos.x, room.transform.position.y - 0.13f, 0));
							character.TargetReachedEvent += CursorManager.Instance.ClearArrow;

                            PosMove(movePos);
                        }
                    }

                    result = true;
                }
            }
        }

        // A successful command clears selection, restarts the delay before automatic rest or heal
        // trips, and plays the confirmation sound.
        if (result)
        {
            CharacterSelection.Instance.DeselectCurrentCharacter();

            if (SelectionManager.IsCurrentlySelected(this))
            {
                SelectionManager.ResetCurrentSelection();
            }

            timePassedSinceLastAction = 0;

            AudioController.Play("Confirmation");
        }

        return result;
    }

    public void OnDeselect()
    {
        // Unity's overloaded equality makes this true for a destroyed object, so late calls return
        // early.
        if (this == null)
            return;

        if (ContextPanelController.DoesInstanceExist())
        {
            ContextPanelController.Instance.Hide(this);
        }

        GetComponent<CharacterHUD>().OnDeselect();
    }

    public void OnSelect()
    {
        if (this == null || stateMachine.GetCurrentState() == CharacterState.Dead)
            return;

        GetComponent<CharacterHUD>().OnSelect();

        // Flashes the assigned room so the player sees where the employee works.
        if (HasAssignment())
        {
            SpriteHelpers.HighlightToZero(
                GameobjectHelpers.AttachFx(GetCurrentAssignment().gameObject, "Fx_room_assign").GetComponent<SpriteRenderer>()
            );
        }

        ContextPanelController.Instance.Show(this);
    }

    // ============================= FUNC

    public void SetEmployeeState(CharacterState state)
    {
        stateMachine.SetState(state);
    }

    public EmployeeData GetEmployeeData()
    {
        return character.GetData() as EmployeeData;
    }

    public bool HasFullStamina()
    {
        return GetEmployeeData().currentStamina >= GetEmployeeData().stamina.currentValue;
    }

    public bool IsLowStamina()
    {
        // The Tireless effect disables both low and mid stamina. Mid means below midStaminaLevel
        // but not already low.
        return !GetEmployeeData().currentEffects.ContainsKey("Tireless") && GetEmployeeData().currentStamina < settings.lowStaminaLevel;
    }

    public bool IsMidStamina()
    {
        return !GetEmployeeData().currentEffects.ContainsKey("Tireless") && !IsLowStamina() && GetEmployeeData().currentStamina < settings.midStaminaLevel;
    }

    public bool IsLowHealth()
    {
        // Low health is relative to max. With max 200 and minHealthLevelToHeal 0.3, it means below
        // 60.
        return GetEmployeeData().currentHealth < GetEmployeeData().health.currentValue * StreamingAssetManager.Instance.GetSettings<GlobalSettings>().minHealthLevelToHeal;
    }

    public void Rest(float restProgress)
    {
        GetEmployeeData().RegenStamina(restProgress);
    }

    public void AutoAssignAnywhere()
    {
        // Tries production, then sell, then training, then research rooms, stopping at the first
        // that exists.
        if (!AssignToNearestRoom<ProductionRoom>())
        {
            if (!AssignToNearestRoom<SellRoom>())
            {
                if (!AssignToNearestRoom<TrainingRoom>())
                {
                    AssignToNearestRoom<ResearchRoom>();
                }
            }
        }
    }

    public bool CheckStats(out bool gotAssignment)
    {
        // Returns false when low stamina or low health triggered a trip and true otherwise.
        // Nothing is checked during a fight. When rest rooms exist, stamina is checked first and
        // health is checked only if stamina is fine.
        gotAssignment = false;

        if (!GetEmployeeData().building.fightingManager.IsFighting())
        {
            if (GetEmployeeData().building.layout.GetRoomsCount<RestRoom>() > 0)
            {
                if (CheckStaminaLevel(out gotAssignment))
                {
                    if (GetEmployeeData().building.layout.GetRoomsCount<HealRoom>() > 0)
                    {
                        return CheckHealthLevel(out gotAssignment);
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (GetEmployeeData().building.layout.GetRoomsCount<HealRoom>() > 0)
            {
                return CheckHealthLevel(out gotAssignment);
            }
        }

        return true;
    }

    private bool CheckStaminaLevel(out bool gotAssignment)
    {
        gotAssignment = false;

        // Low stamina alone is not enough; storedActionTime must have passed since the last player
        // command.
        if (IsLowStamina() && timePassedSinceLastAction >= StreamingAssetManager.Instance.GetSettings<GlobalSettings>().storedActionTime)
        {
            gotAssignment = GoToNearestRoom<RestRoom>();
            return false;
        }

        return true;
    }

    private bool CheckHealthLevel(out bool gotAssignment)
    {
        gotAssignment = false;

        if (IsLowHealth() && timePassedSinceLastAction >= StreamingAssetManager.Instance.GetSettings<GlobalSettings>().storedActionTime)
        {
            gotAssignment = GoToNearestRoom<HealRoom>();
            return false;
        }

        return true;
    }

    public void LeaveBuilding(System.Action<CharacterData> callback)
    {
        // Every room link is dropped before leaving so rooms do not keep references to this
        // employee.
        ResetPreAssignment();
        ResetAssignment();
        ResetPresence();

        // The leaving flag blocks selection and stat checks and keeps IsBusy true.
        isLeavingBuilding = true;

        // The invocation list is cleared before the entrance walk starts, and the callback is
        // passed on to GoToBuildingEntrance.
        character.ClearTargetReachedInvocationList();
        character.GoToBuildingEntrance(callback);

        StorageCell cell = GetStorage().GetUnemptyCell();

        if (cell != null)
        {
            StoragableType itemType = cell.itemType;
            if (itemType == StoragableType.Empty)
                return;
                
            int itemCount = GetStorage().GetCount(itemType);
        }
    }

    public void ResetState()
    {
        // Empties storage, drops the assignment and makes later moves manual.
        GetStorage().Clean();

        StorageCell cell = GetStorage().GetUnemptyCell();

        if (cell != null)
        {
            StoragableType itemType = cell.itemType;
            int itemCount = GetStorage().GetCount(itemType);
        }

        ResetAssignment();

        isAutomated = false;
    }

    public void OnAssignmentCleared()
    {
        // Needs a current assignment room. The return spot becomes a point 0.18 units below the
        // room's position.
        currentAssignedPosition = currentAssignmentRoom.transform.position - Vector3.up * 0.18f;
        currentAssignmentRoom = null;
    }

    public void OnPreAssignmentCleared()
    {
        // Losing the reservation sends the employee back to its last assignment.
        currentPreAssignmentRoom = null;
        GoToLastAssignment();
    }

    public void OnPresenceCleared()
    {
        currentPresenceRoom = null;
        // The state is reset before walking back.
        stateMachine.ResetCurrentState();
        GoToLastAssignment();
    }

    // ==================== STATE

    public bool HasAssignment()
    {
        return currentAssignmentRoom != null;
    }

    public Room GetCurrentAssignment()
    {
        return currentAssignmentRoom;
    }

    public void ResetAssignment()
    {
        // The room is told to release the employee before the local reference is cleared.
        if (currentAssignmentRoom != null)
        {
            currentAssignmentRoom.ClearEmployeeAssignment(this);
            currentAssignmentRoom = null;
        }
    }

    public void SetAssignment(Room room)
    {
        // A non-assignable room is never stored; its fallback point becomes the return spot
        // instead.
        if (room.GetRoomData().isAssignable)
        {
            currentAssignmentRoom = room;
            currentAssignmentRoom.SetEmployeeAssignment(this);
        }
        else
        {
            currentAssignedPosition = unsuccessfulRoomReachPoint;
        }
    }

    public void ResetPresence()
    {
        if (currentPresenceRoom != null)
        {
            currentPresenceRoom.ClearEmployeePresence(this);
            currentPresenceRoom = null;
            // Leaving a room also resets the state machine's current state.
            stateMachine.ResetCurrentState();
        }
    }

    private void SetPresence(Room room)
    {
        currentPresenceRoom = room;
        currentPresenceRoom.SetEmployeePresence(this);
    }

    public void ResetPreAssignment()
    {
        if (currentPreAssignmentRoom != null)
        {
            currentPreAssignmentRoom.ClearEmployeePreAssignment(this);
            currentPreAssignmentRoom = null;
        }
    }

    private void SetPreAssignment(Room room)
    {
        // Only one reservation is held at a time; the old one is released first.
        ResetPreAssignment();

        currentPreAssignmentRoom = room;
        currentPreAssignmentRoom.PreAssignEmployee(this);
    }

    public void MoveAuto(Room room)
    {
        // isAutomated is set before RoomMove so that RoomMove keeps the reservation just made.
        // Manual moves drop it.
        isAutomated = true;

        SetPreAssignment(room);
        RoomMove(room);
    }

    public void GoToLastAssignment()
    {
        if (currentAssignmentRoom != null)
        {
            MoveAuto(currentAssignmentRoom);
        }
        else
        {
            // With no assignment room, the automated walk goes to the saved return spot.
            isAutomated = true;

            PosMove(currentAssignedPosition);
        }
    }

    // ==================== INPUT

    private void RoomMove(Room room)
    {
        // Manual moves release any reservation and flash the target room. Every move leaves the
        // current presence first.
        if (character != null)
        {
            ResetPresence();

            if (!isAutomated)
            {
                ResetPreAssignment();

                SpriteHelpers.HighlightToZero(
                    GameobjectHelpers.AttachFx(room.gameObject, "Fx_room_assign").GetComponent<SpriteRenderer>()
                );
            }

            targetRoom = room;
            // Walks to the space the room picks for this employee.
            character.TryMoveTo(room.GetSpace(this).transform.position);
        }
    }

    private void PosMove(Vector3 pos)
    {
        if (character != null)
        {
            ResetPresence();
            ResetPreAssignment();

            // A null target sends OnTargetReached into the position-only branch.
            targetRoom = null;
            character.TryMoveTo(pos);
        }
    }

    private void SetupStorage()
    {
        storage = new StorageModel(GetEmployeeData().storageViewConfig.storageModelSettings);
        // The view is attached to the animator's view object, so the animator must exist before
        // storage is first used.
        storageView = new StorageView(GetEmployeeData().storageViewConfig, storage, animator.GetView().gameObject);
    }

    public System.Type GetAssociatedType()
    {
        return typeof(Employee);
    }
}
