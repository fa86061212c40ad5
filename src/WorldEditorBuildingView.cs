/*
 * Builds and edits an editor view of one building. Setup lays out a grid of editor cells from the
 * building's settings, applies the saved cell and room layout, then adds decor sprites and
 * character views. Size changes go through Expand, which first snapshots the live cells and
 * characters into the settings, then edits the flat row-major cell list, then calls Clear and
 * Setup to rebuild everything. ReloadView and PlaceDecor use the same snapshot, clear and rebuild
 * order. A panel of stat fields is bound to the same settings object, and eight expand buttons are
 * placed around the grid from its dimensions.
 */
using System.Collections.Generic;
using Torretix.UI;
using UnityEngine;
using UnityEngine.UI;

public class WorldEditorBuildingView : MonoBehaviour 
{
	[SerializeField] private GameObject statsView;
	/// <summary>
	/// Indices 0–3 sit at the top, right, bottom and left edges and 4–7 at the same edges slightly
	/// offset, in the same side order as the direction numbers Expand handles, where 0–3 grow and
	/// 4–7 shrink.
	/// </summary>
	[SerializeField] private GameObject[] expandButtons;
	[SerializeField] private Image statsViewBack;
	[SerializeField] private GameObject characterViewPrefab;
	[SerializeField] private Color highlightedColor;
	[SerializeField] private Color normalColor;

	[Header("Stats")]
	[SerializeField] private UIEditableField nameKey;
	[SerializeField] private CustomDropdown fraction;
	[SerializeField] private UIEditableField initialElectricity;
	[SerializeField] private UIEditableField aiDailyIncome;
	[SerializeField] private UIEditableField aiDefenceCount;
	[SerializeField] private UIEditableField aiDropChance;
	[SerializeField] private UIEditableField aiMinAttackCount;
	[SerializeField] private UIEditableField aiMaxAttackCount;
	[SerializeField] private UIEditableField aiAttackTimeLimit;
	
	public Building GetBuilding() => building;
	public BuildingSettings GetBuildingSettings() => building.buildingSettings;

	private Building building;
	/// <summary>
	/// Once Setup has run this is the same object as building.buildingSettings, since Setup passes
	/// that object to SetBuildingSettings; OnApply writes through it.
	/// </summary>
	private BuildingSettings settings;

	/// <summary>
	/// Live cells in row-major order: index = row * horizontalSize + column, with row 0 as the top
	/// floor.
	/// </summary>
	private List<WorldEditorCell> cells;
	private List<WorldEditorCharacterView> characters;
	/// <summary>
	/// Unlike cells and characters, Setup never reassigns this list, so Clear must empty it before
	/// each rebuild or old entries would stay alongside the new ones.
	/// </summary>
	private List<GameObject> decor = new List<GameObject>();

	public void ToggleExpandButtons(bool toggle)
	{
		for (var i = 0; i < expandButtons.Length; i++)
			expandButtons[i].SetActive(toggle);
		// Showing all eight would also expose shrink buttons whose limits are not met, so the
		// check hides those again.
		if (toggle)
			CheckExpandButtons();	
	}

	public void OnApply()
	{
		settings.nameKey = nameKey.GetValue();
		settings.fraction = fraction.GetValue();
		// A field that does not parse, including an empty one, stores 0 rather than keeping the
		// old value.
		settings.initialElectricity = int.TryParse(initialElectricity.GetValue(), out var electricity) ? electricity : 0;
		settings.ai.AIDailyIncome = int.TryParse(aiDailyIncome.GetValue(), out var dailyIncome) ? dailyIncome : 0;
		settings.ai.AIDefenceCount = int.TryParse(aiDefenceCount.GetValue(), out var defenceCount) ? defenceCount : 0;
		settings.ai.AIDropChance = int.TryParse(aiDropChance.GetValue(), out var dropChance) ? dropChance : 0;
		settings.ai.AIMinAttackCount = int.TryParse(aiMinAttackCount.GetValue(), out var minAttackCount) ? minAttackCount : 0;
		settings.ai.AIMaxAttackCount = int.TryParse(aiMaxAttackCount.GetValue(), out var maxAttackCount) ? maxAttackCount : 0;
		settings.ai.AIAttackTimeLimit = float.TryParse(aiAttackTimeLimit.GetValue(), out var attackTimeLimit) ? attackTimeLimit : 0;
	}

