using System.Collections.Generic;
using UnityEngine;

namespace UnityARInterface
{
    public class BELVIRIA_ARPlaneVisualizer : ARBase
    {
        [SerializeField] private GameObject _planePrefab;
        [SerializeField] private float _planeThickness = 0.01f;

        public int planeLayer;

        private readonly Dictionary<string, GameObject> _planes = new Dictionary<string, GameObject>();
        private string _mainPlaneId;
        private bool _arePlanesVisible = true;

        public bool ArePlanesVisible
        {
            get { return _arePlanesVisible; }
        }

        public int PlaneCount
        {
            get { return _planes.Count; }
        }

        private void OnEnable()
        {
            ARInterface.planeAdded += PlaneAddedHandler;
            ARInterface.planeUpdated += PlaneUpdatedHandler;
            ARInterface.planeRemoved += PlaneRemovedHandler;
        }

        private void OnDisable()
        {
            ARInterface.planeAdded -= PlaneAddedHandler;
            ARInterface.planeUpdated -= PlaneUpdatedHandler;
            ARInterface.planeRemoved -= PlaneRemovedHandler;
        }

        private void PlaneAddedHandler(BoundedPlane plane)
        {
            if (_planes.ContainsKey(plane.id))
            {
                PlaneUpdatedHandler(plane);
                return;
            }

            Transform root = GetRoot();
            if (root == null)
            {
                root = transform;
            }
            GameObject go = _planePrefab != null ? Instantiate(_planePrefab, root) : new GameObject();
            go.transform.SetParent(root, false);
            go.name = "ARPlane " + plane.id;
            go.layer = planeLayer;

            var box = go.GetComponent<BoxCollider>();
            if (box == null)
            {
                box = go.AddComponent<BoxCollider>();
            }
            box.center = Vector3.zero;
            box.size = new Vector3(1f, _planeThickness, 1f);
            var planeId = go.GetComponent<PlaneID>();
            if (planeId == null)
            {
                planeId = go.AddComponent<PlaneID>();
            }
            planeId.value = plane.id;

            _planes.Add(plane.id, go);
            SetRenderersVisible(go, _arePlanesVisible);
            PlaneUpdatedHandler(plane);
        }

        // The main plane keeps the pose and size it had when the car was placed on it.
        private void PlaneUpdatedHandler(BoundedPlane plane)
        {
            GameObject go;
            if (plane.id == _mainPlaneId || !_planes.TryGetValue(plane.id, out go))
            {
                return;
            }

            go.transform.localPosition = plane.center;
            go.transform.localRotation = plane.rotation;
            go.transform.localScale = new Vector3(plane.extents.x, 1f, plane.extents.y);
        }

        private void PlaneRemovedHandler(BoundedPlane plane)
        {
            GameObject go;
            if (plane.id == _mainPlaneId || !_planes.TryGetValue(plane.id, out go))
            {
                return;
            }

            _planes.Remove(plane.id);
            Destroy(go);
        }

        public void ShowAllPlanes()
        {
            SetAllPlanesVisible(true);
        }

        public void HideAllPlanes()
        {
            SetAllPlanesVisible(false);
        }

        public void SetMainPlaneForDrivingCar(string id)
        {
            _mainPlaneId = id;
        }

        public void ResetMainPlaneForDrivingCar()
        {
            _mainPlaneId = null;
        }

        private void SetAllPlanesVisible(bool visible)
        {
            _arePlanesVisible = visible;
            foreach (var go in _planes.Values)
            {
                SetRenderersVisible(go, visible);
            }
        }

        private static void SetRenderersVisible(GameObject go, bool visible)
        {
            foreach (var r in go.GetComponentsInChildren<Renderer>())
            {
                r.enabled = visible;
            }
        }
    }
}
