/*
 * Shows a sprite that follows the mouse, snapped to a grid relative to a parent transform, and
 * reports clicks for placing it. A caller turns it on through the static Setup, passing a sprite,
 * a flip state and a callback. Each Update then moves it. A left click inside the world bounds and
 * off the UI calls the callback with the offset from the parent and the flip flag, and leaves the
 * preview active. A right click calls Reset, which hides the object and clears the current
 * selection.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Torretix.UI;

public class PlacingPreview : MonoBehaviour {

	public static PlacingPreview Instance;
	[SerializeField]
	Camera gameCamera;
	[SerializeField]
	SpriteRenderer spriteRenderer;
	[SerializeField]
	Transform parent;
	[SerializeField]
	int gridSize;

	int[] gridSizes = { 1, 2, 10, 20, 40, 80, 160 };
	int pos;

	bool isActive;
	Action <Vector3, bool> OnClick;
	Rect worldBounds;

	void Awake() {
		Instance = this;
		Reset ();
	}

	void Start() {
		// x runs from 0 to maxLocationWidth and y from -maxLocationDepth to maxLocationHeight.
		worldBounds = Rect.MinMaxRect (0, -StreamingAssetManager.Instance.GetSettings<GlobalSettings>().maxLocationDepth, StreamingAssetManager.Instance.GetSettings<GlobalSettings>().maxLocationWidth, StreamingAssetManager.Instance.GetSettings<GlobalSettings>().maxLocationHeight);

	}

	public static void Setup(Transform parentTransform, Sprite sprite, bool flip, Action <Vector3, bool> OnClickAction) {
		Instance.gameObject.SetActive (true);
		Instance.spriteRenderer.sprite = sprite;
		Instance.parent = parentTransform;
		Instance.OnClick = OnClickAction;
		Instance.isActive = true;
	}

	void Update() {
		if (isActive) {
			// Z and X step through gridSizes, from 1 to 160 hundredths of a unit, and stop at
			// either end.
			if (Input.GetKeyDown (KeyCode.Z) && pos > 0) {
				pos--;
				gridSize = gridSizes [pos];
				Debug.Log ("GridSize: " + gridSize);
			}
			if (Input.GetKeyDown (KeyCode.X) && pos < gridSizes.Length - 1) {
				pos++;
				gridSize = gridSizes [pos];
				Debug.Log ("GridSize: " + gridSize);
			}
			if (Input.GetKeyDown (KeyCode.F)) {
				spriteRenderer.flipX = !spriteRenderer.flipX;
			}
			this.transform.position = Snap (gameCamera.ScreenToWorldPoint (Input.mousePosition), parent.position);

			if (!Torretix.UI.UIInputFilter.IsPointerOverUI ()) {
				if (worldBounds.Contains (transform.position)) {
					if (Input.GetMouseButtonDown (0)) {
						OnClick.Invoke (this.transform.position - parent.position, spriteRenderer.flipX);
					}
					if (Input.GetMouseButtonDown (1)) {
						Reset ();
					}
				}
			}
		}
	}

	public static void Reset() {
		Instance.gameObject.SetActive (false);
		SelectionManager.ResetCurrentSelection ();
	}

	Vector3 Snap(Vector3 worldPoint, Vector3 worldCenter) {
		var dist = worldCenter - worldPoint;
		// Works in hundredths of a unit, and integer division truncates toward zero, so points
		// snap toward the parent. Example with gridSize 10: dist.x of 0.237 rounds to 24, 24 / 10
		// = 2, times 10 is 20, which gives an offset of 0.2.
		return worldCenter - new Vector3(Mathf.RoundToInt(dist.x * 100) / gridSize * gridSize * 0.01f, Mathf.RoundToInt(dist.y * 100) / gridSize * gridSize * 0.01f);
	}
}