	public void PlaceExpandButtons()
	{
		// Spacing matches Setup: floors are 0.42 apart and columns are 0.4 wide, so half a column
		// is 0.2. For horizontalSize 4 the side buttons sit at x = ±(4+1)*0.2 = ±1.0, just past
		// the outer cell centres at ±0.6.
		expandButtons[0].transform.localPosition = Vector3.up * (building.buildingSettings.upperFloors * 0.42f) - Vector3.right * 0.1f;
		
		expandButtons[1].transform.localPosition =
			Vector3.right * (building.buildingSettings.horizontalSize + 1) * 0.2f + Vector3.up * 0.01f;
		
		// Bottom buttons go under the floors below the origin: with verticalSize 3 and upperFloors
		// 2, y = -(1*0.42 + 0.3) = -0.72.
		expandButtons[2].transform.localPosition = Vector3.down * ((building.buildingSettings.verticalSize - building.buildingSettings.upperFloors) * 0.42f + 0.3f) - Vector3.right * 0.1f;
		
		expandButtons[3].transform.localPosition =
			Vector3.left * (building.buildingSettings.horizontalSize + 1) * 0.2f + Vector3.up * 0.01f;

		
		// Buttons 4–7 repeat the positions of 0–3, shifted 0.1 to the right at the top and bottom
		// and 0.2 higher at the sides, so each pair sits side by side.
		expandButtons[4].transform.localPosition = Vector3.up * (building.buildingSettings.upperFloors * 0.42f) + Vector3.right * 0.1f;
		
		expandButtons[5].transform.localPosition =
			Vector3.right * (building.buildingSettings.horizontalSize + 1) * 0.2f + Vector3.up * 0.21f;
		
		expandButtons[6].transform.localPosition = Vector3.down * ((building.buildingSettings.verticalSize - building.buildingSettings.upperFloors) * 0.42f + 0.3f) + Vector3.right * 0.1f;
		
		expandButtons[7].transform.localPosition =
			Vector3.left * (building.buildingSettings.horizontalSize + 1) * 0.2f + Vector3.up * 0.21f;

		CheckExpandButtons();
	}

	/// <summary>
	/// Shrink buttons are shown only while the result would keep at least one upper floor, at least
	/// three columns, and no fewer floors than upper floors.
	/// </summary>
	public void CheckExpandButtons()
	{
		expandButtons[4].SetActive(building.buildingSettings.upperFloors > 1);
		expandButtons[5].SetActive(building.buildingSettings.horizontalSize > 3);
		expandButtons[6].SetActive(building.buildingSettings.verticalSize > building.buildingSettings.upperFloors);
		expandButtons[7].SetActive(building.buildingSettings.horizontalSize > 3);
	}
		
