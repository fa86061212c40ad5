/*
 * Pairs a position with a building in one value.
 */
using UnityEngine;

public struct PosBuilding {
    public Vector3 position;
    public Building building;

    public PosBuilding(Vector3 position, Building building) {
        this.position = position;
        this.building = building;
    }
}
