using UnityEngine;

public class PolygonDrawer : MonoBehaviour
{
    public Material material;

    public Transform[] vertices;

    MeshRenderer mRenderer;
    MeshFilter mFilter;

    void Start()
    {
        Draw();
    }

    /// <summary>
    /// Rebuilds every frame so moved vertex transforms show at once; a new Mesh replaces the last
    /// one on every call.
    /// </summary>
    void Update()
    {
        Draw();
    }

    [ContextMenu("Draw")]
    public void Draw()
    {
        Vector2[] points = new Vector2[vertices.Length];
        Vector3[] points3 = new Vector3[vertices.Length];
        for (int i = 0; i < vertices.Length; i++)
        {
            // Local positions become mesh vertices, so they line up only when each vertex
            // transform's parent is this object.
            var pos = vertices[i].localPosition;
            // Triangulation sees only x and y; z is kept in the mesh.
            points[i] = new Vector2(pos.x,pos.y);
            points3[i] = pos;
        }
        Triangulator tr = new Triangulator(points);
        // Indices refer to points3, which keeps the same order as points.
        int[] indices = tr.Triangulate();
        Mesh msh = new Mesh();
        msh.vertices = points3;
        msh.triangles = indices;

        if (mRenderer == null)
        {
            mRenderer = gameObject.GetOrAddComponent<MeshRenderer>();
        }
        mRenderer.material = material;

        if (mFilter == null)
        {
            mFilter = gameObject.GetOrAddComponent<MeshFilter>();
        }

        // The previous mesh is destroyed, so the rebuild each frame frees it.
        if (mFilter.mesh != null)
        {
            Destroy(mFilter.mesh);
        }
        mFilter.mesh = msh;
    }
}