	/// <summary>
	/// Expects the previous cells and characters to have been destroyed by Clear; it allocates new
	/// cell and character lists and does not touch old objects.
	/// </summary>
	public void Setup(Building data)
	{
		building = data;
		building.buildingView = gameObject;
		var cellNum = 0;
		characters = new List<WorldEditorCharacterView>();
		cells = new List<WorldEditorCell>();
		var iterPos = Vector3.zero;
		var prevCell = (WorldEditorCell) null;
		for (var i = 0; i < building.buildingSettings.verticalSize; i++)
		{
			prevCell = null;
			for (var j = 0; j < building.buildingSettings.horizontalSize; j++)
			{
				// Rows with an index below upperFloors sit above the view's origin. Example with
				// horizontalSize 4 and upperFloors 2: columns get x -0.6, -0.2, 0.2, 0.6, and rows
				// 0, 1, 2 get y 0.62, 0.2, -0.22.
				iterPos = transform.position +
				          new Vector3(-building.buildingSettings.horizontalSize * 0.5f * 0.4f + 0.2f,
					          (building.buildingSettings.upperFloors - i - 1) * 0.42000002f + 0.2f, 0f) +
				          Vector3.right * 0.4f * j;

				var cell = CellFactory.CreateCell<WorldEditorCell>(Database<CellSettings>.GetInstance().GetItem("ground_cell"), building, cellNum, iterPos);

				// Neighbour slots are 0 above, 1 right, 2 below, 3 left.
				if (prevCell != null)
					prevCell.neighbours[1] = cell;

				// The first cell of a row has no left neighbour, because prevCell is reset at the
				// start of each row.
				cell.neighbours[3] = prevCell;
				prevCell = cell;
					
				cells.Add(prevCell);

				// The cell one row up is horizontalSize entries back in the row-major list, and
				// the link is set in both directions.
				if (i > 0)
				{
					cells[cellNum - building.buildingSettings.horizontalSize].neighbours[2] = prevCell;
					prevCell.neighbours[0] = cells[cellNum - building.buildingSettings.horizontalSize];
				}
					
				cellNum++;
			}
		}

		// The layout holds one entry per cell. A room's first cell is typed RoomCell, and its
		// roomData entry, taken in order of appearance, gives how many consecutive cells it spans.
		var layout = building.layoutData;
		var roomIndex = 0;
		for (var i = 0; i < cells.Count; i++)
		{
			if (layout.cellSettings[i].cellType == typeof(RoomCell))
			{
				cells[i].SetCellType(layout.roomData[roomIndex]);

				// The room's remaining cells get the plain room_cell settings, and the outer index
				// jumps past them so their layout entries are not read again.
				for (int j = 1; j < layout.roomData[roomIndex].size; j++)
				{
					cells[i + j].SetCellType(Database<CellSettings>.GetInstance().GetItem("room_cell"));
				}

				i += layout.roomData[roomIndex].size - 1;
				roomIndex++;
			}
			else
			{
				cells[i].SetCellType(layout.cellSettings[i]);
			}
		}

		PlaceExpandButtons();
		SetBuildingSettings(building.buildingSettings);
			
		// Places the stats panel below the lowest floor, 0.06 lower than the bottom expand
		// buttons.
		statsView.transform.localPosition = Vector3.zero + Vector3.down * ((building.buildingSettings.verticalSize - building.buildingSettings.upperFloors) * 0.42f + 0.36f);

		// The decor id, position and flip lists are parallel and indexed together; sortingOrder j
		// draws later entries above earlier ones.
		for (int j = 0; j < building.buildingSettings.decor.decorId.Count; j++)
		{
			var dec = GameobjectHelpers.AttachNamedSprite(gameObject, building.buildingSettings.decor.decorId[j]);
			dec.transform.localPosition = building.buildingSettings.decor.decorPos[j];
			dec.GetComponent<SpriteRenderer>().sortingLayerName = "Foreground";
			dec.GetComponent<SpriteRenderer>().flipX = building.buildingSettings.decor.decorFlip[j];
			dec.GetComponent<SpriteRenderer>().sortingOrder = j;
			decor.Add(dec);
		}
			
		// The position overload keeps each saved local position and passes -1 as the cell id.
		for (var j = 0; j < building.buildingSettings.characters.charData.Count; j++)
		{
			PlaceCharacter(building.buildingSettings.characters.charPositions[j], building.buildingSettings.characters.charData[j]);
		}
	}

	/// <summary>
	/// Each field gets OnApply as its callback, so a change to any field writes every field back to
	/// this same settings object.
	/// </summary>
	public void SetBuildingSettings(BuildingSettings buildingSettings)
	{
		settings = buildingSettings;
		nameKey.Setup("nameKey", settings.nameKey, OnApply);
		fraction.Setup(settings.fraction, OnApply);
		initialElectricity.Setup("initialElectricity", settings.initialElectricity.ToString(), OnApply);
		aiDailyIncome.Setup("aiDailyIncome", settings.ai.AIDailyIncome.ToString(), OnApply);
		aiDefenceCount.Setup("aiDefenceCount", settings.ai.AIDefenceCount.ToString(), OnApply);
		aiDropChance.Setup("aiDropChance", settings.ai.AIDropChance.ToString(), OnApply);
		aiMinAttackCount.Setup("aiMinAttackCount", settings.ai.AIMinAttackCount.ToString(), OnApply);
		aiMaxAttackCount.Setup("aiMaxAttackCount", settings.ai.AIMaxAttackCount.ToString(), OnApply);
		aiAttackTimeLimit.Setup("aiAttackTimeLimit", settings.ai.AIAttackTimeLimit.ToString(), OnApply);
	}
		
