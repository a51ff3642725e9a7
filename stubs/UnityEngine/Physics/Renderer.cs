// Stand-in for UnityEngine.Renderer, MeshRenderer, MeshFilter and Light (Unity engine): nothing is drawn or lit.
// A renderer starts with a placeholder material as its shared material.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials = { new Material { name = "Default-Material" } };

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                    m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
    }

    public class Light : Behaviour
    {
    }
}
