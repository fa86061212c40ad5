/*
 * Edits an event chain, a tree of EventObject nodes drawn in one row per depth. Awake fills the
 * prototype catalog in Database<EventObject>, maps each detail-panel composer to the node type it
 * edits, and loads the catalog keys into the action dropdown. The chain being edited is either the
 * location's main quest or a chain picked from the list, and isMainQuest decides the key and
 * location that Save writes under. Every structural edit (change action, move, remove, insert)
 * rewires the parent and exitNodes links and then calls UpdateTree. UpdateTree destroys and
 * rebuilds all rows, refills placedEventObjects and selects currentEventObject again.
 */
using System;
using System.Collections.Generic;
using Torretix;
using Torretix.UI;
using UnityEngine;
using UnityEngine.UI;
using Action = System.Action;
using Random = UnityEngine.Random;

public class WorldEditorEventChainSetupWindow : BlockInteractionWindow
{

	[SerializeField] private GameObject eventObjectPrefab;
	[SerializeField] private GameObject rowObjectPrefab;
	[SerializeField] private GameObject rowsList;
	[SerializeField] private GameObject detailsGo;
	[SerializeField] private Text eventDetailsLabel;
	[SerializeField] private Dropdown eventDetailsActionPicker;
	[SerializeField] private GameObject paramsParent;
	/// <summary>
	/// Each prefab carries an IContextual whose GetAssociatedType names the EventObject type it
	/// edits; two prefabs reporting the same type make Dictionary.Add throw in
	/// InitEventObjectContextsBase.
	/// </summary>
	[SerializeField] private GameObject[] eventObjectComposers;
	[SerializeField] private GameObject eventChainListItemPrefab;

	[SerializeField] private GameObject eventChainListGo;
	[SerializeField] private Toggle myToggle;

	/// <summary>
	/// Looked up by the exact runtime type of the selected node, so a subclass without its own
	/// entry gets no panel, only a warning.
	/// </summary>
	private Dictionary<Type, GameObject> eventObjectComposerBase;
	/// <summary>
	/// Rebuilt on every UpdateTree; a node reachable through two exits would be added twice and
	/// make Dictionary.Add throw.
	/// </summary>
	private Dictionary<EventObject, GameObject> placedEventObjects;
	/// <summary>
	/// The single detail panel currently under paramsParent; UpdateDetailsWindow destroys it before
	/// attaching the next one.
	/// </summary>
	private GameObject eventDetailsComposer;
    private BaseContainer eventChainListContainer;
    /// <summary>
    /// rows[0] holds the root's item and rows[d] every node at depth d, in depth-first order.
    /// </summary>
    private List<BaseContainer> rows;

    private EventChain eventChain;
    private EventObject currentEventObject;
    /// <summary>
    /// While true, Save writes under the location's mainQuest key and OnRemoveEventChainClicked
    /// does nothing.
    /// </summary>
    private bool isMainQuest;
	
	/// <summary>
	/// OnActionChange indexes GetAllKeys and GetAll with the same dropdown value, so the two must
	/// list entries in the same order; RecursiveAddRow and OnInsertAbove fetch prototypes by the
	/// keys "Stub" and "Wait", which must come from the entries registered here.
	/// </summary>
	private void InitEventObjectBase()
	{
		Database<EventObject>.GetInstance().Clear();

		Database<EventObject>.GetInstance().Add(new EventObjectStub());
		Database<EventObject>.GetInstance().Add(new EventObjectTrack());
		Database<EventObject>.GetInstance().Add(new EventObjectWait());
		Database<EventObject>.GetInstance().Add(new EventObjectEndLevel());
		Database<EventObject>.GetInstance().Add(new EventObjectShowNotification());
		Database<EventObject>.GetInstance().Add(new EventObjectShowDialog());
		Database<EventObject>.GetInstance().Add(new EventObjectShowTip());
		Database<EventObject>.GetInstance().Add(new EventObjectFork());
		Database<EventObject>.GetInstance().Add(new EventObjectEventChain());
		Database<EventObject>.GetInstance().Add(new EventObjectSpawnCharacter());
		Database<EventObject>.GetInstance().Add(new EventObjectRaid());
		Database<EventObject>.GetInstance().Add(new EventObjectChangeAISettings());
		Database<EventObject>.GetInstance().Add(new EventObjectSetLock());
        Database<EventObject>.GetInstance().Add(new EventObjectChangeInventory());
        Database<EventObject>.GetInstance().Add(new EventObjectSpawnTruck());
        Database<EventObject>.GetInstance().Add(new EventObjectChangeMoney());
        Database<EventObject>.GetInstance().Add(new EventObjectChangeProductStorage());
        Database<EventObject>.GetInstance().Add(new EventObjectFireCharacter());
        Database<EventObject>.GetInstance().Add(new EventObjectAddExp());
        Database<EventObject>.GetInstance().Add( new EventObjectRemoveActiveNode() );
        Database<EventObject>.GetInstance().Add( new EventObjectRestartLevel() );
        Database<EventObject>.GetInstance().Add( new EventObjectInstantiate() );
        Database<EventObject>.GetInstance().Add( new EventObjectLaunchRandomEvent() );
        Database<EventObject>.GetInstance().Add( new EventObjectSetRandomEvents() );
        Database<EventObject>.GetInstance().Add( new EventObjectCheck() );
	}