	/// <summary>
	/// Destroys the cells, characters and decor this view created and empties the lists; cells
	/// stays empty until Setup runs again.
	/// </summary>
	public void Clear()
	{
		foreach (var cell in cells) 
			Destroy(cell.gameObject);

		cells.Clear();
			
		foreach (var ch in characters) 
			Destroy(ch.gameObject);

		characters.Clear();

		foreach (var dec in decor) 
			Destroy(dec);
		
		decor.Clear();
	}

	/// <summary>
	/// dir 0–3 adds a row on top, a column on the right, a row at the bottom or a column on the
	/// left, and 4–7 removes the same. The snapshot comes first so edits held in live cells and
	/// characters are saved before the view is destroyed and rebuilt from the settings.
	/// </summary>
	public void Expand(int dir)
	{
		GetSnapshot();
		int pos;
		switch (dir)
		{
			case 0:
				// A new top row sits above the origin, so upperFloors grows along with
				// verticalSize.
				building.buildingSettings.upperFloors += 1;
				building.buildingSettings.verticalSize += 1;
				for (int i = 0; i < building.buildingSettings.horizontalSize; i++)
				{
					building.layoutData.cellSettings.Insert(0, Database<CellSettings>.GetInstance().GetItem("ground_cell"));
				}

				break;
			
			case 1:
				building.buildingSettings.horizontalSize += 1;
				for (int i = 0; i < building.buildingSettings.verticalSize; i++)
				{
					// Uses the new width to find the last slot of each row. When the width goes
					// from 3 to 4, inserts land at 3, 7 and 11, which allows for the rows already
					// widened.
					pos = (i + 1) * building.buildingSettings.horizontalSize - 1;
					building.layoutData.cellSettings.Insert(pos, Database<CellSettings>.GetInstance().GetItem("ground_cell"));
				}

				break;
			
			case 2:
				building.buildingSettings.verticalSize += 1;
				for (int i = 0; i < building.buildingSettings.horizontalSize; i++)
				{
					building.layoutData.cellSettings.Add(Database<CellSettings>.GetInstance().GetItem("ground_cell"));
				}

				break;
			
			case 3:
				building.buildingSettings.horizontalSize += 1;
				for (int i = 0; i < building.buildingSettings.verticalSize; i++)
				{
					// The start of each row in the widened list; with a new width of 4, inserts
					// land at 0, 4 and 8.
					pos = i * building.buildingSettings.horizontalSize;
					building.layoutData.cellSettings.Insert(pos, Database<CellSettings>.GetInstance().GetItem("ground_cell"));
				}
				break;
			
			case 4:
				building.buildingSettings.upperFloors -= 1;
				building.buildingSettings.verticalSize -= 1;
				for (int i = 0; i < building.buildingSettings.horizontalSize; i++)
				{
					// Always takes the current first entry. A room found here is the first in
					// roomData, so index 0 is removed from both lists, and i advances by the extra
					// cells the room covered.
					pos = 0;
					if (building.layoutData.cellSettings[pos].cellType == typeof(RoomCell))
					{
						var roomDataId = 0;
						for (int j = 1; j < building.layoutData.roomData[roomDataId].size; j++)
						{
							building.layoutData.cellSettings.RemoveAt(1);
							i++;
						}
						building.layoutData.cellSettings.RemoveAt(pos);
						building.layoutData.roomData.RemoveAt(roomDataId);
					}
					else
					{
						building.layoutData.cellSettings.RemoveAt(pos);					
					}
				}
				break;
			
			case 5:
				building.buildingSettings.horizontalSize -= 1;
				for (int i = 0; i < building.buildingSettings.verticalSize; i++)
				{
					// The width is already reduced, so (i + 1) * horizontalSize is row i's old
					// last cell after earlier rows each lost one entry: going from width 4 to 3
					// gives 3, then 6, then 9.
					pos = (i + 1) * building.buildingSettings.horizontalSize;
					if (building.layoutData.cellSettings[pos].cellType == typeof(RoomCell))
					{
						// The room is looked up before anything is removed, while entries still
						// line up with roomData; the size - 1 entries before pos become ground
						// cells.
						var roomDataId = GetRoomId(pos);
						for (int j = 1; j < building.layoutData.roomData[roomDataId].size; j++)
						{
							building.layoutData.cellSettings[pos - j] =
								Database<CellSettings>.GetInstance().GetItem("ground_cell");
						}

						building.layoutData.cellSettings.RemoveAt(pos);
						building.layoutData.roomData.RemoveAt(roomDataId);
					}
					else
					{
						building.layoutData.cellSettings.RemoveAt(pos);					
					}
				}
				break;
			
			case 6:
				building.buildingSettings.verticalSize -= 1;
				for (int i = 0; i < building.buildingSettings.horizontalSize; i++)
				{
					// Always the current last entry. A room found there is the last in roomData,
					// its size - 1 preceding entries are removed, and i advances to match.
					pos = building.layoutData.cellSettings.Count - 1;
					if (building.layoutData.cellSettings[pos].cellType == typeof(RoomCell))
					{
						var roomDataId = building.layoutData.roomData.Count - 1;
						for (int j = 1; j < building.layoutData.roomData[roomDataId].size; j++)
						{
							building.layoutData.cellSettings.RemoveAt(building.layoutData.cellSettings.Count - 2);
							i++;
						}
						building.layoutData.cellSettings.RemoveAt(building.layoutData.cellSettings.Count - 1);
						building.layoutData.roomData.RemoveAt(roomDataId);
					}
					else
					{
						building.layoutData.cellSettings.RemoveAt(pos);					
					}
				}
				break;
			
			
			case 7:
				// Rows are walked from bottom to top, so each removal only shifts entries after it
				// and leaves the rows still to visit in place. The width shrinks only after the
				// loop because pos uses the old width: width 4 with 3 rows gives 8, 4, 0.
				for (int i = 0; i < building.buildingSettings.verticalSize; i++)
				{
					pos = (building.buildingSettings.verticalSize - i - 1) * building.buildingSettings.horizontalSize;
					if (building.layoutData.cellSettings[pos].cellType == typeof(RoomCell))
					{
						// The size - 1 entries after pos are set to ground cells before the room's
						// first entry is removed.
						var roomDataId = GetRoomId(pos);
						for (int j = 1; j < building.layoutData.roomData[roomDataId].size; j++)
						{
							building.layoutData.cellSettings[pos + j] =
								Database<CellSettings>.GetInstance().GetItem("ground_cell");
						}

						building.layoutData.cellSettings.RemoveAt(pos);
						building.layoutData.roomData.RemoveAt(roomDataId);
					}
					else
					{
						building.layoutData.cellSettings.RemoveAt(pos);					
					}
				}

				building.buildingSettings.horizontalSize -= 1;
				break;
		}

		// The rebuild reads the edited settings, which also repositions and rechecks the expand
		// buttons.
		Clear();
		Setup(building);
	}

