/*
 * Mirrors each tracked AR plane as a GameObject with a thin box collider on planeLayer, kept in a
 * dictionary by plane id and updated from the ARInterface plane events. One plane can be marked as
 * the main plane for the driving car. Its object then ignores updates and removals, so it stays
 * where it was. Visibility is a single switch for all planes and is applied to new ones as they
 * arrive.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityARInterface
{
    public class BELVIRIA_ARPlaneVisualizer : ARBase
    {
        public int planeLayer;

        /// <summary>
        /// Holds every plane object made here, including the main plane after AR stops reporting
        /// it, so PlaneCount counts it.
        /// </summary>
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
            // Subscriptions follow the enabled state, so no plane events are handled while
            // disabled.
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
            Transform root = GetRoot();
            if (root == null)
            {
                // Falls back to this object when GetRoot returns null.
                root = transform;
            }
            GameObject go = new GameObject("ARPlane " + plane.id);
            go.transform.SetParent(root, false);
            go.layer = planeLayer;
            go.AddComponent<MeshRenderer>().enabled = _arePlanesVisible;
            // The collider is 1 by 1 and is later scaled by the plane extents; extents (2, 3) give
            // scale (2, 1, 3) and a 2 by 0.01 by 3 collider.
            go.AddComponent<BoxCollider>().size = new Vector3(1f, 0.01f, 1f);
            go.AddComponent<PlaneID>().value = plane.id;

            // Dictionary.Add throws if the same id is added twice.
            _planes.Add(plane.id, go);
            // Applies the initial pose and size through the update path.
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
            // Extents x and y map to local x and z, and the y scale stays 1 so the collider keeps
            // its thickness.
            go.transform.localScale = new Vector3(plane.extents.x, 1f, plane.extents.y);
        }

        private void PlaneRemovedHandler(BoundedPlane plane)
        {
            GameObject go;
            if (plane.id == _mainPlaneId || !_planes.TryGetValue(plane.id, out go))
            {
                return;
            }

            // Removed from the dictionary and destroyed together, so the dictionary never holds a
            // destroyed object.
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
            // Later updates and removals for that plane apply again.
            _mainPlaneId = null;
        }

        private void SetAllPlanesVisible(bool visible)
        {
            // Stored so planes added later get the same visibility.
            _arePlanesVisible = visible;
            foreach (var go in _planes.Values)
            {
                go.GetComponent<MeshRenderer>().enabled = visible;
            }
        }
    }
}
