/*
 * Fills a background layer with randomly chosen sprites, spreading them along the x axis with a
 * minimum spacing. Setup must run first: it makes the layer's own fogged material copy, derives
 * the layer's parallax and fog strength from its order, then places each sprite, asking Matches to
 * accept or reject each candidate position against the ones already placed.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundLayerComposer : MonoBehaviour
{
    //Layer item's bounds
    [SerializeField]
    private Vector3 minD;
    [SerializeField]
    private Vector3 maxD;
    [SerializeField]
    private float minDistance;
    [SerializeField]
    private Material foggedMat;

    private List<GameObject> placedObjects;
    private LocationBackgroundLayerSettings settings;
    /// <summary>
    /// Counts consecutive rejected positions; once it reaches 20, Matches accepts any position so
    /// the placement loop ends, and it resets to 0 on every acceptance.
    /// </summary>
    private int attempts;
    Material mat;

    public void Setup(LocationBackgroundLayerSettings layerSettings)
    {
        // Copying the material lets this layer set its own fog strength without changing the
        // shared foggedMat asset used by other layers.
        mat = new Material(foggedMat);

        LocationBackgroundSettings backgroundSettings = (Location.Instance == null ? WorldEditor.Instance.currentLocationSettings : Location.Instance.currentLocationSettings).background;

        placedObjects = new List<GameObject>();
        settings = layerSettings;

        // The cast avoids integer division; e.g. order 2 of 4 layers gives 0.5, which lerps to 0.5
        // between 0.1 and 0.9.
        float layerImportance = Mathf.Lerp(0.1f, 0.9f, (float)settings.order / backgroundSettings.layers.Count);
        GetComponent<ParallaxEffect>().effectStrength = layerImportance;
        mat.SetFloat("_FogStrength", layerImportance);

        //Choosing a random sprite
        if (settings.sprites != null && settings.sprites.Count > 0)
        {
            int rand;
            for (int i = 0; i < settings.quantity; i++)
            {
                //Pick a random element
                rand = Random.Range(0, settings.sprites.Count);

                //Create the gameObject to host it
                GameObject element = GameobjectHelpers.AttachEmpty(gameObject);

                //Add a sprite renderer to the gameObject and assign it a sprite
                SpriteRenderer renderer = element.AddComponent<SpriteRenderer>();

                renderer.sharedMaterial = mat;
                renderer.sprite = Database<NamedSprite>.GetInstance().GetItem(settings.sprites[rand]).sprite;
                // Negated so layers with a higher order sort behind lower ones.
                renderer.sortingOrder = -settings.order;
                renderer.sortingLayerName = "Background";

                //Set a random but valid position for it
                Vector3 futurePos;
                do
                {
                    futurePos = new Vector3(Random.Range(minD.x, maxD.x), 0, 0);
                }
                while (!Matches(futurePos));

                element.transform.localPosition = futurePos;

                placedObjects.Add(element);
            }
        }
    }

    private bool Matches(Vector3 futurePos)
    {
        foreach (GameObject placed in placedObjects)
        {
            //Not a valid position
            if (Vector3.Distance(placed.transform.position, futurePos) < minDistance && attempts < 20)
            {
                attempts++;
                return false;
            }
        }

        //Valid position
        attempts = 0;
        return true;
    }
}
