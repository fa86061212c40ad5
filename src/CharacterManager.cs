/*
 * Keeps the characters of one building: every added character is indexed by its data, and
 * characters whose data is employee data also go into a separate list used for counting, selection
 * cycling and saving. Junkie numbers follow the staffed sell rooms, and junkies are spawned or
 * removed until the count matches. Selection cycling builds a list of employees who are not
 * leaving, sorted by distance from the current selection, and steps a wrapping index through it.
 * Removal clears the selection if it pointed at the removed character, destroys its object after a
 * delay and requests a save.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CharacterManager {
	/// <summary>
	/// Maps each character's data to its view; AddCharacter uses Dictionary.Add, so adding the same
	/// data twice throws.
	/// </summary>
	Dictionary<CharacterData, Character> characterViews;
	int selectedIndex = 0;
	Building building;
    /// <summary>
    /// Only characters whose data is EmployeeData; this is the list that is counted, cycled and
    /// saved.
    /// </summary>
    List<Character> chars;

    /// <summary>
    /// Selection order, built lazily by PrepareCharacterSelectionList; it stays null until the
    /// first selection.
    /// </summary>
    List<Character> tempCharactersList;

	public CharacterManager(Building b) {
		characterViews = new Dictionary<CharacterData, Character>();
        chars = new List<Character>();
		building = b;
    }
			

	public void CheckJunkieQuantity() {
		int currentJunkies = GetCharacters<Junkie>().Count;
		int desiredJunkies = 0;

		foreach (SellRoom sr in building.layout.GetRooms<SellRoom>()) {
			if (sr.GetRoom().HasAssignedWorkers()) {
				desiredJunkies += sr.sellRoomData.junkieCount;
			}
		}

		// The target sums junkieCount over sell rooms with assigned workers. For example, staffed
		// rooms with 3 and 2 give 5: with 7 current junkies RemoveJunkie runs twice, and with 4
		// SpawnJunkie runs once.
		if (currentJunkies <= desiredJunkies) {
			for (int i = currentJunkies; i < desiredJunkies; i++) {
				SpawnJunkie();
			}
		}
		else {
			for (int i = desiredJunkies; i < currentJunkies; i++) {
				RemoveJunkie();
			}
		}
	}

	public Character SpawnJunkie() {
		// Random.Range with int arguments excludes the upper bound, so the x offset is a whole
		// number from -3 to 2; y and z are 0.
		Vector3 pos = new Vector3((building.buildingView.transform.position.x + Random.Range(-3, 3)), 0, 0);
		Character newJunkie = CharacterFactory.SpawnImmediateInPoint(pos).GetComponent<Character>();
        List<string> junks = Location.Instance.currentLocationSettings.junks;
        string item = HelperClass.Random(junks);
		// The preset key is picked at random from the location's junks list, and the character
		// data is built from that preset.
		CharacterData data = Database<CharacterData>.GetInstance().GetItem(item).CreateInstanceFromPreset();
		newJunkie.Setup(building, data);
		return newJunkie;
	}

	public void RemoveJunkie() {
		Junkie junkieToRemove = null;
		// Keeps the last junkie in enumeration order that reports IsLikelyToBeRemoved; if none
		// does, no junkie is removed on this call.
		foreach (Junkie junkie in GetCharacters<Junkie>()) {
			if (junkie.IsLikelyToBeRemoved()) {
				junkieToRemove = junkie;
			}
		}

		if (junkieToRemove != null)	{
			junkieToRemove.Disappear();
		}
	}

    public void AddCharacter(Character character) {
        characterViews.Add(character.GetData(), character);
        if (character.GetData() is EmployeeData) {
            chars.Add(character);
        }
    }
    public int GetCharCount() {
        return chars.Count;
    }

	public Character GetCharacter(CharacterData data) {
		// Returns null rather than throwing for data that was never added.
		return characterViews.ContainsKey(data) ? characterViews[data] : null;
	}

    void PrepareCharacterSelectionList() {
        tempCharactersList = new List<Character>();
        selectedIndex = 0;
        ISelectable currentSelection = SelectionManager.GetCurrentSelection();
        Vector3 selectionPoint = Vector3.zero;
        if (currentSelection != null) {
            // The selection is cast to MonoBehaviour to read its position; with no selection,
            // distances are measured from the world origin.
            Transform currentSelectionTrans = ((MonoBehaviour)currentSelection).transform;
            if (currentSelectionTrans != null) {
                selectionPoint = currentSelectionTrans.position;
            }
        }

        foreach (Character character in chars) {
            Employee employee = character.GetComponent<Employee>();
            if (employee != null && !employee.IsLeavingBuilding()) {
                tempCharactersList.Add(character);
            }
        }
        // Sorted ascending, so the character closest to the current selection comes first.
        tempCharactersList = tempCharactersList.OrderBy(x => Vector3.Distance(selectionPoint, x.transform.position)).ToList();
    }

    /// <summary>
    /// The list is rebuilt when no character is selected or it was never built, so cycling keeps
    /// its order while a selection exists.
    /// </summary>
    void SelectCharacter(int i) {
        if (tempCharactersList == null || !CharacterSelection.Instance.IsCharacterSelected()) {
            PrepareCharacterSelectionList();
        }
        if (tempCharactersList.Count > 0) {
            // The double modulo keeps negative indexes in range: with 4 entries and selectedIndex
            // -1, (-1 % 4 + 4) % 4 = 3, the last entry. The index moves only after selecting, so
            // each step takes effect on the next call.
            CharacterSelection.Instance.SelectCharacter(tempCharactersList[((selectedIndex % tempCharactersList.Count) + tempCharactersList.Count) % tempCharactersList.Count]);
            selectedIndex += i;
        }
    }

	public void SelectNext() {
        SelectCharacter(1);
	}

	public void SelectPrevious() {
        SelectCharacter(-1);
	}

	/// <summary>
	/// Looks at every registered character, employee or not, and each character that has a T
	/// component adds it once.
	/// </summary>
	public List<T> GetCharacters<T>() where T : MonoBehaviour {
		List<T> list = new List<T>();
		foreach (Character character in characterViews.Values) {
			if (character.GetComponent<T>() != null) {
				list.Add(character.GetComponent<T>());
			}
		}
		return list;
	}

	public void RemoveCharacter(CharacterData data, float delay) {
		if (characterViews.ContainsKey(data)) {
			Character character = characterViews[data];
            chars.Remove(character);
			// The check runs before the entries are dropped, so a selection that points at the
			// departing character is reset.
			if (SelectionManager.GetCurrentSelection() == character.GetComponent<ISelectable>()) {
				SelectionManager.ResetCurrentSelection();
			}
			characterViews.Remove(data);

			// The dictionary and list entries go at once, while the object stays for delay
			// seconds. A save is then requested, which Location.Save may still skip under its own
			// guards.
			GameObject.Destroy(character.gameObject, delay);
			Location.Instance.Save();
		}
	}

	/// <summary>
	/// Builds three parallel lists with one entry per employee in the same order; -1 marks an
	/// employee with no assignment or with no space in it.
	/// </summary>
	public BuildingCharacterData GetCurrentCharacterData() {
		BuildingCharacterData buildChardata = new BuildingCharacterData();
        foreach (Character character in chars) {
			buildChardata.charData.Add(character.GetData());
			buildChardata.charPositions.Add(character.transform.localPosition);

			Employee employee = character.GetComponent<Employee>();
			if (employee != null && employee.HasAssignment() && employee.GetCurrentAssignment().GetSpace(employee) != null) {
				buildChardata.charAssignments.Add(employee.GetCurrentAssignment().GetSpace(employee).id);
			}
			else {
				buildChardata.charAssignments.Add(-1);
			}
		}
		return buildChardata;
	}
}