	public override void Close()
	{
		base.Close();

		myToggle.isOn = false;
	}

	private void InitEventObjectContextsBase()
	{
		eventObjectComposerBase = new Dictionary<Type, GameObject>();
		foreach (GameObject composer in eventObjectComposers)
		{
			// GetComponent returns null for a prefab without an IContextual, and the call on it
			// then throws.
			eventObjectComposerBase.Add(composer.GetComponent<IContextual>().GetAssociatedType(), composer);
		}
	}

    private void InitEventChainList()
    {
        // Location-bound chains are left out of the list.
        foreach (EventChain chain in Database<EventChain>.GetInstance().GetAll((e) => !e.is_location_bound ) )
        {
            eventChainListContainer.CreateItem(chain, eventChainListItemPrefab);
        }
    }

    /// <summary>
    /// Order matters: rows and placedEventObjects must exist before OnMainQuestClicked reaches
    /// UpdateTree, and the catalog must be filled before the dropdown reads its keys.
    /// </summary>
    private void Awake()
    {
        eventChainListContainer = eventChainListGo.GetComponent<BaseContainer>();
        eventChainListContainer.OnItemClickAction += OnEventChainItemClicked;
        placedEventObjects = new Dictionary<EventObject, GameObject>();
        rows = new List<BaseContainer>();
        InitEventObjectBase();
        InitEventObjectContextsBase();
        eventDetailsActionPicker.ClearOptions();
        // Dropdown option i is catalog key i, which UpdateDetailsWindow and OnActionChange rely on
        // when they convert between key and index.
        eventDetailsActionPicker.AddOptions(Database<EventObject>.GetInstance().GetAllKeys());
        OnMainQuestClicked();
    }

	/// <summary>
	/// The chain list is built only here, not in Awake; ReloadEventChainList clears it first, so
	/// repeated calls do not duplicate entries.
	/// </summary>
	public void Setup()
	{
		eventChain = null;
		currentEventObject = null;
		isMainQuest = false;
		ReloadEventChainList();
		OnMainQuestClicked();
	}

    public void OnEventChainItemClicked(object obj)
    {
        isMainQuest = false;

        eventChain = obj as EventChain;
        // With no selection, UpdateTree selects the root of the picked chain.
        currentEventObject = null;
        UpdateTree();
    }

    public void OnMainQuestClicked()
    {
        isMainQuest = true;

	    // When no chain is stored under the location's mainQuest key, a chain with a single stub
	    // root is created and saved under the location key; GetItem then reads the chain from the
	    // database either way.
	    if (!Database<EventChain>.GetInstance().HasItem(WorldEditor.Instance.currentLocationSettings.mainQuest))
	    {
		    eventChain = new EventChain();
		    eventChain.rootNode = new EventObjectStub();
		    eventChain.key = WorldEditor.Instance.currentLocationSettings.mainQuest;
		    StreamingAssetManager.Instance.SaveData( eventChain, WorldEditor.Instance.currentLocationSettings.key, false, true );
	    }

	    eventChain = Database<EventChain>.GetInstance().GetItem(WorldEditor.Instance.currentLocationSettings.mainQuest);
        currentEventObject = null;
        UpdateTree();
    }

    public void OnNewEventChainClicked()
    {
        // The new chain is saved and opened as if clicked in the list (a later Save must not
        // write it under the main quest key); the chain list is not reloaded here.
        UIManager.Instance.ToggleWindow<TextInputPromptWindow>().SetupPrompt("Enter event chain name", (s) =>
            {
                
                eventChain = new EventChain();
                eventChain.rootNode = new EventObjectStub();
                eventChain.key = s;

                StreamingAssetManager.Instance.SaveData( eventChain, null, false, true );
                OnEventChainItemClicked(eventChain);
            }, string.Empty);
    }

