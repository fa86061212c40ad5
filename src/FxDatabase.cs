/*
 * Registers the serialized effect prefabs in the shared NamedFxGameObject database, each keyed by
 * its GameObject name, and initializes DOTween once per run; a static flag makes later instances
 * remove themselves.
 */
using DG.Tweening;
using UnityEngine;

public class NamedFxGameObject : Settings
{
    public GameObject gameObject;

    public NamedFxGameObject(GameObject go)
    {
        key = go.name;
        gameObject = go;
    }
}

public class FxDatabase : MonoBehaviour
{
    [SerializeField]
    private GameObject[] fxBase;
    private static bool loaded;

    private void Awake()
    {
        if (loaded)
        {
            // Only this component is destroyed; its GameObject stays.
            Destroy(this);
        }
        else
        {
            foreach (var fxPrefab in fxBase)
            {
                Database<NamedFxGameObject>.GetInstance().Add(new NamedFxGameObject(fxPrefab), false);
            }
            
            DOTween.Init();
            
            loaded = true;
            DontDestroyOnLoad(gameObject);
        }
    }
}