	/// <summary>
	/// Walks the list from the start, jumps over each room's span and counts rooms, and returns the
	/// index of the room whose span reaches cellId. Example: ground, room of size 2 at 1, ground at
	/// 3, room of size 3 at 4; for cellId 5, room 0 ends at 2, and room 1 ends at 6 ≥ 5, giving 1.
	/// It logs an error and returns -1 when the entry is not RoomCell-typed or no span reaches it.
	/// </summary>
	private int GetRoomId(int cellId)
	{
		if (building.layoutData.cellSettings[cellId].cellType == typeof(RoomCell))
		{
			var roomId = 0;
			for (int i = 0; i <= cellId; i++)
			{
				if (building.layoutData.cellSettings[i].cellType == typeof(RoomCell))
				{
					i += building.layoutData.roomData[roomId].size - 1;
					if (i >= cellId)
					{
						return roomId;
					}
					roomId++;
				}	
			}

			Debug.LogError("Never encountered roomId" + cellId);
			return -1;
		}
		Debug.LogError("There is no roomId, this is not room cell" + cellId);
		return -1;
		
	}

	/// <summary>
	/// Takes the snapshot before Clear so live edits survive the rebuild.
	/// </summary>
	public void ReloadView()
	{
		GetSnapshot();
		Clear();
		Setup(building);
	}
	
	
	/// <summary>
	/// Rebuilds the flat layout from the live cells. A cell holding RoomData adds that data to
	/// roomData plus one room_cell entry per cell of its size and skips the following cells; any
	/// other cell adds its data as CellSettings, giving the shape Setup reads.
	/// </summary>
	public BuildingLayoutData GetLayoutData()
	{
		var layoutData = new BuildingLayoutData();
		for (var i = 0; i < cells.Count; i++)
		{
			var cell = cells[i];
			if (cell.GetCellData() is RoomData)
			{
				layoutData.roomData.Add(cell.GetCellData() as RoomData);
				layoutData.cellSettings.Add(Database<CellSettings>.GetInstance().GetItem("room_cell"));
				for (int j = 1; j < (cell.GetCellData() as RoomData).size; j++)
				{
					i++;
					layoutData.cellSettings.Add(Database<CellSettings>.GetInstance().GetItem("room_cell"));
				}
				
			}
			else
				layoutData.cellSettings.Add(cell.GetCellData() as CellSettings);
		}

		return layoutData;
	}

