// Stand-in for the AR device SDK (UnityARInterface): ARController on the AR root, ARBase, ARAnchor.
using UnityEngine;

namespace UnityARInterface
{
    public class ARController : MonoBehaviour
    {
        public Camera m_ARCamera;
        float _scale = 1f;
        Quaternion _rotation = Quaternion.identity;

        public Vector3 pointOfInterest { get; set; }

        public float scale
        {
            get { return _scale; }
            set { Turn(value, _rotation); }
        }

        public Quaternion rotation
        {
            get { return _rotation; }
            set { Turn(_scale, value); }
        }

        void Turn(float s, Quaternion r)
        {
            Transform t = transform;
            Vector3 device = Quaternion.Inverse(t.rotation) * (pointOfInterest - t.position) / _scale;
            _scale = s;
            _rotation = r;
            t.localScale = Vector3.one * s;
            t.rotation = r;
            t.position = pointOfInterest - r * (device * s);
        }

        public void AlignWithPointOfInterest(Vector3 position)
        {
            transform.position += pointOfInterest - position;
        }

        public void SetPlaneDetection(bool enabled)
        {
            ARInterface.GetInterface()._planeDetection = enabled;
        }
    }

    public class ARBase : MonoBehaviour
    {
        public ARController GetFirstEnabledControllerInChildren()
        {
            foreach (ARController c in transform.root.GetComponentsInChildren<ARController>())
                if (c.enabled) return c;
            // When the root's hierarchy has no enabled controller, this stub also searches the
            // whole scene for an active one.
            foreach (ARController c in FindObjectsOfType<ARController>())
                if (c.isActiveAndEnabled) return c;
            return null;
        }

        public Transform GetRoot()
        {
            ARController c = GetFirstEnabledControllerInChildren();
            return c != null ? c.transform : null;
        }

        public Camera GetCamera()
        {
            ARController c = GetFirstEnabledControllerInChildren();
            return c != null && c.m_ARCamera != null ? c.m_ARCamera : Camera.main;
        }
    }

    public class ARAnchor : MonoBehaviour
    {
        // The device keeps no anchor pose here: nothing reads one.
        public void UpdateAnchor() { }
    }
}
