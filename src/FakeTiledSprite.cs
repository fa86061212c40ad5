/*
 * Fakes a tiled strip at Start by spawning a random number of child SpriteRenderers using one
 * sprite, laid edge to edge to the right along world X from this object's position.
 */
using UnityEngine;

public class FakeTiledSprite : MonoBehaviour
{
    [SerializeField]
    public Sprite sprite;

    [SerializeField]
    public int minSpriteCount;
    [SerializeField]
    public int maxSpriteCount;
    [SerializeField]
    private string sortingLayer;
    [SerializeField]
    private int sortingOrder;

    // Use this for initialization
    void Start ()
    {
		float spriteWidth = sprite.bounds.size.x;
        Vector3 offset = transform.position;
        // Integer Random.Range excludes the maximum: with min 3 and max 6 the strip has 3 to 5
        // copies, at x offsets 0, w, 2w and so on for sprite width w.
        int SpriteCount = Random.Range(minSpriteCount, maxSpriteCount);
        for (int i = 0; i < SpriteCount; i++)
        {
            GameObject go = new GameObject();
            go.transform.parent = transform;
            go.transform.position = offset;
            SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = sprite;
            spriteRenderer.sortingLayerName = sortingLayer;
            spriteRenderer.sortingOrder = sortingOrder;
            offset += new Vector3(spriteWidth, 0f, 0f);
        }
    }
}
