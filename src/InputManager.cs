using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Rewired;
using Rewired.Integration.UnityUI;

/// <summary>
/// Singleton use locked in Command Center for the whole project,
/// We route all Rewired input events and gamepad interactions through this class
/// </summary>
[RequireComponent(typeof(RewiredStandaloneInputModule))]
public class InputManager : SingletonMonoBehaviour<InputManager> {
	/// <summary>
	/// Force disable for editor debug use
	/// </summary>
	public bool disableGamepad = false;
	/// <summary>
	/// Changed only by EnableGamepadInput and DisableGamepadInput. While disableGamepad is set, it
	/// keeps its last value.
	/// </summary>
	public static bool IsGamepadPresent { get; private set; }

	/// <summary>
	/// Fires when gamepad input gets enabled
	/// </summary>
	public static event Action GamepadControlEnabled;
	/// <summary>
	/// Fires when gamepad input gets disabled
	/// </summary>
	public static event Action GamepadControlDisabled;
	/// <summary>
	/// Fires when gamepad input state got changed
	/// </summary>
	public static event Action<bool> GamepadControlStateUpdated;

	/// <summary>
	/// The only Rewired player with action values of 0, uses same unityUI input actions as Rewired UI player
	/// </summary>
	public Player player;
	public static Player Input { get { return SingletonMonoBehaviour<InputManager>.Instance.player; } }
	int gamepadsCount = 0;

	/// <summary>
	/// Selects object inside the Unity UI
	/// </summary>
	public static void Select(GameObject go) {
		// This only warns. The selection below still goes ahead.
		if(EventSystem.current.alreadySelecting) {
			Debug.LogWarning("[Input::InputManager] already selecting");
		}
		// Clearing first means the next call sends selection events even when go is already
		// selected. Without it, Unity ignores a repeat select of the same object.
		EventSystem.current.SetSelectedGameObject(null);
		EventSystem.current.SetSelectedGameObject(go);
	}

	/// <summary>
	/// Enables/disables navigation gamepad map, used for UI navigation
	/// </summary>
	public static void SetNavigationGroupState(bool state) {
		Debug.Log("[Input::InputManager] SetNavigationGroupState: " + state);
		InputManager.Input.controllers.maps.SetMapsEnabled(state, "Navigation");

		// The last requested state is kept so that switching input mode reapplies it instead of
		// resetting navigation.
		Instance.navigationGroupState = state;
	}


	/// <summary>
	/// Ahoy Rewired module for the unityUI layer
	/// </summary>
	RewiredStandaloneInputModule inputModule;

	/// <summary>
	/// Navigation group state. True by default
	/// </summary>
	bool navigationGroupState = true;

	protected override void Awake() {
		base.Awake();

		inputModule = GetComponent<RewiredStandaloneInputModule>();



		// "Authorative" rewired deal, last player gets joystick input, in this setup we have only 1 Player component
		// and it's supposed to be obtained from Player Manager to properly handle multiplayer use, but meh..
		player = ReInput.players.GetPlayer(0);
		
        DontDestroyOnLoad(gameObject);
	}



	void OnEnable() {
		ReInput.ControllerConnectedEvent += OnControllerConnected;
		ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
		ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;
	}

	void OnDisable() {
		ReInput.ControllerConnectedEvent -= OnControllerConnected;
		ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
		ReInput.ControllerPreDisconnectEvent -= OnControllerPreDisconnect;
	}

	void OnControllerConnected(ControllerStatusChangedEventArgs args) {
		Debug.Log("[Input::InputManager] a controller was connected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);
		// The count rises here and falls in the pre-disconnect handler. By the time the disconnect
		// event arrives, the count already leaves out that controller.
		gamepadsCount++;
		EnableGamepadInput();
	}

	void OnControllerDisconnected(ControllerStatusChangedEventArgs args) {
		Debug.Log("[Input::InputManager] a controller was disconnected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);
	

		// Gamepad mode ends here only once no counted controllers remain.
		if(gamepadsCount <= 0) DisableGamepadInput();
	}

	void OnControllerPreDisconnect(ControllerStatusChangedEventArgs args) {
		Debug.Log("[Input::InputManager] a controller is being disconnected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);
		
		// The count is lowered before the disconnect event, which reads it.
		gamepadsCount--;
	}

	void EnableGamepadInput() {
		// The debug flag blocks switching both ways, so the current mode stays as it is.
		if(disableGamepad) return;
		IsGamepadPresent = true;

		// This reapplies the stored navigation state rather than changing it.
		SetNavigationGroupState(navigationGroupState);

		if(GamepadControlEnabled != null) {
			GamepadControlEnabled();

			// Focus is restored only when something has subscribed to GamepadControlEnabled and
			// nothing is currently selected.
			if(EventSystem.current != null && EventSystem.current.currentSelectedGameObject == null && FocusManager.DoesInstanceExist()) 
				FocusManager.Instance.SetFocus(FocusManager.Instance.CurrentlyFocused);
		}
		if(GamepadControlStateUpdated != null) GamepadControlStateUpdated(true);

		Cursor.visible = false;
		// UI mouse input stays off while in gamepad mode. DisableGamepadInput turns it back on.
		inputModule.allowMouseInput = false;
	}

	void DisableGamepadInput() {
		if(disableGamepad) return;
		IsGamepadPresent = false;

		SetNavigationGroupState(navigationGroupState);

		if(GamepadControlDisabled != null) GamepadControlDisabled();
		if(GamepadControlStateUpdated != null) GamepadControlStateUpdated(false);

		Cursor.visible = true;
		inputModule.allowMouseInput = true;
	}

	protected void Update() {
		if(disableGamepad) return;
		
		
		// Rewired is not initialised yet, so there is no controller to query.
		if(!ReInput.isReady) {
            return;
		}
		
		Controller activeController = ReInput.controllers.GetLastActiveController();
		if(activeController == null)
			return;

		// The mode follows the last device used, not the connection count. Only joystick and mouse
		// are checked, so keyboard use leaves the mode unchanged. The IsGamepadPresent guards make
		// each switch fire once per change, not every frame.
		if(activeController.type == ControllerType.Joystick && ! IsGamepadPresent) {
			
			EnableGamepadInput();
		}

		if(activeController.type == ControllerType.Mouse && IsGamepadPresent) {
			DisableGamepadInput();
		}

	}
}