    public void OnRemoveEventChainClicked()
    {
        // The main quest chain cannot be removed.
        if(isMainQuest) return;
        UIManager.Instance.GetWindow<ModalWindow>().Show("Remove event chain", "Are you sure you want to remove event chain?",
                                                         ModalWindow.InformationType.INFO, () =>
                                                         {
                                                             StreamingAssetManager.Instance.RemoveAsset(eventChain);
                                                             ReloadEventChainList();
                                                             // The removed chain is no longer edited, so a later Save can't write it back.
                                                             OnMainQuestClicked();
                                                         }, "Yes", null, "No");
    }

    public void CloseEventChainWindow()
    {
        UIManager.Instance.GetWindow<ModalWindow>().Show("Close event chain editor", "Save changes?",
                                                         ModalWindow.InformationType.INFO,
                                                         () =>
                                                         {
                                                             Save();
                                                             UIManager.Instance.CloseActiveWindow();
                                                         }, "Yes",
                                                         () => { UIManager.Instance.CloseActiveWindow(); }, "No");
    }

    /// <summary>
    /// silent only skips the final CloseActiveWindow; the saved confirmation is shown whenever a
    /// chain is loaded, and with no chain loaded a non-silent call just closes.
    /// </summary>
    public void Save(bool silent = false)
    {
        if (eventChain != null)
        {
	        if (isMainQuest)
	        {
		        Debug.Log("saving as mainQuest");
		        // The key is set again from the location settings before saving, and the third
		        // SaveData argument is true only when the location key is "playTest".
		        eventChain.key = WorldEditor.Instance.currentLocationSettings.mainQuest;
		        StreamingAssetManager.Instance.SaveData( eventChain, 
			        WorldEditor.Instance.currentLocationSettings.key,
			        WorldEditor.Instance.currentLocationSettings.key == "playTest", true );
	        }
	        else
	        {
		        Debug.Log("saving with special name" );
		        StreamingAssetManager.Instance.SaveData( eventChain, null, false, true );
	        }

        UIManager.Instance.GetWindow<ModalWindow>().Show("Event chain editor", "Chain: " + eventChain.key + " saved!",
                                                         ModalWindow.InformationType.INFO, null, "Ok");
        }

        if (!silent)
        {
            UIManager.Instance.CloseActiveWindow();
        }
    }

    private void ReloadEventChainList()
    {
        eventChainListContainer.Clear();
        InitEventChainList();
    }

    /// <summary>
    /// Selecting the root when nothing is selected, or currentEventObject otherwise, puts the
    /// selection sign on the rebuilt item. OnItemSelect refreshes the panel only when the selection
    /// changes, so the final UpdateDetailsWindow re-creates it after edits that keep the same node
    /// selected.
    /// </summary>
    public void UpdateTree()
	{		
		// Emptied because RecursiveAddRow adds every node again.
		placedEventObjects.Clear();
		eventChain.rootNode.callbackName = "root";
		
		foreach (var row in rows)
		{
			row.Clear();
			// Rows are destroyed outright; RecursiveAddRow creates fresh containers as depths are
			// reached.
			Destroy(row.gameObject);
		}
		
		rows.Clear();

		RecursiveAddRow(0, eventChain.rootNode);

		if (currentEventObject == null && placedEventObjects.Count > 0)
			OnItemSelect(eventChain.rootNode);
		else if(currentEventObject != null)
			OnItemSelect(currentEventObject);

	    UpdateDetailsWindow();
	}

	/// <summary>
	/// Refreshes every placed item's display without rebuilding the tree.
	/// </summary>
	public void UpdateState()
	{
		foreach (var placedEventObject in placedEventObjects.Values)
		{
			placedEventObject.GetComponent<IUIContainerItem>().UpdateState();
		}
	}

