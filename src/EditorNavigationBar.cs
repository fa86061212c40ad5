/*
 * Draws a miniature of the editor location: one marker per building view, spread across the bar's
 * width in proportion to each building's x position over the configured maximum location width.
 * The scrollbar value and the camera x position map to each other through that same width, in both
 * directions. Markers are rebuilt when a location loads, and after each building placement or
 * removal that the layout reports.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditorNavigationBar : SingletonMonoBehaviour<EditorNavigationBar> {
    [SerializeField]
    private GameObject buildingPrefab;

    private Scrollbar scrollbar;
    private float maxLocationWidth;
    private GameObject[] buildings = new GameObject[0];

    public float GetNavBarWidth() {
        return GetComponent<RectTransform>().rect.width;
    }

    public void UpdateSelectorPos(float cameraXPos) {
        // Converts world x to a 0–1 scrollbar value, e.g. camera at 500 with a max width of 1000
        // gives 0.5.
        scrollbar.value = cameraXPos / maxLocationWidth;
    }

    private void UpdateBuildings() {
        foreach(GameObject building in buildings) {
            DestroyImmediate(building);
        }

        // Old markers are destroyed above, and the array is rebuilt to match the current building
        // count.
        buildings = new GameObject[WorldEditor.Instance.layout.GetBuildingViews().Length];

        for(int i = 0; i < buildings.Length; i++) {
            buildings[i] = Instantiate(buildingPrefab);
            buildings[i].transform.SetParent(transform);

            float buildingX = WorldEditor.Instance.layout.GetBuildingViews()[i].transform.position.x;
            // Maps building x onto the bar's centred local space, e.g. a 400-wide bar, max width
            // 1000 and building x 250 give Lerp(-200, 200, 0.25) = -100.
            float navX = Mathf.Lerp(-GetNavBarWidth() / 2, GetNavBarWidth() / 2, buildingX / maxLocationWidth);
            buildings[i].transform.localPosition = new Vector3(navX, 0, 0);
        }
    }

    private void Start() {
        scrollbar = GetComponent<Scrollbar>();
        maxLocationWidth = StreamingAssetManager.Instance.GetSettings<GlobalSettings>().maxLocationWidth;

        WorldEditor.Instance.OnLocationLoaded += SubscribeToBuildingUpdates;

        if(WorldEditor.Instance != null && WorldEditor.Instance.layout != null) {
            UpdateBuildings();
        }
    }

    private void SubscribeToBuildingUpdates(string locationId) {
        // Each location load adds another pair of handlers to the layout.
        WorldEditor.Instance.layout.OnBuildingPlaced += (building) => { UpdateBuildings(); };
        WorldEditor.Instance.layout.OnBuildingRemoved += (building) => { UpdateBuildings(); };
        UpdateBuildings();
    }

    public void MoveCameraToBuilding() {
        // Inverse of UpdateSelectorPos: a scrollbar value of 0.5 with a max width of 1000 puts the
        // camera at 500.
        float cameraPos = Mathf.Lerp(0, maxLocationWidth, scrollbar.value);
        WorldEditorCameraController.Instance.SetCameraPosition(cameraPos);
    }
}
