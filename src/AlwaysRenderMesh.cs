using UnityEngine;

public class AlwaysRenderMesh : MonoBehaviour
{
    private const float BoundsSize = 10000f;

    // Bounds this large never leave the view frustum, so the mesh is never culled.
    public void FixRenderBug()
    {
        var filter = GetComponent<MeshFilter>();
        if (filter != null && filter.mesh != null)
        {
            filter.mesh.bounds = new Bounds(Vector3.zero, Vector3.one * BoundsSize);
        }
    }
}
