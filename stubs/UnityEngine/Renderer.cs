// Stand-in for Unity's Renderer, Material and Bounds (engine stand-in for running the game's scripts under .NET).
namespace UnityEngine
{
    public class Material : Object
    {
        public Material() { }
        public Material(string name) { this.name = name; }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] materials = new Material[0];
        public Bounds bounds;

        // Like Unity, the getter returns a copy; set the array back to change the slots.
        public Material[] sharedMaterials
        {
            get { return (Material[])(materials ?? new Material[0]).Clone(); }
            set { materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        // No per-renderer instance is made: this is the first slot.
        public Material material
        {
            get { return materials != null && materials.Length > 0 ? materials[0] : null; }
            set
            {
                if (materials == null || materials.Length == 0) materials = new Material[1];
                materials[0] = value;
            }
        }
    }
}
