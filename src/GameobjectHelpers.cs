/*
 * Extension methods that look up a component by type or interface and create child objects under a
 * parent: from a prefab, a database id, nothing, a named sprite or a timed effect.
 */
using UnityEngine;

public static class GameobjectHelpers
{
    public static T GetComponentOrInterface<T>(this GameObject obj) where T : class
    {
        // Looking up by Type lets T be an interface; the as cast yields null when no component
        // matches.
        return obj.GetComponent(typeof (T)) as T;
    }

    public static GameObject AttachGameObject(this GameObject parent, GameObject prefab)
    {
        GameObject instantiated = GameObject.Instantiate(prefab);
        if (instantiated.GetComponent<RectTransform>() != null)
        {
            // UI objects are parented through their RectTransform; either way local position and
            // scale are reset afterwards, so the instance sits at the parent's origin at unit
            // scale.
            instantiated.GetComponent<RectTransform>().SetParent(parent.transform);
        }
        else
        {
            instantiated.transform.parent = parent.transform;
        }
        instantiated.transform.localPosition = Vector3.zero;
        instantiated.transform.localScale = Vector3.one;
        return instantiated;
    }

    public static GameObject AttachGameObject(this GameObject parent, string prefabId)
    {
        var prefab = Database<NamedGameObject>.GetInstance().GetItem(prefabId).gameObject;
        return AttachGameObject(parent, prefab);
    }

    public static GameObject AttachEmpty(this GameObject parent)
    {
        return new GameObject()
        {
            transform =
            {
                parent = parent.transform,
                localPosition = Vector3.zero,
                localScale = Vector3.one
            }
        };
    }

    public static GameObject AttachNamedSprite(this GameObject parent, string spriteId)
    {
        var go = new GameObject(spriteId);
        var spriteRenderer = go.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = Database<NamedSprite>.GetInstance().GetItem(spriteId).sprite;
        // Unlike the other helpers, local position and scale aren't reset, so the object keeps the
        // world position it had at the origin when parented.
        go.transform.parent = parent.transform;
        return go;
    }

    public static GameObject AttachFx(this GameObject parent, string name, float time = 1f)
    {
        var obj = GameObject.Instantiate(Database<NamedFxGameObject>.GetInstance().GetItem(name).gameObject);
        obj.transform.parent = parent.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        // The effect object is scheduled for destruction after time seconds, 1 by default.
        GameObject.Destroy(obj, time);
        return obj;
    }


}
