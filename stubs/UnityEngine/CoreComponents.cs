// Stand-in for Unity's engine (UnityEngine): built-in components (Camera, Canvas, CanvasGroup,
// colliders, renderers, Animator, ParticleSystem) as plain state holders, written from the game's callers.
using System.Collections.Generic;

namespace UnityEngine
{
    // Orthographic camera: screen (0,0) is the lower-left corner, Screen.height pixels span
    // 2 * orthographicSize world units, z passes through (relative to the camera's z).
    public class Camera : Behaviour
    {
        internal static readonly List<Camera> all = new List<Camera>();

        public Camera()
        {
            all.Add(this);
        }

        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }

        public static Camera main
        {
            get
            {
                all.RemoveAll(c => c.m_Destroyed);
                Camera first = null;
                foreach (Camera c in all)
                {
                    if (!c.isActiveAndEnabled) continue;
                    if (c.gameObject.tag == "MainCamera") return c;
                    // With no active, enabled camera tagged MainCamera, the first active, enabled
                    // camera of any tag is returned; Unity returns null then.
                    if (first == null) first = c;
                }
                return first;
            }
        }

        private float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            return new Vector3(cam.x + (position.x - Screen.width / 2f) * UnitsPerPixel,
                cam.y + (position.y - Screen.height / 2f) * UnitsPerPixel, cam.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float upp = UnitsPerPixel;
            return new Vector3((position.x - cam.x) / upp + Screen.width / 2f,
                (position.y - cam.y) / upp + Screen.height / 2f, position.z - cam.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 s = WorldToScreenPoint(position);
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.forward);
        }
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);
    }

    public class Renderer : Component
    {
        private Material m_Material;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>
        /// Visibility here is just enabled on an active object; Unity's isVisible tells whether any
        /// camera sees the renderer.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }

        public Material material
        {
            get
            {
                // Reading material here gives the shared material itself, made blank if none;
                // Unity's material hands back a per-renderer copy of the shared one.
                if (m_Material == null) m_Material = new Material((Shader)null);
                return m_Material;
            }
            set { m_Material = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public bool flipX { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
    }

    // The renderer every particle system object carries.
    public class ParticleSystemRenderer : Renderer
    {
    }

    // Type only: the audio toolkit stand-in (stubs/AudioController) returns it from Play.
    public class AudioSource : Behaviour
    {
    }

    // No state machine runs: parameters are accepted and dropped.
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool isInitialized { get { return runtimeAnimatorController != null && isActiveAndEnabled; } }

        public void SetBool(string name, bool value) { }
        public void SetFloat(string name, float value) { }
        public void SetTrigger(string name) { }
    }

    public struct AnimatorStateInfo
    {
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
