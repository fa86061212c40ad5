/*
 * Drives a side-scrolling orthographic camera over a building layout. Update takes one frame of
 * movement from keyboard or gamepad axes, the mouse wheel, screen edges, the building-step
 * buttons, or a left-button drag with inertia, and player input ends follow mode. LateUpdate then
 * pushes the position back so cityMapBounds covers screenBounds, snaps x to a pixel grid and
 * raises OnCameraMovement when the camera moved more than 0.1 units. SelectNewDistrict listens to
 * that event to move focus and selection to the building under the camera. MoveToPosition and
 * MoveToBuilding tween x with DOTween inside MinX..MaxX, and BlockInteraction/AllowInteraction
 * gate the input.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using Torretix.UI;

public class CameraController : SingletonMonoBehaviour<CameraController> {
	/// <summary>
	/// Raised from LateUpdate when the final local position differs from the previous frame's by
	/// more than 0.1 units; OnEnable subscribes SelectNewDistrict to it.
	/// </summary>
	public Action OnCameraMovement;
	//initial config

	[SerializeField] private Transform world;

	[SerializeField] private float movementTime = 1.0f;
	[SerializeField] private float qeMovementTime = 0.3f;

	[SerializeField] private bool screenBordersControl;
	[SerializeField] private bool keyboardControl = true;
	[SerializeField] private bool keyboardQEControl = true;
	[SerializeField] private bool draggingControl = true;
	[SerializeField] private bool verticalPanControl = true;

	/// <summary>
	/// When on, the wheel axis times mouseScrollSpeed replaces translation for the frame, so it
	/// overrides keyboard input in the same frame.
	/// </summary>
	[SerializeField] private bool mouseScrollControll = false;
	[SerializeField] private float mouseScrollSpeed;


	/// <summary>
	/// Area the camera may show, in the same units as screenBounds. SetCityMapBounds builds it in
	/// Start from the layout width plus one screen box, and from the layout height padded by
	/// minTopPlus and minBottomPlus.
	/// </summary>
	[SerializeField] private Bounds cityMapBounds;
	/// <summary>
	/// Half-screen-sized box set in Awake. CalculateOffset keeps cityMapBounds, shifted by the
	/// camera's movement, covering this box.
	/// </summary>
	[SerializeField] private Bounds screenBounds;

	[Tooltip("How much space you need after most top floor")]
	[SerializeField]
	private float minTopPlus = 0.50f;

	[Tooltip("How much space you need after most bottom floor")]
	[SerializeField]
	private float minBottomPlus = 0.40f;

	[SerializeField] private Vector3 panningPlaneNormal = Vector3.forward;
	/// <summary>
	/// Plane through the world origin with panningPlaneNormal. Drag rays are cut against it, so the
	/// grabbed world point can be tracked under the cursor.
	/// </summary>
	private Plane panningPlane;
	private Vector3 mouseDownPos;
	private bool drag = false;
	private float endFrameTime;
	private float dragTime;
	private float dragLength;
	private float inertiaInitialSpeed;

	[SerializeField] private float keyboardSensitivity = 0.08f;
	[SerializeField] private float gamepadSensitivity = 1f;
	[SerializeField] private float screenBordersSensitivity = 4.0f;
	[SerializeField] private float screenBordersSize = 20.0f;

	[SerializeField] private float pixelsPerUnit = 100.0f;
	[SerializeField] private float zoomFactor = 2.0f;
	[SerializeField] private float _pixelLockedPPU = 100;

	[SerializeField] private bool cameraInertion = true;
	/// <summary>
	/// Fraction of inertia removed on each idle frame. At 0.1 a speed of 1 becomes 0.9, then 0.81,
	/// and so on until its squared length is no longer above inertiaCut.
	/// </summary>
	[SerializeField] private float inertiaFalloff;
	/// <summary>
	/// Multiplier that turns the summed mouse deltas into the starting inertia on release.
	/// </summary>
	[SerializeField] private float inertiaCompenstion;
	[SerializeField] private float inertiaCut = 0.01f;

	private Vector3 inertiaMove = Vector3.zero;

	[SerializeField] private Camera fogFxCamera;
	[SerializeField] private FogFX fogFX;

	/// <summary>
	/// Size of the ring buffer of recent mouse deltas. Release sums every slot, so inertia reflects
	/// at most the last three drag frames; cleared slots add zero after a shorter drag.
	/// </summary>
	private const int framesToColletDelta = 3;
	/// <summary>
	/// Write index into mouseDeltas, taken modulo framesToColletDelta. It is static and keeps
	/// counting across drags, which does not matter because release sums the whole buffer.
	/// </summary>
	private static int currFrame;
	private Vector2[] mouseDeltas = new Vector2[framesToColletDelta];

	private Vector2 inertia = new Vector2();

	/// <summary>
	/// Each enabled source overwrites this rather than adding to it, so the last source in Update
	/// to assign it wins for the frame.
	/// </summary>
	private Vector3 translation;

	/// <summary>
	/// Local position captured in Awake. LateUpdate clamps relative to it, ResetPosition returns to
	/// it, and tweens pin z to its value.
	/// </summary>
	private Vector3 startPosition;
	/// <summary>
	/// Position at the end of the previous LateUpdate. It feeds the movement threshold there and
	/// GoToLastPosition.
	/// </summary>
	private Vector3 lastPosition;

	/// <summary>
	/// Upper bound for the right-step building index, read once in Start.
	/// </summary>
	private int buildingsCount;

	[SerializeField] private float followSpeed = 2;
	private LocationSettings locationSettings;

	/// <summary>
	/// Both flags stop input in Update. monopolyBlock is set and cleared only by calls passing
	/// monopoly true, so a plain AllowInteraction cannot lift it.
	/// </summary>
	private bool blockInteraction = false;
	private bool monopolyBlock = false;

	private bool followMode;
	private Transform followTarget;

	/// <summary>
	/// Cleared during button-driven building steps so SelectNewDistrict does not reselect every
	/// building passed during the tween. The tween's completion callback sets it again.
	/// </summary>
	[SerializeField] private bool selectionOnMoveAllowed = true;

	private Building prevViewedBuilding;

	/// <summary>
	/// Draws the map bounds in green and the screen box in red, with yellow cubes at the MinX and
	/// MaxX tween limits.
	/// </summary>
	private void OnDrawGizmos() {
		Gizmos.color = Color.green;
		Gizmos.DrawWireCube(cityMapBounds.center, cityMapBounds.size);

		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(screenBounds.center, screenBounds.size);

		Gizmos.color = Color.yellow;
		Gizmos.DrawCube(new Vector3(MinX(), 0), Vector3.one);
		Gizmos.DrawCube(new Vector3(MaxX(), 0), Vector3.one);
	}

	Transform myTransform;

	/// <summary>
	/// Screen bounds are set here, before Start, because SetCityMapBounds in Start reads them.
	/// </summary>
	protected override void Awake() {
		base.Awake();

		myTransform = transform;

		panningPlane = new Plane(panningPlaneNormal, Vector3.zero);
		SetScreenBounds();

		startPosition = lastPosition = myTransform.localPosition;
	}

	private void OnEnable() {
		OnCameraMovement += SelectNewDistrict;
	}

	/// <summary>
	/// Map bounds depend on the layout, so they are built here and not in Awake. When a main
	/// building exists, the camera jumps to it without a tween and selects its entrance. That spot
	/// is then stored as lastPosition, so the jump does not fire OnCameraMovement in the first
	/// LateUpdate.
	/// </summary>
	private void Start() {
		locationSettings = Location.Instance.currentLocationSettings;
		buildingsCount = locationSettings.buildings.Count;

		SetCityMapBounds();

	
		if ( Location.Instance != null && Location.Instance.layout.GetMainBuilding() != null ) {
			MoveToMainBuilding();
			SelectEntrance(Location.Instance.layout.GetMainBuilding());
			lastPosition = myTransform.localPosition;
		}
	}

	private void Update() {
		// Nothing moves during a scene fade, not even follow or inertia.
		if (SceneFadeInOut.Instance.IsInSceneTransition()) {
			return;
		}

		// Follow eases only x toward the target, covering deltaTime*followSpeed of the gap each
		// frame (0.016*2 = 3.2% at 60 fps). It runs before the block check, so following continues
		// while input is blocked.
		if ( followMode ) {
			Vector3 dest = myTransform.position;
			dest.x = followTarget.position.x;
			myTransform.position = Vector3.Lerp(myTransform.position, dest, Time.deltaTime * followSpeed);
		}

		
		// While either flag is set, everything below is skipped for the frame, including applying
		// translation, dragging and inertia.
		if ( blockInteraction || monopolyBlock ) {
			return;
		}
		
		if ( keyboardControl ) {
			// Keyboard and gamepad axes are added and only x is driven. A full keyboard tilt gives
			// 1*0.08 = 0.08 units per frame, with no deltaTime scaling.
			translation = new Vector2( Input.GetAxis("Horizontal") * keyboardSensitivity + InputManager.Instance.player.GetAxis("HorizontalMap") * gamepadSensitivity, 0);

			if ( Vector2.SqrMagnitude(translation) > 0.0f ) {
				StopFollow(followTarget);
			}
		}

		// These checks return from Update, not only from this block. In that scene, or while a UI
		// window is open, wheel, edge, drag and inertia handling stop as well, and translation is
		// not applied.
		if ( keyboardQEControl ) {

			if ( SceneManager.GetActiveScene().name == "Editor" ) {
				return;
			}
			if ( UIManager.Instance.IsAnyWindowOpen() ) {
				return;
			}

			if ( InputManager.Instance.player.GetButtonDown("ToLeftBuilding") ) {

				StopFollow(followTarget);

				// Steps by layout sort index from the building under the camera; at index 0
				// nothing happens.
				int buildingSortIndex = Location.Instance.layout.GetSortIndexByBuilding(GetCurrentlyViewedBuilding());

				if ( buildingSortIndex - 1 >= 0 ) {
					selectionOnMoveAllowed = false;
					MoveToBuilding(buildingSortIndex - 1, qeMovementTime, () => {
						selectionOnMoveAllowed = true;
					});
				}
			}

			if ( InputManager.Instance.player.GetButtonDown("ToRightBuilding") ) {

				StopFollow(followTarget);

				int buildingSortIndex = Location.Instance.layout.GetSortIndexByBuilding(GetCurrentlyViewedBuilding());

				// buildingsCount is the bound, so from the last index nothing happens.
				if ( buildingSortIndex + 1 < buildingsCount ) {
					selectionOnMoveAllowed = false;
					MoveToBuilding(buildingSortIndex + 1, qeMovementTime, () => {
						selectionOnMoveAllowed = true;
					});
				}
			}
		}

		if (mouseScrollControll && !UIManager.Instance.IsAnyWindowOpen()) {
			float wheel = Input.GetAxis("Mouse ScrollWheel");
			translation = new Vector2(mouseScrollSpeed * wheel, 0);

			if (Vector2.SqrMagnitude(translation) > 0.0f)
			{
				StopFollow(followTarget);
			}
		}

		// Edge checks run in order and each overwrites translation, so in a corner the vertical
		// direction wins. Movement is scaled by deltaTime: 4*0.016 = 0.064 units at 60 fps.
		if ( screenBordersControl ) {

			if ( Input.mousePosition.x < screenBordersSize ) {
				translation = Vector3.right * -screenBordersSensitivity * Time.deltaTime;
			}
			if ( Input.mousePosition.x >= Screen.width - screenBordersSize ) {
				translation = Vector3.right * screenBordersSensitivity * Time.deltaTime;
			}
			if ( Input.mousePosition.y < screenBordersSize ) {
				translation = Vector3.up * -screenBordersSensitivity * Time.deltaTime;
			}
			if ( Input.mousePosition.y > Screen.height - screenBordersSize ) {
				translation = Vector3.up * screenBordersSensitivity * Time.deltaTime;
			}

			if ( Vector2.SqrMagnitude(translation) > 0.0f ) {
				StopFollow(followTarget);
			}
		}

		// Applied before the drag step and unclamped; LateUpdate pulls the result back inside the
		// map.
		myTransform.localPosition += translation;

		if ( draggingControl && !blockInteraction && !TimeManager.IsTimeFrozen() ) {
			if ( Input.GetMouseButtonDown(0) ) {
				
				StopFollow(followTarget);

				// A press over UI still ends following, but it does not set drag, so held-button
				// frames do nothing.
				if ( UIInputFilter.IsPointerOverUI() ) {
					return;
				}

				BreakInertia();

				// mouseDownPos is the world point on panningPlane under the cursor at the press,
				// and later drag frames are measured against it.
				panningPlane.Raycast(GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), out var hit);
				mouseDownPos = GetComponent<Camera>().ScreenPointToRay(Input.mousePosition).GetPoint(hit);
				drag = true;
				Array.Clear(mouseDeltas, 0, mouseDeltas.Length);
				// Cancels a running MoveToPosition tween, which uses this id, so a click takes
				// over from a scripted move.
				DOTween.Kill("7");
				// Killing the tween skips its OnComplete, so a building step that cleared this
				// flag would otherwise leave it off.
				selectionOnMoveAllowed = true;

			}
			else if ( Input.GetMouseButton(0) ) {

				if ( drag ) {
					panningPlane.Raycast(GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), out var hit);
					Vector3 dragPos = GetComponent<Camera>().ScreenPointToRay(Input.mousePosition).GetPoint(hit);
					// With an orthographic view, moving by this offset puts the grabbed point back
					// under the cursor. The next frame's offset then covers only new mouse motion.
					myTransform.localPosition += (mouseDownPos - dragPos);
					// Mouse axis deltas, not world units, are stored for inertia; with
					// verticalPanControl off the y part is zeroed.
					mouseDeltas[currFrame++ % framesToColletDelta] = new Vector2(Input.GetAxis("Mouse X"), verticalPanControl ? Input.GetAxis("Mouse Y") : 0);
				}

			} else if ( Input.GetMouseButtonUp(0) ) {
				// Inertia is reset before summing, so it comes only from the buffered deltas times
				// inertiaCompenstion: (2,0)+(3,0)+(1,0) = (6,0), times 0.01 gives (0.06,0).
				bool wasDragging = drag;
				drag = false;

				if ( wasDragging && !UIInputFilter.IsPointerOverUI() ) {
					BreakInertia();

					for ( int i = 0; i < framesToColletDelta; i++ ) {
						inertia += mouseDeltas[i];
					}

					inertia *= inertiaCompenstion;
				} else {
					BreakInertia();
				}
			} else {
				// While following, idle frames skip the inertia glide.
				if ( followMode ) {
					return;
				}

				drag = false;
				
				if ( cameraInertion && inertia.sqrMagnitude > inertiaCut ) {
					// Subtracted because a rightward mouse delta is positive while dragging right
					// moves the camera left, so the glide keeps the drag's direction.
					inertia -= inertia * inertiaFalloff;
					inertiaMove = new Vector3(inertia.x, inertia.y, 0);
					myTransform.localPosition -= inertiaMove;
				}
			}
		}

	}

	/// <summary>
	/// Order matters: clamp, then pixel snap, then the navigation bar and the movement event, so
	/// listeners see the final position.
	/// </summary>
	private void LateUpdate() {
		if (!blockInteraction)
		{
			// The offset is computed from the total movement since Awake, applied as a shift of
			// the map box against the fixed screen box.
			Vector3 offset = CalculateOffset(myTransform.localPosition - startPosition);
			myTransform.localPosition += offset;
		}

		// Snaps x to a 1/_pixelLockedPPU grid; at 100, as pixelsPerUnit, x is a whole sprite
		// pixel. Runs after clamping, so it can step up to half a grid cell past a bound.
		SubPixelMovementCompensation();

		if ( SingletonMonoBehaviour<NavigationBar>.DoesInstanceExist() ) {
			SingletonMonoBehaviour<NavigationBar>.Instance.UpdateSelectorPos(myTransform.localPosition.x);
		}

		// Steps of 0.1 or less never fire the event, because lastPosition is updated every frame
		// either way.
		if ( Vector3.Distance(lastPosition, myTransform.localPosition) > 0.1f ) {
			if ( OnCameraMovement != null ) {
				OnCameraMovement();
			}
		}

		lastPosition = myTransform.localPosition;
	}

	private void OnDisable() {
		OnCameraMovement -= SelectNewDistrict;
	}

	public Vector3 GetWorldCenter() {
		return world.transform.position;
	}

	public void SetZoomFactor(float newZoomFactor) {
		zoomFactor = newZoomFactor;
		UpdateCameraView();
	}
	
	public void UpdateCameraView() {
		UpdateCameraView(Screen.width, Screen.height);
	}

	public void UpdateCameraView( int screenWidth, int screenHeight ) {
		if (Camera.main == null)
		{
			return;
		}

		// Half the screen height in units, divided by zoom: 1080 px at 100 ppu and zoom 2 gives
		// 1080/2/100/2 = 2.7.
		Camera.main.orthographicSize = screenHeight / 2.0f / pixelsPerUnit / zoomFactor;

		// The fog camera ignores zoomFactor and stays at the zoom-1 size, 5.4 for 1080 px.
		fogFxCamera.orthographicSize = screenHeight / pixelsPerUnit / 2.0f;

		fogFX.Init(screenWidth, screenHeight);
	}

	public void SetCameraPosition( float x ) {
		// NaN would otherwise go straight into the transform, so 0 is used instead.
		if (float.IsNaN(x)) x = 0;

		Vector3 tempPos = myTransform.localPosition;
		myTransform.localPosition = new Vector3(x, tempPos.y, tempPos.z);
	}

	public void BlockInteraction( bool monopoly = false ) {
		blockInteraction = true;

		if ( monopoly ) {
			monopolyBlock = true;
		}
	}

	/// <summary>
	/// Clears inertia so a glide stored before the block does not resume when input returns.
	/// </summary>
	public void AllowInteraction( bool monopoly = false ) {

		BreakInertia();

		blockInteraction = false;
		
		if ( monopoly ) {
			monopolyBlock = false;
		}
	}

	/// <summary>
	/// Leftmost x a tween may target. With center.x -3, extents.x 12 and screenBounds.max.x 4.8 it
	/// gives 3 - 12 + 4.8 = -4.2.
	/// </summary>
	public float MinX() {
		return Mathf.Abs(cityMapBounds.center.x) - cityMapBounds.extents.x + screenBounds.max.x;
	}

	/// <summary>
	/// Same inputs with a screen box centred at 0: 3 + 12 - 4.8 = 10.2.
	/// </summary>
	public float MaxX() {
		return Mathf.Abs(cityMapBounds.center.x) + cityMapBounds.extents.x + screenBounds.min.x;
	}

	/// <summary>
	/// Looks up the building view at the camera's world position, so the result follows clamping
	/// and snapping.
	/// </summary>
	public Building GetCurrentlyViewedBuilding() {
		return Location.Instance.layout.GetBuildingView(myTransform.position).GetComponent<BuildingView>().GetBuilding();
	}

	public void BreakInertia() {
		inertia.x = 0;
		inertia.y = 0;
	}

	/// <summary>
	/// Sort-index overload used by the building-step buttons; it never blocks interaction.
	/// </summary>
	public void MoveToBuilding( int buildingSortIndex, float customMoveTime, TweenCallback onComplete = null ) {
		Building building = Location.Instance.layout.GetBuildingBySortIndex(buildingSortIndex);

		MoveToBuilding( building, customMoveTime, onComplete, false );
	}

	public void MoveToBuilding( Building building, TweenCallback onComplete = null, bool tempBlockInteraction = false ) {
		MoveToBuilding(building, movementTime, onComplete, tempBlockInteraction);
	}

	/// <summary>
	/// Deselects any character first, which hides its context panel before the camera leaves. The
	/// target's entrance is selected at once, before the tween ends.
	/// </summary>
	public void MoveToBuilding( Building building, float customMoveTime, TweenCallback onComplete = null, bool tempBlockInteraction = false ) {

		if ( CharacterSelection.Instance.IsCharacterSelected() ) {
			CharacterSelection.Instance.DeselectCurrentCharacter();
		}
	
		BreakInertia();

		// The target is the view's world position, and MoveToPosition uses only its x.
		Vector3 buildingPos = Location.Instance.layout.GetBuildingView(building).transform.position;
		MoveToPosition( buildingPos, customMoveTime, onComplete, tempBlockInteraction );

		SelectEntrance(building);
	}

	public void MoveToPosition( Vector3 pos, TweenCallback onComplete = null, bool tempBlockInteraction = false ) {
		MoveToPosition(pos, movementTime, onComplete, tempBlockInteraction);
	}

	/// <summary>
	/// x is clamped to MinX..MaxX before the tween. With tempBlockInteraction, input stays blocked
	/// until OnComplete, after the caller's callback. LateUpdate does not clamp while blocked, so
	/// this limit is what keeps the target in range.
	/// </summary>
	public void MoveToPosition( Vector3 pos, float customMoveTime, TweenCallback onComplete = null, bool tempBlockInteraction = false ) {

		if ( tempBlockInteraction ) {
			BlockInteraction();
		}

		if ( pos.x < MinX() ) {
			pos.x = MinX();
		}

		if ( pos.x > MaxX() ) {
			pos.x = MaxX();
		}

		// DOTween interpolates the whole vector, but the setter copies only x; y keeps whatever
		// the transform holds, and z is pinned to startPosition.z on every step.
		DOTween.To(() => myTransform.position, x => {
			Vector3 newPos = myTransform.position;

			newPos.x = x.x;
			newPos.z = startPosition.z;

			myTransform.position = newPos;
		}, pos, customMoveTime)
		.SetId("7")
		.OnComplete(() => {
			if ( onComplete != null ) {
				onComplete();
			}

			if ( tempBlockInteraction ) {
				AllowInteraction();
			}
		});
	}

	public void StartFollow( Transform followObject ) {
		followTarget = followObject;
		followMode = true;
	}

	/// <summary>
	/// Only the transform being followed can end follow mode. Update passes followTarget itself, so
	/// player input always ends it.
	/// </summary>
	public void StopFollow( Transform followObject ) {
		if ( followTarget != followObject ) {
			return;
		}

		followMode = false;
		followTarget = null;
	}

	public void ResetPosition() {
		Debug.Log("[CameraController] reset position");

		myTransform.localPosition = startPosition;
	}

	public void GoToLastPosition() {
		Debug.Log("[CameraController] go to last position");

		myTransform.localPosition = lastPosition;
	}

	public Bounds GetScreenBounds() {
		return screenBounds;
	}

	/// <summary>
	/// Extents are a quarter of the screen in units, so the box is half a screen: 1920x1080 at 100
	/// ppu gives extents (4.8, 2.7). That matches the view at zoomFactor 2, whose orthographicSize
	/// is also 2.7.
	/// </summary>
	void SetScreenBounds() {
		screenBounds.extents = new Vector3( Screen.width / pixelsPerUnit / 4.0f, Screen.height / pixelsPerUnit / 4.0f, 0.0f );
		screenBounds.center = new Vector3(world.transform.position.x / pixelsPerUnit, world.transform.position.y / pixelsPerUnit, 0.0f);
	}

	/// <summary>
	/// The height is built from two halves. The upper half is the layout height plus the camera's
	/// |y| plus minTopPlus; the lower half is the depth minus |y| plus minBottomPlus. A half
	/// shorter than screenBounds.extents.y is replaced by that extent. A longer upper half lowers
	/// yPos by half its excess, and a longer lower half raises it: height 5, offsetY 1 and
	/// minTopPlus 0.5 give 6.5 and yPos -1.9 against 2.7.
	/// </summary>
	void SetCityMapBounds() {
		LocationLayout layout = Location.Instance.layout;

		float offsetY = Mathf.Abs(transform.localPosition.y);
		float height = 0;
		float yPos = 0;

		if ( layout.GetHeight() + offsetY + minTopPlus > screenBounds.extents.y ) {
			height += layout.GetHeight() + offsetY + minTopPlus;
			yPos -= Mathf.Abs(screenBounds.extents.y - (layout.GetHeight() + offsetY + minTopPlus)) / 2;
		} else {
			height += screenBounds.extents.y;
		}

		if ( ( layout.GetDepth() - offsetY + minBottomPlus ) > screenBounds.extents.y ) {
			height += layout.GetDepth() - offsetY + minBottomPlus;
			yPos += Mathf.Abs(screenBounds.extents.y - (layout.GetDepth() - offsetY + minBottomPlus)) / 2;
		} else {
			height += screenBounds.extents.y;
		}

		// The width adds one full screen box, so the map overhangs the layout by half a box on
		// each side.
		cityMapBounds.size = new Vector3( layout.GetWidth() + screenBounds.size.x, height, 0.0f );
		cityMapBounds.center = new Vector3( -layout.GetCenterX() + screenBounds.center.x, screenBounds.center.y + yPos, 0.0f );
	}

	void CenterWorldPosition() {
		world.transform.position = new Vector3(Screen.width / 2.0f, Screen.height / 2.0f, 0.0f);
	}

	/// <summary>
	/// Focuses the view and registers its entrance cell as the selection. The building is recorded
	/// so SelectNewDistrict sees no change, and the focus stack is trimmed to one earlier entry.
	/// </summary>
	private void SelectEntrance( Building building ) {
		Debug.Log($"[CameraController] select entrance: {building.buildingSettings.key}");

		FocusManager.Instance.SetFocus( Location.Instance.layout.GetBuildingView(building).GetComponent<IFocusable>() );
		SelectionManager.RegisterSelection(building.layout.GetEntranceCell());
		prevViewedBuilding = building;
		FocusManager.Instance.ClearFocusQueueToOneItem();
	}

	/// <summary>
	/// Reselects only when the building under the camera changed, and skips while blocked or during
	/// a building step.
	/// </summary>
	private void SelectNewDistrict() {
		if ( !selectionOnMoveAllowed ) {
			return;
		}

		if ( blockInteraction ) {
			return;
		}

		if ( GetCurrentlyViewedBuilding() == prevViewedBuilding ) {
			return;
		}

		prevViewedBuilding = GetCurrentlyViewedBuilding();
		IFocusable buildingView = Location.Instance.layout.GetBuildingView(prevViewedBuilding).GetComponent<IFocusable>(); 
		FocusManager.Instance.SetFocus( buildingView );
		SelectionManager.RegisterSelection(prevViewedBuilding.layout.GetEntranceCell());
		FocusManager.Instance.ClearFocusQueueToOneItem();
	}

	private void MoveToMainBuilding() {
		if ( Location.Instance != null && Location.Instance.layout.GetMainBuilding() != null ) {
			// Jumps x straight to the view's local x; LateUpdate clamps it afterwards.
			SetCameraPosition( Location.Instance.layout.GetMainBuilding().buildingView.transform.localPosition.x );
		}
	}

	/// <summary>
	/// Returns the correction that brings the map box, shifted by delta, back over the screen box.
	/// With map x from -5 to 20, screen x from -4.8 to 4.8 and delta.x 1, min.x becomes -4 &gt;
	/// -4.8, so result.x = -4.8 - (-4) = -0.8. When the map is narrower than the box, only the
	/// first matching check applies: the left edge for x, the top edge for y.
	/// </summary>
	private Vector2 CalculateOffset(Vector2 delta) {
		var result = Vector2.zero;

		var min = (Vector2) cityMapBounds.min;
		var max = (Vector2) cityMapBounds.max;

		min.x += delta.x;
		max.x += delta.x;

		if (min.x > screenBounds.min.x) {
			result.x = screenBounds.min.x - min.x;
		} else if (max.x < screenBounds.max.x) {
			result.x = screenBounds.max.x - max.x;
		}

		min.y += delta.y;
		max.y += delta.y;

		if ( max.y < screenBounds.max.y ) {
			result.y = screenBounds.max.y - max.y;
		}
		else if ( min.y > screenBounds.min.y ) {
			result.y = screenBounds.min.y - min.y;
		}

		return result;
	}

	void SubPixelMovementCompensation() {
		Vector3 pos = myTransform.position;
		
		float temp = Mathf.Round(_pixelLockedPPU * myTransform.position.x);
		myTransform.position = new Vector3(temp / _pixelLockedPPU, pos.y, pos.z);
	}
}
