// Stand-in for Unity's rendering assets and components: they keep their values and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2,
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8,
    }

    /// <summary>A shader known by name only.</summary>
    public class Shader : Object
    {
        /// <summary>Every name is found: a new shader of that name.</summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    /// <summary>A material: a shader, a main texture and named colours (unset colours read white).</summary>
    public class Material : Object
    {
        private Dictionary<string, Color> colors = new Dictionary<string, Color>();

        // The renderer that made this material as its own copy (Renderer.material).
        internal Renderer owner;

        public Shader shader;
        public Texture mainTexture;

        /// <summary>Not in Unity: lets Resources give a blank material for missing art.</summary>
        public Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        /// <summary>A copy of source, named as source.</summary>
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            CopyPropertiesFromMaterial(source);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Color GetColor(string propertyName)
        {
            Color c;
            return colors.TryGetValue(propertyName, out c) ? c : Color.white;
        }

        public void SetColor(string propertyName, Color color)
        {
            colors[propertyName] = color;
        }

        /// <summary>Takes the colours and main texture of mat; keeps its own shader.</summary>
        public void CopyPropertiesFromMaterial(Material mat)
        {
            colors = new Dictionary<string, Color>(mat.colors);
            mainTexture = mat.mainTexture;
        }
    }

    /// <summary>A font asset; its material is what a TextMesh draws with.</summary>
    public class Font : Object
    {
        public Material material;
    }

    /// <summary>
    /// A renderer's materials. As in Unity, material/materials give copies this renderer owns
    /// (made on first read), sharedMaterial/sharedMaterials the assets themselves.
    /// </summary>
    public class Renderer : Component
    {
        private Material[] shared = new Material[0];

        public bool castShadows = true;
        public bool receiveShadows = true;

        public Material[] sharedMaterials
        {
            get { return (Material[])shared.Clone(); }
            set { shared = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set
            {
                // Always a new array: a copied renderer may hold the same one.
                Material[] m = shared.Length == 0 ? new Material[1] : (Material[])shared.Clone();
                m[0] = value;
                shared = m;
            }
        }

        /// <summary>This renderer's own copy of its first material (a default one if it has none).</summary>
        public Material material
        {
            get
            {
                if (shared.Length == 0 || shared[0] == null)
                {
                    sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "Default-Material" };
                }
                sharedMaterial = Own(shared[0]);
                return shared[0];
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                Material[] m = (Material[])shared.Clone();
                for (int i = 0; i < m.Length; i++)
                {
                    if (m[i] != null)
                    {
                        m[i] = Own(m[i]);
                    }
                }
                shared = m;
                return (Material[])m.Clone();
            }
            set { sharedMaterials = value; }
        }

        private Material Own(Material m)
        {
            if (m.owner == this)
            {
                return m;
            }
            Material copy = new Material(m) { name = m.name + " (Instance)" };
            copy.owner = this;
            return copy;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    /// <summary>3D text that keeps its settings.</summary>
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text = "";
        public Font font;
        public int fontSize;
        public float characterSize = 1f;
        public TextAnchor anchor = TextAnchor.UpperLeft;
        public TextAlignment alignment = TextAlignment.Left;
    }

    /// <summary>A particle system that only keeps whether it plays; it emits nothing.</summary>
    public class ParticleSystem : Component
    {
        // Unity systems play on awake by default.
        private bool playing = true;

        public Color startColor = Color.white;

        public bool isPlaying { get { return playing; } }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        public void Clear()
        {
        }

        /// <summary>Alive while playing: no particles outlive a stop.</summary>
        public bool IsAlive()
        {
            return playing;
        }
    }
}
