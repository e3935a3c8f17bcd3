// Stand-in for Unity: materials, meshes and renderers hold what they are given; nothing is drawn.
namespace UnityEngine
{
    public class Material : Object
    {
        public Color color;

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices;
        public int[] triangles;

        // Normals only serve drawing, which the stand-in does not do.
        public void RecalculateNormals()
        {
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        private Material shared;
        private bool own;

        // The first read gives this renderer its own copy of the shared material, as Unity does.
        public Material material
        {
            get
            {
                if (!own && shared != null)
                    shared = new Material(shared);
                own = true;
                return shared;
            }
            set
            {
                shared = value;
                own = false;
            }
        }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public static class RenderSettings
    {
        public static Material skybox;
    }
}