	/// <summary>
	/// Depth-first, preorder walk. Depth d is reached only from d-1, so at most one container is
	/// missing and one Add suffices. For example, a root with exits A and B, where A has exit C,
	/// creates rows 0, 1 (at A) and 2 (at C), and B joins the existing row 1 after A. This walk
	/// also rewrites every exit's parent and callbackName from its slot, which the edit methods
	/// rely on.
	/// </summary>
	private void RecursiveAddRow(int depth, EventObject node)
	{
		if (rows.Count < depth + 1)
		{
			BaseContainer container =
				GameobjectHelpers.AttachGameObject(rowsList, rowObjectPrefab).GetComponent <BaseContainer>();
			container.OnItemClickAction += OnItemSelect;
			rows.Add(container);
		}
		
		placedEventObjects.Add(node, rows[depth].CreateItem(node, eventObjectPrefab).GetGameObject());

		// Only the first exitCount slots are visited, so exitNodes must have at least that many
		// entries.
		for (int i = 0; i < node.exitCount; i++)
		{
			if (node.exitNodes[i] == null)
			{
				// An empty exit is filled with a fresh stub and stays in the chain, so it is saved
				// with it.
				node.exitNodes[i] = Database<EventObject>.GetInstance().GetItem("Stub").GetNewInstance();
				
			}

			node.exitNodes[i].callbackName = node.exitNames[i];
			node.exitNodes[i].parent = node;
			RecursiveAddRow( depth + 1, node.exitNodes[i] );
		}
	}

	/// <summary>
	/// Throws KeyNotFoundException for a node that is not in the current tree.
	/// </summary>
	public RectTransform GetEventObjectTransform(EventObject parent)
	{
		return placedEventObjects[parent].GetComponent<RectTransform>();
	}

	private void UpdateDetailsWindow()
	{
		// With no selection the previous panel and label stay as they are.
		if (currentEventObject != null)
		{
			eventDetailsLabel.text = currentEventObject.key;
			// If this assignment reaches OnActionChange, the index equals the node's own key index
			// and nothing is replaced.
			eventDetailsActionPicker.value = Database<EventObject>.GetInstance().GetAllKeys().IndexOf(currentEventObject.key);

			Destroy(eventDetailsComposer);

			if (eventObjectComposerBase.ContainsKey(currentEventObject.GetType()))
			{
				eventDetailsComposer = GameobjectHelpers.AttachGameObject(paramsParent, eventObjectComposerBase[currentEventObject.GetType()]);
				eventDetailsComposer.GetComponent<EventObjectDetailPanel>().Setup(currentEventObject);
			}
			else
			{
				Debug.LogWarning("No such key:" + currentEventObject.GetType());
			}
		}
	}

	/// <summary>
	/// The panel is rebuilt only when the selection changes. The selection sign is cleared on every
	/// item and then set on the selected one, which throws if that node has no placed item.
	/// </summary>
	private void OnItemSelect(object obj)
	{
		EventObject selectedObject = obj as EventObject;

		if (selectedObject != currentEventObject)
		{
			currentEventObject = selectedObject;
			detailsGo.SetActive(true);
			UpdateDetailsWindow();
		}
		
		if (placedEventObjects.Count > 0)
		{
			foreach (var placedEventObject in placedEventObjects.Values)
			{
				placedEventObject.GetComponent<WorldEditorEventObject>().SetSelectionSignState(false);
			}

			placedEventObjects[selectedObject].GetComponent<WorldEditorEventObject>().SetSelectionSignState(true);
		}
	}

	/// <summary>
	/// Replaces the selected node with a fresh instance of the chosen prototype in the same slot,
	/// keeping its callbackName and as many exits as both types have. For example, a 2-exit node
	/// changed to a 1-exit type keeps exit 0 and drops exit 1's subtree. Changed to a 3-exit type,
	/// it keeps both exits, and RecursiveAddRow fills the third with a stub.
	/// </summary>
	public void OnActionChange(int val)
	{
		int index = Database<EventObject>.GetInstance().GetAllKeys().IndexOf(currentEventObject.key);
		
		if (index != val)
		{
			// Stub cannot be chosen; the dropdown is set back to the current node's entry.
			if (Database<EventObject>.GetInstance().GetAllKeys()[val] == "Stub")
			{
				eventDetailsActionPicker.value = index;
			}
			else
			{
				EventObject newNode = Database<EventObject>.GetInstance().GetAll()[val].GetNewInstance();

				newNode.callbackName = currentEventObject.callbackName;

				if (currentEventObject == eventChain.rootNode)
				{
					// A new root keeps whatever parent GetNewInstance gave it.
					eventChain.rootNode = newNode;
				}
				else
				{
					for (int i = 0; i < currentEventObject.parent.exitNodes.Length; i++)
					{								
						if (currentEventObject.parent.exitNodes[i] == currentEventObject)
						{
							currentEventObject.parent.exitNodes[i] = newNode;
							newNode.parent = currentEventObject.parent;
							break;
						}
					}
				}
				
				for (int i = 0; i < newNode.exitNodes.Length && i < currentEventObject.exitNodes.Length; i++)
				{
					newNode.exitNodes[i] = currentEventObject.exitNodes[i];
				}

				// The new node becomes the selection, so UpdateTree selects it again after the
				// rebuild.
				currentEventObject = newNode;
				UpdateTree();
			}
		}
	}

