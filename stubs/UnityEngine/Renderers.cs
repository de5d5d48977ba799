// Part of the engine stand-in (stubs/UnityEngine): renderers as holders of materials and settings; nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] _shared;
        bool _instanced;
        public bool enabled { get; set; } = true;
        public bool isVisible => false;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Bounds bounds { get; set; }

        /// <summary>A renderer made without a material has Unity's default one.</summary>
        public Material sharedMaterial
        {
            get { return sharedMaterials.FirstOrDefault(); }
            set { _shared = new[] { value }; _instanced = false; }
        }
        public Material[] sharedMaterials
        {
            get { return _shared ?? (_shared = new[] { new Material(Shader.Find("Standard")) { name = "Default-Material" } }); }
            set { _shared = value; _instanced = false; }
        }
        /// <summary>The first read copies the shared materials, so changes stay on this renderer.</summary>
        public Material[] materials
        {
            get
            {
                if (!_instanced) { _shared = sharedMaterials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray(); _instanced = true; }
                return _shared;
            }
            set { _shared = value; _instanced = true; }
        }
        public Material material
        {
            get { return materials.FirstOrDefault(); }
            set { materials = new[] { value }; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer
    {
        public Mesh mesh { get; set; }
    }
}
