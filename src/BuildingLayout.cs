/*
 * Holds a building's grid of cells and its rooms, and answers layout queries for the rest of the
 * game. Init builds the grid from the building settings and saved layout, links neighbours, places
 * saved rooms and refreshes connections. GetCurrentBuildingLayoutData writes the layout back in
 * the same order Init reads it. Rooms placed through TryPlaceRoom join rooms and selectables,
 * while roomBase is filled separately by AddRoom and RemoveRoom and backs the typed room queries.
 * Path queries search through walkable cell neighbours, and the nearest-room finders compare the
 * resulting path lengths.
 */
using Torretix.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BuildingLayout
{
    public const float FLOOR_OFFSET = 0.02f;

    /// <summary>
    /// Supplies grid sizes, floor count, fraction and saved data. Only the Building constructor
    /// sets it, so members that read it need that constructor.
    /// </summary>
    private Building building;

    /// <summary>
    /// Flat row-major grid, where index = row * horizontalSize + column and row 0 is the topmost.
    /// Init gives each cell an id equal to its index, and TryPlaceRoom uses cell.id as an index on
    /// that basis.
    /// </summary>
    public List<Cell> cells;
    public List<Room> rooms;
    public List<Selectable> selectables;
    /// <summary>
    /// Rooms are grouped by exact runtime type, so a query for a base type does not see subclasses.
    /// A list stays in place, possibly empty, after RemoveRoom.
    /// </summary>
    public Dictionary<Type, List<RoomBehaviour>> roomBase;
    public List<CollectorCell> collectors;

    /// <summary>
    /// True only while Init runs, and reported through IsImmediateModeActive.
    /// </summary>
    bool isImmediateModeActive = false;

    /// <summary>
    /// Index into cells of the entrance cell; it has a meaningful value only after Init.
    /// </summary>
    int entranceCellId;

    public BuildingLayout()
    {
        cells = new List<Cell>();
        rooms = new List<Room>();
        selectables = new List<Selectable>();
        roomBase = new Dictionary<Type, List<RoomBehaviour>>();
        collectors = new List<CollectorCell>();
    }

    public BuildingLayout(Building data)
    {
        building = data;
        cells = new List<Cell>();
        rooms = new List<Room>();
        selectables = new List<Selectable>();
        roomBase = new Dictionary<Type, List<RoomBehaviour>>();
        collectors = new List<CollectorCell>();
    }

    /// <summary>
    /// Produces one cellSettings entry per cell and one roomData entry per room, both in cell
    /// order. For a room, the first cell's settings are repeated once for each of its cells.
    /// </summary>
    public BuildingLayoutData GetCurrentBuildingLayoutData()
    {
        BuildingLayoutData data = new BuildingLayoutData();

        for (int i = 0; i < cells.Count; i++)
        {
            Cell cell = cells[i];

            if (cell is RoomCell)
            {
                RoomData roomD = (cell as RoomCell).GetRoom().GetRoomData();
                data.roomData.Add(roomD);
                data.cellSettings.Add(cell.settings);

                // Skips the room's remaining cells. For example, a size-3 room starting at index 4
                // adds one roomData entry and three settings entries, and scanning resumes at 7;
                // Init relies on this when it replays roomData.
                for (int j = 1; j < roomD.size; j++)
                {
                    i++;
                    data.cellSettings.Add(cell.settings);
                }
            }
            else
            {
                data.cellSettings.Add(cell.settings);
            }
        }

        return data;
    }

    /// <summary>
    /// Returns the first walkable cell in grid order, which is the topmost-leftmost one, or null
    /// when there is none.
    /// </summary>
    public Cell GetFirstCell()
    {
        foreach (var cell in cells)
        {
            if (cell is WalkableCell)
            {
                return cell;
            }
        }

        return null;
    }

    public int GetFraction()
    {
        return building.fraction;
    }

    /// <summary>
    /// Keys by room.GetType(), so two subclasses of a common base land in separate lists. Adding
    /// the same instance twice keeps both entries.
    /// </summary>
    public void AddRoom(RoomBehaviour room)
    {
        if (roomBase.ContainsKey(room.GetType()))
        {
            roomBase[room.GetType()].Add(room);
        }
        else
        {
            List<RoomBehaviour> list = new List<RoomBehaviour>();
            list.Add(room);
            roomBase.Add(room.GetType(), list);
        }
    }

    /// <summary>
    /// Counts rooms registered under exactly typeof(T), and gives 0 when that type was never added.
    /// </summary>
    public int GetRoomCount<T>() where T : class
    {
        return roomBase.ContainsKey(typeof(T)) ? roomBase[typeof(T)].Count : 0;
    }

    /// <summary>
    /// Returns a new list, so callers can change it without touching roomBase. The list is empty
    /// when the type was never registered.
    /// </summary>
    public List<T> GetRooms<T>() where T : class
    {
        List<T> items = new List<T>();
        if (roomBase.ContainsKey(typeof(T)))
        {
            foreach (var item in roomBase[typeof(T)])
            {
                items.Add(item as T);
            }
        }

        return items;
    }

    public int GetRoomsCount<T>()
    {
        if (roomBase.ContainsKey(typeof(T)))
        {
            return roomBase[typeof(T)].Count;
        }
        return 0;
    }

    /// <summary>
    /// Only the list for the exact runtime type is searched. An instance missing from a known
    /// type's list is ignored, and an unknown type only logs a warning.
    /// </summary>
    public void RemoveRoom(RoomBehaviour room)
    {
        if (roomBase.ContainsKey(room.GetType()))
        {
            roomBase[room.GetType()].Remove(room);
        }
        else
        {
            Debug.LogWarning("[BuildingLayout] RemoveRoom() no such room type: " + room.GetType());
        }
    }

    /// <summary>
    /// Gives null if the cell at entranceCellId is not an EntranceCell, and depends on Init having
    /// set that index.
    /// </summary>
    public EntranceCell GetEntranceCell()
    {
        return cells[entranceCellId] as EntranceCell;
    }

    public GarageRoom GetGarageRoom()
    {
        // Returns the first garage registered. The list may exist but be empty after RemoveRoom,
        // and then null is returned.
        return roomBase.ContainsKey(typeof(GarageRoom)) && roomBase[typeof(GarageRoom)].Count > 0 ? roomBase[typeof(GarageRoom)][0] as GarageRoom : null;
    }

    public bool IsImmediateModeActive()
    {
        return isImmediateModeActive;
    }

    public int GetHorizontalSize()
    {
        return building.buildingSettings.horizontalSize;
    }

    public int GetVerticalSize()
    {
        return building.buildingSettings.verticalSize;
    }

    /// <summary>
    /// Rows are counted from the top, so the first upperFloors rows are upper floors. With
    /// horizontalSize 5 and upperFloors 2, id 7 is row 1 and gives true, while id 12 is row 2 and
    /// gives false.
    /// </summary>
    public bool IsInUpperFloor(int id)
    {
        return building.buildingSettings.upperFloors > id / building.buildingSettings.horizontalSize;
    }

    /// <summary>
    /// True only for row upperFloors - 1, the row Init places at pos.y + 0.2; the rows after it sit
    /// below pos.
    /// </summary>
    public bool InInFirstFloor(int id)
    {
        var floor = id / building.buildingSettings.horizontalSize;
        return floor == building.buildingSettings.upperFloors - 1;
    }
    /// <summary>
    /// Lights every horizontal run of buildable cells that is at least roomSize long, one row at a
    /// time. The scan starts at the second row, so row 0 is never highlighted. A run ends at an
    /// ineligible cell or at the row's end, so runs never wrap to the next row.
    /// </summary>
    public void HighlightFreeRooms(int roomSize)
    {
        int freeCells = 0;
        for (int i = building.buildingSettings.horizontalSize; i < cells.Count; i += building.buildingSettings.horizontalSize)
        {
            for (int j = 0; j < building.buildingSettings.horizontalSize; j++)
            {
                // Eligible cells only extend the run. The reset below runs only after an
                // ineligible cell.
                if (EligableFoBuilding(cells[i + j]))
                {
                    freeCells++;
                    continue;
                }
                else
                {
                    // Lights the run that just ended, walking back from the cell before j. For
                    // example, with roomSize 2 and a row E E E X E, the run of 3 ends at j = 3 and
                    // columns 2, 1 and 0 are lit.
                    if (freeCells >= roomSize)
                    {
                        for (int k = 0; k < freeCells; k++)
                        {
                            IHighlightable cell = cells[i + j - (k + 1)] as IHighlightable;
                            if (cell != null)
                            {
                                cell.Highlight();
                            }
                        }
                    }
                }
                freeCells = 0;
            }

            // A run that reaches the row's end has no ineligible cell to close it, so it is
            // handled here. In the example above, the final single E stays dark.
            if (freeCells >= roomSize)
            {
                for (int k = 0; k < freeCells; k++)
                {
                    IHighlightable cell = cells[i + building.buildingSettings.horizontalSize - (k + 1)] as IHighlightable;

                    if (cell != null)
                    {
                        cell.Highlight();
                    }
                }
            }

            freeCells = 0;
        }
    }

    /// <summary>
    /// Clears the highlight on every highlightable cell, not only on the cells HighlightFreeRooms
    /// lit.
    /// </summary>
    public void DehighlightFreeRooms()
    {
        foreach (var cell in cells)
        {
            if (cell is IHighlightable)
            {
                (cell as IHighlightable).Dehighlight();
            }
        }
    }

    /// <summary>
    /// Tries to fit a room of room.size cells on the clicked cell's row and takes the first window
    /// that works. Returns the new Room, or null when the clicked cell is not buildable or no
    /// window fits.
    /// </summary>
    public Room TryPlaceRoom(Cell cell, RoomData room, bool immediate = false, bool clone = true)
    {
        if (EligableFoBuilding(cell))
        {
            List<Cell> cellsToUpdate = new List<Cell>();
            // Offset i shifts the window left, so the clicked cell is first tried as the room's
            // leftmost cell. For size 3 at id 12, the windows are 12-14, then 11-13, then 10-12.
            for (int i = 0; i < room.size; i++)
            {
                cellsToUpdate.Clear();
                for (var j = 0; j < room.size; j++)
                {
                    int targetID = cell.id + j - i;

                    // Each target cell must exist, share the clicked cell's row (integer division
                    // by horizontalSize) and be buildable.
                    if (targetID >= 0 && targetID < cells.Count && ((targetID / building.buildingSettings.horizontalSize) == (cell.id / building.buildingSettings.horizontalSize)) &&
                        EligableFoBuilding(cells[targetID]))
                    {
                        cellsToUpdate.Add(cells[targetID]);
                    }
                }

                // Only a full window is used. A partial window is dropped by the Clear at the top
                // of the next pass.
                if (cellsToUpdate.Count == room.size)
                {
                    List<RoomCell> updatedCells = new List<RoomCell>();
                    foreach (Cell freeCell in cellsToUpdate)
                    {
                        // Vertical links are cut on both sides, and the neighbour's connection is
                        // refreshed, before the cell is replaced, so no neighbour keeps pointing
                        // at it.
                        if (freeCell.topNeighbour && freeCell.topNeighbour.bottomNeighbour)
                        {
                            freeCell.topNeighbour.bottomNeighbour = null;
                            freeCell.topNeighbour.UpdateConnection();
                            freeCell.topNeighbour = null;
                        }

                        if (freeCell.bottomNeighbour && freeCell.bottomNeighbour.topNeighbour)
                        {
                            freeCell.bottomNeighbour.topNeighbour = null;
                            freeCell.bottomNeighbour.UpdateConnection();
                            freeCell.bottomNeighbour = null;
                        }

                        // Each cell becomes a RoomCell with the room_cell settings.
                        RoomCell newRoomCell = CellFactory.UpgradeCell<RoomCell>(freeCell, Database<CellSettings>.GetInstance().GetItem("room_cell"), false);
                        updatedCells.Add(newRoomCell);
                    }
                    // The room is placed midway between the first and last cells of the window.
                    // The RoomData is cloned unless clone is false, so by default the caller's
                    // object is not bound to the room.
                    Room rm = CellFactory.CreateRoom(building, (updatedCells[room.size - 1].transform.position + updatedCells[0].transform.position) * 0.5f,
                     clone ? (room.Clone() as RoomData) : room, updatedCells, immediate);
                    rooms.Add(rm);
                    selectables.Add(rm.GetComponent<Selectable>());

                    return rm;
                }
            }
        }
        return null;
    }

    public void AddCollectorCell(CollectorCell c)
    {
        collectors.Add(c);
    }

    /// <summary>
    /// Linear scan that returns the first cell whose ContainsPoint accepts the position, or null.
    /// </summary>
    public Cell FindCellByPosition(Vector3 position)
    {
        foreach (var item in cells)
        {
            if (item.ContainsPoint(position))
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Picks the usable room with the fewest path points from currentCell. An unreachable room
    /// gives an empty path of length 0 and is skipped.
    /// </summary>
    public Room GetClosestRoomOfType<T>(Cell currentCell, Employee employee) where T : UnityEngine.Component
    {
        int resultLength = 0;
        Room result = null;
        foreach (var room in rooms)
        {
            // Considers only rooms that have a T component, for which IsBuilding() is false and
            // HasNotPreassignedSpace() is true.
            if (room.GetComponent<T>() != null && !room.IsBuilding() && room.HasNotPreassignedSpace())
            {
                int candidate = GetPath(currentCell, room.GetSpace(employee)).Count;
                // The strict less-than keeps the earlier room, in rooms order, when two paths tie.
                if (candidate > 0 && (candidate < resultLength || result == null))
                {
                    resultLength = candidate;
                    result = room;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Turns the cell route from BuildPath into character positions. A failed search logs which end
    /// was null and returns an empty list, so callers treat Count 0 as unreachable. A start equal
    /// to the target gives one point.
    /// </summary>
    public List<Vector3> GetPath(Cell startNode, Cell targetNode)
    {
        List<Vector3> path = new List<Vector3>();
        List<Cell> pathBuilder = BuildPath(startNode, targetNode, new List<Cell>(), new List<Cell>());

        if (pathBuilder == null)
        {
            if (startNode == null) Debug.LogWarningFormat("[BuildingLayout] GetPath)() no path here. startNode == null");
            if (targetNode == null) Debug.LogWarningFormat("[BuildingLayout] GetPath() no path here. targetNode == null");
            if (startNode != null && targetNode != null) Debug.LogWarningFormat("[BuildingLayout] no path from {0} to {1}, smth went wrong", startNode.id, targetNode.id);
            return path;
        }

        // follow ladder
        for (int i = 0; i < pathBuilder.Count; i++)
        {
            // When a ladder is followed by a cell at a clearly different height (more than 0.1
            // apart in y), both the ladder's position and the next cell's position are added at
            // this step.
            if (pathBuilder[i] is LadderCell && pathBuilder.Count > i + 1)
            {
                if (Mathf.Abs(pathBuilder[i].transform.position.y - pathBuilder[i + 1].transform.position.y) > 0.1f)
                {
                    path.Add(pathBuilder[i].CharacterPosition());
                    path.Add(pathBuilder[i + 1].CharacterPosition());
                    continue;
                }
            }

            path.Add(pathBuilder[i].CharacterPosition());
        }
        return path;
    }

    /// <summary>
    /// Rebuilds cells from scratch and then applies the saved layout. It must run before
    /// GetEntranceCell and any other cell query. The steps run in order: create and link the grid,
    /// upgrade cell types, prune vertical links, place rooms, then refresh connections.
    /// </summary>
    public void Init(Vector3 pos)
    {
        isImmediateModeActive = true;

        int id = 0;
        cells = new List<Cell>();
        Vector3 cellPos;
        Cell prev = null;
        var layout = building.layoutData;

        // Takes an initial entrance index from the building settings' layout. The saved-layout
        // pass below overwrites it if that layout has an entrance.
        for (int i = 0; i < building.buildingSettings.layout.cellSettings.Count; i++)
        {
            if (building.buildingSettings.layout.cellSettings[i].cellType == typeof(EntranceCell))
            {
                entranceCellId = i;
                break;
            }
        }

        CellSettings groundSettings = Database<CellSettings>.GetInstance().GetItem("ground_cell");

        for (int i = 0; i < building.buildingSettings.verticalSize; i++)
        {
            // Cells are 0.4 wide and centred on pos.x; with horizontalSize 5 the centres are at
            // -0.8, -0.4, 0, 0.4 and 0.8. Rows are about 0.42 apart and move down as i rises, and
            // row upperFloors - 1 sits at pos.y + 0.2.
            cellPos = pos + new Vector3(-building.buildingSettings.horizontalSize * 0.5f * 0.4f + 0.2f,
                (building.buildingSettings.upperFloors - i - 1) * 0.42000002f + 0.2f, 0);

            var create = CellFactory.CreateCell<GroundCell>(groundSettings, building, id, cellPos);
            // prev restarts at each row's first cell, so the end of one row is never linked to the
            // start of the next.
            prev = create;
            cells.Add(prev);
            // Neighbour slots are 0 for the cell above, 1 for right, 2 for below and 3 for left.
            // The cell one row up is horizontalSize ids back.
            if (i > 0)
            {
                cells[id - building.buildingSettings.horizontalSize].neighbours[2] = prev;
                prev.neighbours[0] = cells[id - building.buildingSettings.horizontalSize];
            }
            id++;
            create.Init(groundSettings);

            for (int j = 1; j < building.buildingSettings.horizontalSize; j++)
            {
                cellPos += Vector3.right * 0.4f;
                create = CellFactory.CreateCell<GroundCell>(groundSettings, building, id, cellPos);
                prev.neighbours[1] = create;
                create.neighbours[3] = prev;
                prev = create;
                cells.Add(prev);
                if (i > 0)
                {
                    cells[id - building.buildingSettings.horizontalSize].neighbours[2] = prev;
                    prev.neighbours[0] = cells[id - building.buildingSettings.horizontalSize];
                }
                id++;
                create.Init(groundSettings);
            }
        }

        // Applies the saved layout cell by cell, so layout.cellSettings needs at least cells.Count
        // entries. Saved RoomCell entries become EmptyRoomCell so that TryPlaceRoom accepts them
        // later.
        for (int i = 0; i < cells.Count; i++)
        {
            if (layout.cellSettings[i].cellType == typeof(GroundCell))
            {
                cells[i].Init(layout.cellSettings[i]);
            }
            else if (layout.cellSettings[i].cellType == typeof(EntranceCell))
            {
                var newCell = CellFactory.UpgradeCell<EntranceCell>(cells[i], layout.cellSettings[i], false);
                selectables.Add(newCell.GetComponent<Selectable>());
                entranceCellId = i;
            }
            else if (layout.cellSettings[i].cellType == typeof(EmptyRoomCell) || layout.cellSettings[i].cellType == typeof(RoomCell))
            {
                var newCell = CellFactory.UpgradeCell<EmptyRoomCell>(cells[i], layout.cellSettings[i], false);
                selectables.Add(newCell.GetComponent<Selectable>());
            }
            else if (layout.cellSettings[i].cellType == typeof(LadderCell))
            {
                var newCell = CellFactory.UpgradeCell<LadderCell>(cells[i], layout.cellSettings[i], false);
                selectables.Add(newCell.GetComponent<Selectable>());
            }
        }

        // Ladders keep vertical links only to other ladders, and other walkable cells drop their
        // vertical links to walkable cells. Vertical steps between walkable cells therefore go
        // only through ladder-to-ladder links.
        for (int i = 0; i < cells.Count; i++)
        {
            if (cells[i] is LadderCell)
            {
                if (!(cells[i].topNeighbour is LadderCell))
                {
                    cells[i].topNeighbour = null;
                }

                if (!(cells[i].bottomNeighbour is LadderCell))
                {
                    cells[i].bottomNeighbour = null;
                }
            }
            else if (cells[i] is WalkableCell)
            {
                if (cells[i].topNeighbour is WalkableCell)
                {
                    cells[i].topNeighbour = null;
                }

                if (cells[i].bottomNeighbour is WalkableCell)
                {
                    cells[i].bottomNeighbour = null;
                }
            }
        }

        int roomCount = 0;
        // Replays saved rooms in cell order, taking roomData entries in the order
        // GetCurrentBuildingLayoutData wrote them, and i skips each room's remaining cells. The
        // start cell is the room's leftmost, so the first window TryPlaceRoom tries covers the
        // saved cells.
        for (int i = 0; i < cells.Count; i++)
        {
            if (layout.cellSettings[i].cellType == typeof(RoomCell))
            {
                RoomData rd = layout.roomData[roomCount];
                TryPlaceRoom(cells[i], rd, true);
                i += rd.size - 1;
                roomCount++;
            }
        }

        // Connections are refreshed only after every upgrade and placement, so each cell sees its
        // final neighbours.
        foreach (var cell in cells)
        {
            cell.UpdateConnection();
        }

        isImmediateModeActive = false;
    }

    /// <summary>
    /// Spawns every saved character. Employees with a valid assignable room go to it. On a fresh
    /// start, auto-assign employees are then spread over sell and production rooms, one per room
    /// space. Everyone else goes to a random free walkable cell. Those with a saved assignment
    /// spawn first, so the auto-assignment of the others on spawn finds their slots held.
    /// </summary>
    public void InitCharacters()
    {
        List<Employee> candidates = new List<Employee>();
        List<Character> charsSpawned = new List<Character>();

        // Pass 0 handles characters with a saved assignment (index >= 0), and pass 1 handles the
        // rest.
        for (int pass = 0; pass < 2; pass++)
        for (int i = 0, count = building.characterData.charData.Count; i < count; i++)
        {
            int assignment = building.characterData.charAssignments[i];
            if ((assignment < 0) == (pass == 0)) continue;
            // Works on a clone, so setup does not change the saved character data.
            CharacterData charData = building.characterData.charData[i].Clone() as CharacterData;

            GameObject instance = CharacterFactory.SpawnImmediate(building);
            var setupChar = instance.GetComponent<Character>();
            setupChar.Setup(building, charData);

            if (charData is EmployeeData)
            {
                if (charData.fraction == 1)
                {
                    EmployeeManager.Instance.AddEmployee(charData as EmployeeData);
                }

                // The assignment is a cell index, honoured only when that cell is a RoomCell whose
                // room data is assignable. Otherwise, on a fresh start (FromSave false),
                // auto-assign employees wait for room placement below and the others keep their
                // saved local positions. With a save loaded, they go to random placement.
                if (assignment >= 0 && cells[assignment] is RoomCell && (cells[assignment] as RoomCell).GetRoom().GetRoomData().isAssignable)
                {
                    instance.transform.position = cells[assignment].CharacterPosition();

                    instance.GetComponent<Employee>().ResetAssignment();
                    instance.GetComponent<Employee>().SetAssignment(((RoomCell)cells[assignment]).GetRoom());

                    instance.GetComponent<Employee>().GoToLastAssignment();
                }
                else if (!StreamedSaves.Get<bool>("FromSave"))
                {
                    EmployeeData data = instance.GetComponent<Employee>().GetEmployeeData();

                    if (data != null && data.autoAssignOnStart)
                    {
                        candidates.Add(instance.GetComponent<Employee>());
                    }
                    else
                    {
                        instance.transform.localPosition = building.characterData.charPositions[i];
                    }
                }
                else
                {
                    charsSpawned.Add(instance.GetComponent<Character>());
                }
            }
            else
            {
                charsSpawned.Add(setupChar);
            }
        }

        // Shared by room placement and random placement, so no two characters take the same cell.
        List<Cell> reservedCells = new List<Cell>();
        foreach (var c in candidates)
        {
            bool placed = false;

            foreach (var room in rooms)
            {
                // A candidate takes the first sell or production room, in rooms order, that has
                // space for it and whose space cell is not yet reserved.
                if (room.GetComponent<SellRoom>() || room.GetComponent<ProductionRoom>())
                {
                    if (room.HasSpace(c) && !reservedCells.Contains(room.GetSpace(c)))
                    {
                        RoomCell space = room.GetSpace(c);
                        reservedCells.Add(space);

                        if (c.GetCurrentAssignment() != null)
                        {
                            c.ResetAssignment();
                        }

                        c.InitializeToRoom(room);
                        placed = true;
                        break;
                    }
                }
            }

            // Employees that find no free room fall back to random placement.
            if (!placed)
            {
                charsSpawned.Add(c.GetComponent<Character>());
            }
        }

        foreach (var c in charsSpawned)
        {
            Employee cemp = c.GetComponent<Employee>();
            bool placed = false;

            // Makes up to 20 random draws for a walkable, unreserved cell. A character that misses
            // every draw keeps its spawn position, and a warning is logged.
            for (int i = 0; i < 20 && !placed; i++)
            {
                Cell selected = cells[UnityEngine.Random.Range(0, cells.Count)];
                if (selected is WalkableCell && !reservedCells.Contains(selected))
                {
                    c.transform.position = selected.CharacterPositionXRandomized();
                    reservedCells.Add(selected);
                    if (cemp != null)
                        cemp.InitializeToCell(selected);

                    placed = true;
                }
            }

            if (!placed)
            {
                Debug.LogWarning("[BuildingLayout] employee " + (cemp != null ? cemp.GetEmployeeData().key : c.name) + " not placed, check layout");
            }
        }
    }

    /// <summary>
    /// A cell is buildable when it is an EmptyRoomCell and is not a HollowedCell that is in the
    /// middle of hollowing.
    /// </summary>
    private bool EligableFoBuilding(Cell cell)
    {
        if (cell is HollowedCell && (cell as HollowedCell).IsHollowing())
        {
            return false;
        }
        return cell is EmptyRoomCell;
    }

    /// <summary>
    /// Depth-first search through walkable cells that returns the route with the fewest cells,
    /// start and target included, or null. Each branch gets its own copies of path and visited, so
    /// visited holds only that branch's ancestors: loops are cut, but every simple route is
    /// explored. Null neighbour slots and non-walkable cells end a branch, so a non-walkable target
    /// is never reached.
    /// </summary>
    private List<Cell> BuildPath(Cell currentNode, Cell targetNode, List<Cell> path, List<Cell> visited)
    {
        List<Cell> returnPath = new List<Cell>();

        if (currentNode is WalkableCell)
        {
            if (currentNode == targetNode)
            {
                path.Add(currentNode);
                return path;
            }
            else if (visited.Contains(currentNode))
            {
                return null;
            }
            else
            {
                path.Add(currentNode);
                visited.Add(currentNode);
                foreach (var neighbour in currentNode.neighbours)
                {
                    List<Cell> candidate = BuildPath(neighbour, targetNode, new List<Cell>(path), new List<Cell>(visited));
                    if (candidate != null)
                    {
                        // The strict comparison keeps the first shortest route found, in neighbour
                        // order.
                        if (returnPath.Count == 0 || returnPath.Count > candidate.Count)
                        {
                            returnPath = candidate;
                        }
                    }
                }
                if (returnPath.Count > 0)
                {
                    return returnPath;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Nearest storage room that can take quantity of type, or null. Distance uses the same
    /// path-length measure, and unreachable rooms are skipped.
    /// </summary>
    public Room FindNearestDropStorageRoom(Employee employee, StoragableType type, int quantity)
    {
        List<StorageRoom> validStorageRooms = new List<StorageRoom>();
        foreach (var room in building.storageManager.GetStorageRooms())
        {
            if (!room.GetRoom().IsBuilding() && room.CanStoreItem(type, quantity))
            {
                validStorageRooms.Add(room);
            }
        }

        // The search starts from the cell that the employee's Character component reports.
        Cell currentCell = employee.GetComponent<Character>().GetCurrentCell();
        StorageRoom resultRoom = null;
        int resultLength = 0;

        if (validStorageRooms.Count > 0)
        {
            foreach (var validRoom in validStorageRooms)
            {
                int candidate = GetPath(currentCell, validRoom.GetRoom().GetSpace(employee)).Count;
                if (candidate > 0 && (resultLength > candidate || resultRoom == null))
                {
                    resultRoom = validRoom;
                    resultLength = candidate;
                }
            }

            // Returns the Room component on the chosen storage room's object.
            return resultRoom != null ? resultRoom.GetComponent<Room>() : null;
        }

        return null;
    }

    /// <summary>
    /// Finds the nearest non-empty storage room that holds the first enabled entry in
    /// roomReq.sellOrder stocked by any such room, or null.
    /// </summary>
    public Room FindNearestPickUpStorageRoom(Employee employee, SellRoomData roomReq)
    {
        List<StorageRoom> validStorageRooms = new List<StorageRoom>();
        foreach (var room in building.storageManager.GetStorageRooms())
        {
            if (!room.GetRoom().IsBuilding() && room.GetStorageData().storage.GetTotalCount() > 0)
            {
                validStorageRooms.Add(room);
            }
        }

        if (validStorageRooms.Count > 0)
        {
            List<StorageRoom> candidateRooms = new List<StorageRoom>();

            // sellOrder sets the priority. The first enabled entry with stock in any room decides
            // the candidate set and ends the loop. Entries map to StoragableType by adding 1, so
            // entry 0 reads StoragableType value 1.
            foreach (var type in roomReq.sellOrder)
            {
                if (roomReq.sellSetup[type])
                {
                    foreach (var room in validStorageRooms)
                    {
                        if (room.GetStorageData().storage.GetCount((StoragableType)(type + 1)) > 0)
                        {
                            candidateRooms.Add(room);
                        }
                    }
                }

                if (candidateRooms.Count > 0)
                {
                    break;
                }
            }

            if (candidateRooms.Count > 0)
            {
                Cell currentCell = employee.GetComponent<Character>().GetCurrentCell();
                StorageRoom resultRoom = null;
                int resultLength = 0;

                foreach (var validRoom in candidateRooms)
                {
                    // Uses the same nearest-by-path rule as the drop search: rooms with a path
                    // Count of 0 are skipped, and ties keep the earlier room.
                    int candidate = GetPath(currentCell, validRoom.GetRoom().GetSpace(employee)).Count;
                    if (candidate > 0 && (resultLength > candidate || resultRoom == null))
                    {
                        resultRoom = validRoom;
                        resultLength = candidate;
                    }
                }

                return resultRoom != null ? resultRoom.GetRoom() : null;
            }
        }

        return null;
    }
}
