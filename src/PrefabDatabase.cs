/*
 * On the first Awake, registers every listed prefab in the NamedGameObject database under its
 * GameObject name and keeps its object across scene loads; later instances remove this component.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabDatabase : MonoBehaviour
{
    private static bool loaded = false;
    [SerializeField]
    public List<GameObject> prefabs;

    public void Awake()
    {
        if (loaded)
        {
            Destroy(this);
        }
        else
        {
            foreach (var go in prefabs)
            {
                Database<NamedGameObject>.GetInstance().Add(new NamedGameObject(go), false);
            }

            loaded = true;
            DontDestroyOnLoad(gameObject);
        }
    }
}
