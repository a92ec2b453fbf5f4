/*
 * On Awake, calls FixRenderBug on every active AlwaysRenderMesh in the scene.
 */
using UnityEngine;

public class FixRenderBug : MonoBehaviour
{
    void Awake()
    {
        var renderers = FindObjectsOfType<AlwaysRenderMesh>();
        foreach (var renderer in renderers)
        {
            renderer.FixRenderBug();
        }
    }
}