	public void OnMoveDownSelected()
    {
		MoveSelected(1);
	}

	public void ZoomIn()
	{
		var rect = rowsList.GetComponent<RectTransform>();
		
		// Each call adds 0.25 to every axis with no bound; from 1, four ZoomOut calls reach 0.
		rect.localScale += Vector3.one * 0.25f;
	}

	public void ZoomOut()
	{
		var rect = rowsList.GetComponent<RectTransform>();
		
		rect.localScale -= Vector3.one * 0.25f;
	}

	public void OnMoveUpSelected()
	{
		MoveSelected(-1);
	}

	/// <summary>
	/// The selection swaps places with its neighbour step exits away among its parent's exits; the
	/// root and a node at either end stay where they are.
	/// </summary>
	private void MoveSelected(int step)
	{
		if (currentEventObject == null || currentEventObject == eventChain.rootNode)
		{
			return;
		}
		// exits is the parent's own array, so the swap reorders the chain itself. RecursiveAddRow
		// then takes callbackName from exitNames by position, so a moved node takes the name of
		// its new slot. For example, exits [A,B,C] with B selected and step -1 become [B,A,C].
		EventObject[] exits = currentEventObject.parent.exitNodes;
		int i = Array.IndexOf(exits, currentEventObject);
		if (i + step < 0 || i + step >= exits.Length)
		{
			return;
		}
		exits[i] = exits[i + step];
		exits[i + step] = currentEventObject;
		UpdateTree();
	}
	
	/// <summary>
	/// Splices the selected node out, putting its first non-null exit into its slot; its other
	/// exits' subtrees leave the chain. For example, parent P with exits [X], where X has exits
	/// [Y,Z], becomes P with [Y], and Y is selected. The root and nodes without exits are not
	/// removed.
	/// </summary>
	public void OnRemoveSelected()
	{
		if (currentEventObject != null && currentEventObject != eventChain.rootNode &&
		    currentEventObject.exitNodes != null && currentEventObject.exitNodes.Length > 0)
		{
			EventObject newNode = null;

			foreach (var exitNode in currentEventObject.exitNodes)
			{
				if (exitNode != null)
				{
					newNode = exitNode;
					
					if (currentEventObject == eventChain.rootNode)
					{
						eventChain.rootNode = newNode;
						newNode.parent = null;
					}
					else
					{
						for (int i = 0; i < currentEventObject.parent.exitNodes.Length; i++)
						{								
							if (currentEventObject.parent.exitNodes[i] == currentEventObject)
							{
								currentEventObject.parent.exitNodes[i] = newNode;
								newNode.parent = currentEventObject.parent;
								break;
							}
						}
					}
					
					currentEventObject = newNode;
					UpdateTree();
					
					break;
				}		
			}
		}
	}
	
	/// <summary>
	/// Places a new Wait node in the selection's slot, or as the root, and hangs the selected node
	/// on its exit 0. This needs the Wait instance to have an exitNodes slot 0; any other exits
	/// become stubs on rebuild. The selection stays on the original node.
	/// </summary>
	public void OnInsertAbove()
	{
		if (currentEventObject != null)
		{
			EventObject newNode = Database<EventObject>.GetInstance().GetItem("Wait").GetNewInstance();
			
			if (currentEventObject == eventChain.rootNode)
			{
				eventChain.rootNode = newNode;
			}
			else
			{
				for (int i = 0; i < currentEventObject.parent.exitNodes.Length; i++)
				{								
					if (currentEventObject.parent.exitNodes[i] == currentEventObject)
					{
						currentEventObject.parent.exitNodes[i] = newNode;
						newNode.parent = currentEventObject.parent;
						break;
					}
				}
			}

			currentEventObject.parent = newNode;
			newNode.exitNodes[0] = currentEventObject;
			
			UpdateTree();
		}
	}
}
