/*
 * Stops the Camera on the same object from frustum-culling: before each cull it swaps in a huge
 * culling volume, and on disable it restores the default.
 */
using UnityEngine;

public class DisableFrustumCulling : MonoBehaviour
{
    Camera camera;

    void Start()
    {
        camera = GetComponent<Camera>();
    }

    void OnPreCull()
    {
        // Orthographic bounds span the full float range and the volume is shifted along the view
        // axis, so objects at any position and depth fall inside it.
        camera.cullingMatrix =
            Matrix4x4.Ortho(float.MinValue, float.MaxValue, float.MinValue, float.MaxValue, 0.001f, float.MaxValue) *
            Matrix4x4.Translate(Vector3.forward * float.MinValue / 2) *
            camera.worldToCameraMatrix;
    }

    void OnDisable()
    {
        camera.ResetCullingMatrix();
    }
}
