/*
 * Each frame, places this quad just past the main camera's near plane and scales it to fill the
 * view, dividing out the camera root's scale.
 */
using UnityEngine;

public class FullScreenQuadScaler : MonoBehaviour
{
    void Update()
    {
        var camera = Camera.main;
        float DISTANCE = camera.nearClipPlane + 0.01f;
        transform.position = camera.transform.position + camera.transform.forward * DISTANCE;
        // The visible height at distance d is 2·d·tan(fov/2); for example, fov 60 and d 0.31 give
        // about 0.36.
        float height = Mathf.Tan(camera.fieldOfView * Mathf.Deg2Rad * 0.5f) * DISTANCE * 2f;
        var tform = new Vector3(height * camera.aspect, height, 0f);
        var scale = new Vector3(1f / camera.transform.root.localScale.x, 1f / camera.transform.root.localScale.y, 1f / camera.transform.root.localScale.z);
        tform.Scale(scale);

        transform.localScale = tform;
    }
}
