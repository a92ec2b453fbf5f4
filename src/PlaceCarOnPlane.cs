using UnityEngine;
using UnityARInterface;
using UnityEngine.EventSystems;

//This script is directly connected to ARGameObjects layer.
public class PlaceCarOnPlane : ARBase
{
    //Controller for AR backend.
    public BELVIRIA_ARController arCntrl;
    public BELVIRIA_ARPlaneVisualizer arPlaneVisualizer;

    [SerializeField]
    //GameObject which is going to be a part of the scene after tap to the plane.
    GameObject m_ObjectToPlace;

    //All this because we can't use tap gesture from recognicers without utilities.
    int fingerID = -1;
    bool isMainPlaneInitialized = false;

    // Use this for initialization
    private void Awake()
    {
        // Pointer id 0 is the first touch, used for the UI check.
        fingerID = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // Taps over UI are ignored, and after the first placement all taps are ignored.
        if (EventSystem.current.IsPointerOverGameObject(fingerID) || isMainPlaneInitialized)
        {
            return;
        }

        //For mobile platform
        if (Input.GetMouseButton(0))
        {
            Camera cam = GetCamera();
            Ray ray = cam.ScreenPointToRay(Input.mousePosition);

            // The ray only hits objects on the ARGameObject layer.
            int layerMask = 1 << LayerMask.NameToLayer("ARGameObject");

            //Tap to the plane.
            if (Physics.Raycast(ray, out RaycastHit hit, float.MaxValue, layerMask))
            {
                //Increase size of platform.
                hit.transform.localScale += new Vector3(1000, 0, 1000);


                // The hit object needs a PlaneID in itself or its children; without one, this line
                // throws.
                string planeID = hit.transform.gameObject.GetComponentInChildren<PlaneID>().value;
                arPlaneVisualizer.SetMainPlaneForDrivingCar(planeID);
                Debug.Log("planeID == " + planeID);


                m_ObjectToPlace.SetActive(true);
                //Place a car to position where player tapped and add 0.2 to Y axix in order to avoid Car hitting the ground.
                m_ObjectToPlace.transform.position = (hit.point + new Vector3(0, 0.2f, 0));

                // Plane detection stops after placement, but only if a controller is assigned.
                if (null != arCntrl)
                arCntrl.SetPlaneDetection(false);

                // This latch makes placement happen once.
                isMainPlaneInitialized = true;
            }
        }
    }
}
