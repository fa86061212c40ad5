/*
 * Creates one AIController per AI settings entry of the current location, numbering them from 2 so
 * the ids match the fractions FightingManager passes in. GetAIController subtracts 2 to find the
 * controller; for example, id 3 returns the second one.
 */
using System.Collections.Generic;

public class LocationAIManager {
	List<AIController> aiControllers;

	public LocationAIManager()
	{
		aiControllers = new List<AIController>();
		int aiCounter = 2;
        if (Location.Instance.currentLocationSettings.locationAISettings != null) {
            foreach (LocationAISettings locationAISettings in Location.Instance.currentLocationSettings.locationAISettings) {
                aiControllers.Add(new AIController(aiCounter++));
            }
        }
	}

	public bool HasAI() {
		return aiControllers.Count > 0;
	}

	public int AIBuildingsCount() {
		int buildingsCount = 0;
		foreach (AIController aiController in aiControllers) {
			buildingsCount += aiController.GetAIBuildingCount();
		}
		return buildingsCount;
	}

	public AIController GetAIController(int id) {
		return aiControllers[id - 2];
	}
}
