/*
 * Builds the location's backdrop on Start from the location's background settings, or from the
 * world editor's when no Location exists. The backdrop is an optional sky gradient, one layer
 * object per layer setting and an optional weather effect attached to the main camera. Each frame,
 * the gradient is sampled by time of day to set the fog colour, and OnDisable destroys the layers
 * and the weather.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocationBackground : MonoBehaviour {
    Gradient skyGrad;
    GameObject weather;
	List<GameObject> layers;
	
	void Start () {
        LocationBackgroundSettings settings = (Location.Instance == null ? WorldEditor.Instance.currentLocationSettings : Location.Instance.currentLocationSettings).background;
        if (!string.IsNullOrEmpty(settings.skyGradientKey)) {
            skyGrad = Database<KeyGradientPair>.GetInstance().GetItem(settings.skyGradientKey).grad;
        }
        layers = new List<GameObject>();
        if (settings.layers != null && settings.layers.Count > 0) {
            for (int i = 0; i < settings.layers.Count; i++) {
                LocationBackgroundLayerSettings layerSetting = settings.layers[i];
                // Writes the list index into the setting itself before Setup, so each layer
                // receives its order.
                layerSetting.order = i;
                GameObject backgroundLayer = GameobjectHelpers.AttachGameObject(gameObject, "BackgroundLayer");
                backgroundLayer.GetComponent<BackgroundLayerComposer>().Setup(layerSetting);
                layers.Add(backgroundLayer);
            }
        }

        if (!string.IsNullOrEmpty(settings.weatherEffect) && settings.weatherEffect != "None") {
	        weather = GameobjectHelpers.AttachGameObject(gameObject, settings.weatherEffect);
	        // Parenting to the camera keeps the weather 3 units above the view as the camera
	        // moves.
	        weather.transform.parent = Camera.main.transform;
            weather.transform.localPosition = Vector3.up * 3;
        }
	}

    void Update() {
        if (skyGrad != null) {
            // Time is taken modulo a day of 1440 minutes, so the gradient repeats daily; 720 maps to 0.5.
            RenderSettings.fogColor = skyGrad.Evaluate((float)(TimeManager.getTimeSinceBeginning() % TimeManager.minutesInDay) / TimeManager.minutesInDay);
        }
    }

    void OnDisable() {
        if (layers != null) {
	        foreach(GameObject layer in layers) {
	            Destroy(layer);
	        }
	        layers.Clear();
        }

        Destroy(weather);
        weather = null;
    }
}