	/// <summary>
	/// Parallel lists with one entry per live character view, in list order.
	/// </summary>
	public BuildingCharacterData GetCharacterData()
	{
		var data = new BuildingCharacterData();
		foreach (var character in characters)
		{
			data.charData.Add(character.data);
			data.charPositions.Add(character.transform.localPosition);
			data.charAssignments.Add(character.assignmentCell);
		}
		
		return data;
	}

	/// <summary>
	/// Writes the live layout and characters into the building's settings and returns that same
	/// object; methods that rebuild the view call it first.
	/// </summary>
	public BuildingSettings GetSnapshot()
	{
		building.buildingSettings.layout = GetLayoutData();
		building.buildingSettings.characters = GetCharacterData();
		return building.buildingSettings;
	}
		
	/// <summary>
	/// The character gets a new instance from the preset, a randomized x on the cell, and the
	/// cell's id as its assignment.
	/// </summary>
	public void PlaceCharacter(WorldEditorCell cell, CharacterData data)
	{
		var ch = Instantiate(characterViewPrefab);
		ch.transform.parent = transform;
		ch.transform.position = cell.CharacterPositionXRandomized();
		ch.GetComponent<WorldEditorCharacterView>().Setup(data.CreateInstanceFromPreset(), building, cell.id);
		characters.Add(ch.GetComponent<WorldEditorCharacterView>());
	}
		
	public void PlaceCharacter(Vector3 pos, CharacterData data)
	{
		var ch = Instantiate(characterViewPrefab);
		// Setting the parent first makes the localPosition below relative to this building view.
		ch.transform.parent = transform;
		ch.transform.localPosition = pos;
		ch.GetComponent<WorldEditorCharacterView>().Setup(data, building, -1);
		characters.Add(ch.GetComponent<WorldEditorCharacterView>());
	}
		
	public void RemoveCharacter(WorldEditorCharacterView characterPreview)
	{
		// Removed from the list so later snapshots leave it out.
		characters.Remove(characterPreview);
		Destroy(characterPreview.gameObject);
	}
		
	/// <summary>
	/// Appends to the decor lists after a snapshot, then rebuilds, so Setup creates the new sprite
	/// with the highest sorting order.
	/// </summary>
	public void PlaceDecor(Vector3 pos, string spriteKey, bool flip)
	{
		GetSnapshot();
		building.buildingSettings.decor.decorId.Add(spriteKey);
		building.buildingSettings.decor.decorPos.Add(pos);
		building.buildingSettings.decor.decorFlip.Add(flip);
		Clear();
		Setup(building);
		WorldEditorDecorSortingBar.Instance.UpdateView();
	}

	private void Update()
	{
		// Runs every frame and highlights the panel background while the layout reports this view
		// as the building at the camera's position.
		statsViewBack.color = WorldEditor.Instance.layout.GetBuildingView(Camera.main.transform.position) == this.gameObject ? highlightedColor : normalColor;
	}

	public void OnSaveClicked()
	{
		// The building is saved under the name entered in the prompt, which starts empty.
		UIManager.Instance.ToggleWindow<TextInputPromptWindow>().SetupPrompt("Enter building name", (s) =>
		{
			WorldEditor.Instance.layout.SaveBuildingData(s, building);
		}, string.Empty);
	}

	public void OnRemoveClicked()
	{
		SelectionManager.ResetCurrentSelection();
		WorldEditor.Instance.layout.RemoveBuilding(building);
	}
}
