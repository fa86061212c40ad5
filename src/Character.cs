/*
 * Moves a character sprite around its building, wandering while idle and walking waypoint paths
 * otherwise. Setup binds the character to a building and to its CharacterData, which supplies
 * speed, cell layout and equipped items. TryMoveTo turns a target position into a path, SetPath
 * switches the state machine to Walking, and Update then drives MoveUpdate each frame until
 * passing the last waypoint fires TargetReachedEvent. Horizontal travel is stepped smoothly, but a
 * change in height is done by the LadderMove coroutine, which fades out, teleports and fades back
 * in. The IsOutdoor flag chooses between a straight outdoor path and indoor cell pathfinding.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using Newtonsoft.Json;
using Rewired;

public class Character : MonoBehaviour {
    /// <summary>
    /// Set by GoToBuildingEntrance, then called once and cleared when the entrance is reached.
    /// </summary>
    private Action<CharacterData> doorReachedCallback;
    public event Action TargetReachedEvent;
    public event Action TargetPreReachedEvent;
    public event Action<Building, CharacterData> OnCharacterSetupDone;

    public event Action<bool> OnOutdoorStateChanged;
    public bool IsOutdoor {
        get {
            return isOutdoor;
        }
        // The change event fires only when the value differs, but sorting, height and collider
        // depth are reapplied on every set. Outdoors the character sits at local y 0 with collider
        // centre z 1, and indoors at local y 0.02 with collider centre z -1.
        set {
            if (value != isOutdoor && OnOutdoorStateChanged != null) {
                OnOutdoorStateChanged.Invoke(value);
            }

            isOutdoor = value;

            animator.SetOutdoorSorting(isOutdoor);
            if (isOutdoor) {
                transform.localPosition = new Vector3(transform.localPosition.x, 0, 0f);
                GetComponent<BoxCollider>().center = new Vector3(GetComponent<BoxCollider>().center.x, GetComponent<BoxCollider>().center.y, 1f);
            } else {
                transform.localPosition = new Vector3(transform.localPosition.x, 0.02f, 0f);
                GetComponent<BoxCollider>().center = new Vector3(GetComponent<BoxCollider>().center.x, GetComponent<BoxCollider>().center.y, -1f);
            }
        }
    }

    /// <summary>
    /// Removes each subscriber of TargetReachedEvent one at a time, leaving it with none. OnDisable
    /// calls this so that pending arrival handlers do not carry over past a disable.
    /// </summary>
    public void ClearTargetReachedInvocationList () {
		if (TargetReachedEvent != null) {
            foreach (Action d in TargetReachedEvent.GetInvocationList()) {
                TargetReachedEvent -= d;
            }
        }
	}

    private CharacterData data;

    public Character2dAnimator animator;
    private CharacterStateMachine stateMachine;
    private List<Vector3> currentPath;
    private int currentWaypointId;
    /// <summary>
    /// The waypoint being walked to. MoveUpdate compares it against the current position each
    /// frame.
    /// </summary>
    private Vector3 target;
    private Transform cachedTransform;
    /// <summary>
    /// True while LadderMove runs. Update skips MoveUpdate while it is set, and OnDisable uses it
    /// to re-enable the collider.
    /// </summary>
    private bool isAppearingFXPlaying = false;
    private const float minIdleOutdoorWalkDist = 1.5F;
    private const float maxIdleOutdoorWalkDist = 3F;

    public bool isFixedToPoint = false;
    private bool isOutdoor;
    private bool isInterrupted = false;
    /// <summary>
    /// Idle wander timer. Progress starts at 1, which is above the 0.1 wait, so the first idle
    /// frame picks a move at once. TryMoveTo resets progress to 0.
    /// </summary>
    private float idleWaitTime = 0.1f;
    private float idleWaitProgress = 1;

    private void Awake() {
        this.cachedTransform = transform;
        this.animator = GetComponent<Character2dAnimator>();
        this.stateMachine = GetComponent<CharacterStateMachine>();
    }

    /// <summary>
    /// Re-enables the collider that LadderMove turns off if the fade was still running. Setup or
    /// SetupView must have set data first, because this unsubscribes from an event on data.
    /// </summary>
    void OnDisable () {
        if (this.isAppearingFXPlaying) {
            this.isAppearingFXPlaying = false;
            this.GetComponent<Collider>().enabled = true;
        }
        data.OnItemEquiped -= OnItemEquiped;
        ClearTargetReachedInvocationList();
    }

    /// <summary>
    /// True when the character is outdoors and within minIdleOutdoorWalkDist of the building view's
    /// x. With the building at x 10, the band runs from 8.5 to 11.5.
    /// </summary>
    public bool IsBehindBuildingView () {
        return IsOutdoor && HelperClass.IsInRange(transform.position.x, Location.Instance.layout.GetBuildingView(this.data.building).transform.position.x - minIdleOutdoorWalkDist,
            Location.Instance.layout.GetBuildingView(this.data.building).transform.position.x + minIdleOutdoorWalkDist);
    }

    public void MoveToRandomOutdoorPos () {
        // Picks an x 1.5 to 3 units to the left or right of the building view, so idle wandering
        // lands outside the IsBehindBuildingView band. The y passed here has no effect, because
        // outdoor TryMoveTo keeps the current height.
        TryMoveTo(new Vector3(Location.Instance.layout.GetBuildingView(this.data.building).transform.position.x + Random.Range(minIdleOutdoorWalkDist, 
            maxIdleOutdoorWalkDist) * ((Random.Range(-1f, 1f) > 0f) ? -1f : 1f), SingletonMonoBehaviour<CameraController>.Instance.GetWorldCenter().y, 0f));
    }

    public void MoveToRandoomIndoorPos () {
        // Making the character look more organic and chaotic.
        List<Cell> nCells = new List<Cell>(); 
        Cell currentCell = this.GetCurrentCell();
        if (currentCell != null) {
            foreach (Cell cl in currentCell.neighbours) {
                if (cl is WalkableCell) {
                    nCells.Add(cl);
                }
            }
            TryMoveTo((nCells.Count > 0) ? nCells[Random.Range(0, nCells.Count)].CharacterPositionXRandomized() : currentCell.CharacterPositionXRandomized());
        }
    }

    public void Update() {
        // Frozen time stops idle wandering and path stepping.
        if (TimeManager.IsTimeFrozen()) {
            return;
        }
        switch (this.stateMachine.GetCurrentState()) {
            case CharacterState.Idle:
            if (this.isFixedToPoint == false) {
                // Between wander moves the character waits a random 0.05 to 0.25 seconds of
                // TimeManager time.
                if (idleWaitProgress > idleWaitTime) {
                    idleWaitProgress = 0;
                    idleWaitTime = Random.Range(0.05f, 0.25f);
                    if (isOutdoor) {
                        MoveToRandomOutdoorPos();
                    } else {
                        MoveToRandoomIndoorPos();
                    }
                } else {
                    idleWaitProgress += TimeManager.deltaTime;
                }
            }
            break;
            
            case CharacterState.Walking:
            // Stepping pauses while the ladder fade is teleporting the character.
            if (this.isAppearingFXPlaying == false) {
                MoveUpdate();
            }
            break;

            case CharacterState.Dead:
            break;
            case CharacterState.Assigned:
            break;
        }
    }

    public void GoToBuildingEntrance (Action<CharacterData> callback = null) {
        Vector3 entPos = this.data.building.layout.GetEntranceCell().CharacterPosition();
        // Outdoors the target drops to y 0, the outdoor ground height that IsOutdoor sets.
        if (this.IsOutdoor) {
            entPos.y = 0;
        }
        TryMoveTo(entPos);
        doorReachedCallback = callback;
        // Subscribed after TryMoveTo. The handler removes itself, so it runs for this arrival
        // only.
        TargetReachedEvent += OnEntranceReached;
    }

    void OnEntranceReached () {
        TargetReachedEvent -= OnEntranceReached;
        // Arriving at the entrance flips the character between indoor and outdoor and toggles the
        // entrance door.
        IsOutdoor = !IsOutdoor;
        this.animator.isMoving = false;
        this.data.building.layout.GetEntranceCell().ToggleDoor();
        if (doorReachedCallback != null) {
            doorReachedCallback(GetData());
            doorReachedCallback = null;
        }
    }

    /// <summary>
    /// Order matters here. Data and building are set before the animator and components are set up.
    /// OnItemEquiped is subscribed before SetInitialItem so that the starting weapon reaches the
    /// animator. OnCharacterSetupDone fires last, after the character is registered with the
    /// building's character manager.
    /// </summary>
    public void Setup (Building building, CharacterData d) {
        this.data = d;
        this.data.building = building;
        this.transform.parent = building.buildingView.transform;
        this.animator.Setup();
        this.data.SetupComponents(this.gameObject);
        this.data.OnItemEquiped += OnItemEquiped;
        this.data.building.characterManager.AddCharacter(this);
        SpriteHelpers.Appear(this.animator.GetView(), 0.3f);
        this.data.SetInitialItem();
        if (OnCharacterSetupDone != null) {
            OnCharacterSetupDone(building, d);
        }

        GetComponent<CharacterHUD>().enabled = true;
    }

    /// <summary>
    /// Binds the data and prepares the animator, without joining a building or subscribing to item
    /// events.
    /// </summary>
    public void SetupView(CharacterData d) {
        this.data = d;
        this.animator.Setup();
    }

    public void OnItemEquiped (CharacterItem item) {
        if (item is WeaponItem) {
            this.animator.SetupWeaponAnimator(item as WeaponItem);
        }
    }

    public CharacterData GetData () {
        return this.data;
    }

    public Cell GetCurrentCell() {
        return this.data.building.layout.FindCellByPosition(this.cachedTransform.position);
    }

    public Building GetCurrentBuilding () {
        return this.data.building;
    }

    /// <summary>
    /// Returns false when the object is destroyed or no path exists. Outdoors the path is a
    /// straight two-point line at the current height. Indoors the first waypoint is replaced by the
    /// current position, so walking starts where the character stands. The last waypoint keeps its
    /// cell height but takes the requested x; for example, a request for x 4.3 into a cell whose
    /// point is (4, 1.2) ends at (4.3, 1.2).
    /// </summary>
    public bool TryMoveTo (Vector3 pos) {
        // Comparing this with null uses Unity's overloaded equality, which is true once the object
        // has been destroyed.
        if (this == null || this.transform == null) {
            return false;
        }
        idleWaitProgress = 0;
        if (isOutdoor) {
            SetPath(new List<Vector3>() { transform.position, new Vector3(pos.x, transform.position.y, 0f),  });
            return true;
        }
        if (this.data != null) {
            if (this.data.building != null) {
                if (this.data.building.layout != null) {
                    var targetCell = this.data.building.layout.FindCellByPosition(pos);
                    if (targetCell != null) {
                        List<Vector3> path = GetPathTo(targetCell);

                        if (path != null) {
                            if (path.Count > 0) {
                                path[0] = this.transform.position;
                                path[path.Count - 1] = new Vector3(pos.x, path[path.Count - 1].y, 0f);
                                SetPath(path);
                                return true;
                            }
                        }
                    } else {
                        Debug.LogWarningFormat("[Character] {0} no path to {1}", data.key, pos);
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Sets the target to the current position and resets the state machine, which ends the walk
    /// without raising any arrival event.
    /// </summary>
    public void Stop() {
        this.target = cachedTransform.position;
        stateMachine.ResetCurrentState();
        this.animator.isMoving = false;
    }

    public List<Vector3> GetPathTo(Cell targetCell) {
        Cell currentCell = this.data.building.layout.FindCellByPosition(this.cachedTransform.position);
        return this.data.building.layout.GetPath(currentCell, targetCell);
    }

    /// <summary>
    /// Expects a non-empty path. Waypoint 0 is normally the current position, so the first
    /// MoveUpdate reaches it at once and heads for waypoint 1.
    /// </summary>
    public void SetPath (List<Vector3> path) {
        this.currentPath = path;
        this.currentWaypointId = 0;
        this.target = currentPath[currentWaypointId];
        this.stateMachine.SetState(CharacterState.Walking);
    }

    /// <summary>
    /// Height changes are not walked. The sprite and any carried storage sprites fade out over 0.3
    /// s with the collider off, the character jumps to target, and everything fades back in over
    /// 0.3 s. The next MoveUpdate then finds the target reached and advances.
    /// </summary>
    IEnumerator LadderMove () {
        this.isAppearingFXPlaying = true;
        this.animator.isMoving = false;

        SpriteHelpers.Disappear(this.animator.GetView(), 0.3f);
        var employee = this.GetComponent<Employee>();
        if (employee) {
            if (employee.GetStorage().GetTotalCount() > 0) {
                foreach (var sp in employee.GetStorageView().GetSpriteViews()) {
                    SpriteHelpers.Disappear(sp, 0.3f);
                }
            }
        }
        this.GetComponent<Collider>().enabled = false;
        AudioController.Play("Enter", this.transform);
        yield return new WaitForSeconds(0.3f);

        this.cachedTransform.position = this.target;

        SpriteHelpers.Appear(this.animator.GetView(), 0.3f);
        if (employee) {
            if (employee.GetStorage().GetTotalCount() > 0) {
                foreach (var sp in employee.GetStorageView().GetSpriteViews()) {
                    SpriteHelpers.Appear(sp, 0.3f);
                }
            }
        }
        yield return new WaitForSeconds(0.3f);

        this.GetComponent<Collider>().enabled = true;
        this.isAppearingFXPlaying = false;
    }

    /// <summary>
    /// Pauses horizontal stepping for 0.2 seconds. Calls made while already paused are ignored and
    /// do not extend the pause.
    /// </summary>
    public void Interrupt () {
        if (isInterrupted == false) {
            isInterrupted = true;
            StartCoroutine(MoveInterrupt());
        }
    }

    private IEnumerator MoveInterrupt() {
        yield return new WaitForSeconds(0.2f);
        isInterrupted = false;
    }

    private void MoveUpdate () {
        // A waypoint counts as reached when both axes are within one frame's step. At speed 0.4
        // and a 0.02 s frame, that step is 0.008 units.
        if (Mathf.Abs(target.x - cachedTransform.position.x) < data.speed * Time.deltaTime) {
            if (Mathf.Abs(target.y - cachedTransform.position.y) < data.speed * Time.deltaTime) {
                cachedTransform.position = target;
                currentWaypointId ++;
                // Past the last waypoint, the character stops, arrival is announced, and the
                // cursor arrow clearing handler is unhooked from the event.
                if (currentWaypointId == currentPath.Count) {
                    cachedTransform.position = target;
                    Stop();

                    if (this.TargetReachedEvent != null) {
                        this.TargetReachedEvent();
                        this.TargetReachedEvent -= CursorManager.Instance.ClearArrow;                        
                    }
                } else {
                    // TargetPreReachedEvent fires as the character starts towards the final
                    // waypoint.
                    if (currentWaypointId == currentPath.Count - 1) {
                        if (this.TargetPreReachedEvent != null) {
                            this.TargetPreReachedEvent();
                        }
                    }

                    cachedTransform.position = target;
                    target = currentPath[currentWaypointId];
                }
            } else {
                // x matches but y does not, so the height change is handed to the ladder teleport.
                if (this.isAppearingFXPlaying == false) {
                    StartCoroutine(LadderMove());
                }
            }
        } else {
            // Only x is stepped, and the sprite is flipped to face the direction of travel.
            if (this.isInterrupted == false) {
                if (target.x > cachedTransform.position.x) {
                    cachedTransform.position += Vector3.right * data.speed * Time.deltaTime;
                    this.animator.SetFlipX(true);
                    this.animator.isMoving = true;
                } else {
                    cachedTransform.position -= Vector3.right * data.speed * Time.deltaTime;
                    this.animator.SetFlipX(false);
                    this.animator.isMoving = true;
                }
            }
        }
    }
}
