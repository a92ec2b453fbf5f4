// Stand-in for the AR device (host side): the host and tests report planes, light and the camera pose here.
using UnityARInterface;
using UnityEngine;

namespace StandIn
{
    public static class ARDevice
    {
        static ARInterface Device { get { return ARInterface.GetInterface(); } }

        public static bool PlaneDetection { get { return Device._planeDetection; } }

        public static bool AddPlane(string id, Vector3 center, Vector2 extents, Quaternion rotation)
        {
            if (!Device._planeDetection || Device._planes.ContainsKey(id)) return false;
            BoundedPlane p = Store(id, center, extents, rotation);
            Debug.Log("AR: plane added " + id);
            ARInterface.planeAdded?.Invoke(p);
            return true;
        }

        public static bool UpdatePlane(string id, Vector3 center, Vector2 extents, Quaternion rotation)
        {
            if (!Device._planes.ContainsKey(id)) return false;
            ARInterface.planeUpdated?.Invoke(Store(id, center, extents, rotation));
            return true;
        }

        public static bool RemovePlane(string id)
        {
            if (!Device._planes.TryGetValue(id, out BoundedPlane p)) return false;
            Device._planes.Remove(id);
            ARInterface.planeRemoved?.Invoke(p);
            return true;
        }

        static BoundedPlane Store(string id, Vector3 center, Vector2 extents, Quaternion rotation)
        {
            BoundedPlane p = new BoundedPlane { id = id, center = center, extents = extents, rotation = rotation };
            Device._planes[id] = p;
            return p;
        }

        public static void SetLightEstimate(float? ambientIntensity, float? colorTemperature = null)
        {
            ARInterface.LightEstimate e = new ARInterface.LightEstimate();
            if (ambientIntensity.HasValue)
            {
                e.capabilities |= ARInterface.LightEstimateCapabilities.AmbientIntensity;
                e.ambientIntensity = ambientIntensity.Value;
                // the platform's light estimation sets the global shader estimate from the intensity it reports
                Shader.SetGlobalFloat("_GlobalLightEstimation", ambientIntensity.Value);
            }
            if (colorTemperature.HasValue)
            {
                e.capabilities |= ARInterface.LightEstimateCapabilities.AmbientColorTemperature;
                e.ambientColorTemperature = colorTemperature.Value;
            }
            Device._estimate = e;
        }

        public static void SetLightEstimation(bool on) { Device._lightEstimation = on; }

        public static void SetCameraPose(Vector3 devicePosition, Quaternion deviceRotation)
        {
            ARController c = Object.FindObjectOfType<ARController>();
            Camera cam = c != null && c.m_ARCamera != null ? c.m_ARCamera : Camera.main;
            if (cam == null) return;
            cam.transform.localPosition = devicePosition;
            cam.transform.localRotation = deviceRotation;
        }

        public static void Reset()
        {
            ARInterface d = Device;
            d._planes.Clear();
            d._estimate = new ARInterface.LightEstimate();
            d._lightEstimation = d._planeDetection = true;
            d.IsRunning = true;
            ARInterface.planeAdded = ARInterface.planeUpdated = ARInterface.planeRemoved = null;
        }
    }
}
