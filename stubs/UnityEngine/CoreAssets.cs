// Stand-in for Unity's engine (UnityEngine): assets (ScriptableObject, Material, Shader, Sprite,
// textures, MovieTexture, animator controllers) as blank holders, and Resources, written from the game's callers.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }

    public class Shader : Object
    {
    }

    // Nothing is drawn: shader properties are accepted and dropped.
    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            shader = source.shader;
        }

        public Material()
        {
        }

        public Shader shader { get; set; }

        public void SetFloat(string name, float value) { }
        public void SetColor(string name, Color value) { }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class RenderTexture : Texture
    {
        /// <summary>Nothing is held on a GPU here, so there is nothing to free.</summary>
        public void Release()
        {
        }
    }

    // Nothing plays: Play only accepts the call.
    public class MovieTexture : Texture
    {
        public bool loop { get; set; }

        public void Play()
        {
        }
    }

    public class Sprite : Object
    {
        public Bounds bounds { get; set; }
        public Rect rect { get; set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
            Vector3 center = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0f);
            Sprite sprite = new Sprite();
            sprite.bounds = new Bounds(center, size);
            sprite.rect = rect;
            return sprite;
        }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        /// <summary>Hook for the start: what Resources.Load(path) returns.</summary>
        public static void Register(string path, Object obj)
        {
            registered[path] = obj;
        }

        public static T Load<T>(string path) where T : Object
        {
            Object obj;
            if (!registered.TryGetValue(path, out obj) || obj == null) return null;
            if (obj is T) return (T)obj;
            if (obj is GameObject && typeof(Component).IsAssignableFrom(typeof(T))) return ((GameObject)obj).GetComponent<T>();
            return null;
        }
    }
}
