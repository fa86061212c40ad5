/*
 * Keeps one persistent sprite list and serves sprites by name through a static instance. The first
 * Awake caches each sprite's name in a parallel array. GetSprite scans that array and returns the
 * first match, or logs a warning and returns null.
 */
using UnityEngine;

public class SpriteBase : MonoBehaviour
{
    private static bool loaded;
    [SerializeField]
    private Sprite[] sprites;

    private string[] spriteNames;

    private static SpriteBase Instance;

    void Awake()
    {
        if (loaded)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
            // Index i in spriteNames matches index i in sprites, so lookups can return sprites[i].
            spriteNames = new string[sprites.Length];
            for (int i = 0; i < sprites.Length; i++)
            {
                spriteNames[i] = sprites[i].name;
            }

            loaded = true;
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// Uses Instance, so it must run after the first SpriteBase has woken.
    /// </summary>
    public static Sprite GetSprite(string n)
    {
        for (int i = 0; i < Instance.spriteNames.Length; i++)
        {
            if (Instance.spriteNames[i] == n)
            {
                return Instance.sprites[i];
            }
        }

        Debug.LogWarning("[Settings::SpriteBase] no such sprite: " + n);

        return null;
    }
}
