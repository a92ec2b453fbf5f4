/*
 * Places a car object on a detected AR plane using the screen center. Until placement, each
 * LateUpdate raycasts from the center against the plane layer and feeds the hit to the AR
 * controller. When mouse button 0 is released over a plane, it calls SetupPlacement, which anchors
 * the car, positions the drive plane and stops further placement work. isDriveMode swaps between
 * an anchored car and a free car resting on the active drive plane. HideContent and
 * ResetPlacementState undo placement and turn plane detection back on. Only ResetPlacementState
 * also clears _isMainPlaneInitialized, which lets LateUpdate resume placement.
 */
using UnityEngine;
using UnityEngine.SpatialTracking;
using UnityARInterface;

public class PlaceCarOnPlaneByCam : ARBase
{
    [SerializeField]
    private GameObject _ObjectToPlace;

    /// <summary>
    /// Compared with null through Unity's equality operator, which also matches a destroyed
    /// component, so a new anchor is added after Destroy.
    /// </summary>
    private ARAnchor _arAnchor;
    private int fingerID = -1;
    private ARController _ARController;
    private float _RotationAngle;

    public BELVIRIA_ARPlaneVisualizer _arPlaneVisualizer;

    [SerializeField]
    private GameObject _drivePlane;

    private bool _isDriveMode;
    private bool _isMainPlaneInitialized;
    private Material _drivePlaneMaterial;
    private bool _carPlaced;

    void Awake()
    {
        fingerID = 0;
    }

    void OnEnable()
    {
        // Refreshed on each enable.
        _ARController = GetFirstEnabledControllerInChildren();
    }

    public bool CheckRayHitARPlane(Vector2 screenlocation, out RaycastHit rayHit)
    {
        // A disabled component reports no hit and returns an empty RaycastHit.
        if (!enabled)
        {
            rayHit = new RaycastHit();
            return false;
        }

        Vector3 vp = screenlocation;
        // Converts the pixel position to viewport space: (540, 960) on a 1080×1920 screen becomes
        // (0.5, 0.5).
        vp.x /= Screen.width;
        vp.y /= Screen.height;
        var c = GetCamera();
        Ray ray = c.ViewportPointToRay(vp);
        var planeLayer = GetComponent<BELVIRIA_ARPlaneVisualizer>().planeLayer;
        // Builds a mask with only the visualizer's plane layer set; the visualizer must sit on
        // this same GameObject.
        var mask = 1 << planeLayer;
        return Physics.Raycast(ray, out rayHit, float.MaxValue, mask);
    }

    public void PlaceCarToWorldPosition(Vector3 position)
    {
        _ObjectToPlace.transform.position = position;
        _ARController.pointOfInterest = position;

        _arAnchor = _ObjectToPlace.GetComponent<ARAnchor>();
        if (null == _arAnchor)
        {
            _arAnchor = _ObjectToPlace.AddComponent<ARAnchor>();
        }
        else
        {
            _arAnchor.UpdateAnchor();
        }
    }

    void LateUpdate()
    {
        // Input over UI elements is ignored. Once the main plane is set, placement work stops
        // until ResetPlacementState.
        var isOverUIElem = (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) && EventSystemExt.IsPointerOverUIObject(Input.mousePosition);
        if (isOverUIElem || _isMainPlaneInitialized)
            return;

        // Uses integer division: a 1081-pixel-wide screen gives x 540.
        var screenloc = new Vector2(Screen.width / 2, Screen.height / 2);

        if (!_carPlaced)
        {
            ShowContent();

            RaycastHit rayHit;
            if (CheckRayHitARPlane(screenloc, out rayHit))
            {
                // Repeats every frame until placement, feeding the current center hit to the
                // controller.
                _ARController.pointOfInterest = _ObjectToPlace.transform.position;
                _ARController.AlignWithPointOfInterest(rayHit.point);
            }


            if (Input.GetMouseButtonUp(0))
            {
                if (CheckRayHitARPlane(screenloc, out rayHit))
                {
                    ShowContent();
                    SetupPlacement(rayHit);
                }
            }
        }
    }

    public void SetupPlacement(RaycastHit rayHit)
    {
        // als diese Ebene wird der neuer Platz zum Parken des Wagen verwendet
        _isMainPlaneInitialized = true;
        // Uses the hit plane's transform position, not the hit point.
        _drivePlane.transform.position = rayHit.transform.position;
        // Wo er Parkt wird relativ festgelegt
        _ARController.pointOfInterest = _ObjectToPlace.transform.position;
        _ARController.AlignWithPointOfInterest(rayHit.point);
        _carPlaced = true;

        if (null == _arAnchor)
        {
            _arAnchor = _ObjectToPlace.AddComponent<ARAnchor>();
        }
        else
        {
            _arAnchor.UpdateAnchor();
        }
        _arPlaneVisualizer.HideAllPlanes();
    }

    public bool isDriveMode
    {
        get
        {
            return _isDriveMode;
        }
        set
        {
            _isDriveMode = value;
            if (_isDriveMode)
            {
                _drivePlane.SetActive(true);
                _arPlaneVisualizer.HideAllPlanes();
                // Keeps only the yaw, so the car stands level on the drive plane.
                _ObjectToPlace.transform.rotation = Quaternion.Euler(0f, _ObjectToPlace.transform.rotation.eulerAngles.y, 0f);


                // Lifts the car only if it sits at or below the drive plane. Plane y 0.05 and car
                // y 0.02 give 0.03 + _displaceCar 0.01, which moves the car to 0.06. A car above
                // the plane stays where it is.
                float yDisplacement = _drivePlane.transform.position.y - _ObjectToPlace.transform.position.y;

                if (yDisplacement >= 0f)
                    _ObjectToPlace.transform.position += new Vector3(0f, yDisplacement + _displaceCar, 0f);

                // Remove the ARanchor so that the ridecontent can be move via code
                Destroy(_ObjectToPlace.GetComponent<ARAnchor>());
            }
            else
            {
                _ObjectToPlace.transform.rotation = Quaternion.Euler(0f, _ObjectToPlace.transform.rotation.eulerAngles.y, 0f);
                _drivePlane.SetActive(false);
                // Re-anchors the car where it now stands.
                PlaceCarToWorldPosition(_ObjectToPlace.transform.position);
            }
        }
    }

    // Show and hide content
    public float _displaceCar = 0.01f;

    public void HideContent()
    {
        print("content set to hide");
        // Leaves _isMainPlaneInitialized set, so LateUpdate still skips placement until
        // ResetPlacementState.
        _carPlaced = false;

        if (null != _ARController)
        {
            _ARController.SetPlaneDetection(true);
        }
        Destroy(_ObjectToPlace.GetComponent<ARAnchor>());
    }

    public void ShowContent()
    {
        // Switches CarModeController to LineModel only when it exists and is in another mode;
        // LateUpdate calls this every frame before placement.
        if (null != CarModeController.Instance && CarModeController.Instance.GetCurrentMode() != CarModeController.CarModeState.LineModel)
            CarModeController.Instance.SetMode(CarModeController.CarModeState.LineModel);
    }

    public void ActivatePlanes()
    {
        _arPlaneVisualizer.ShowAllPlanes();
    }

    public void DeActivatePlanes()
    {
        _arPlaneVisualizer.HideAllPlanes();
    }

    public void ResetPlacementState()
    {
        print("resetted placementstate");

        // Full reset: clears the rotation, hides the drive plane and clears both flags, so
        // LateUpdate resumes placement.
        _ObjectToPlace.transform.rotation = Quaternion.identity;
        _drivePlane.SetActive(false);
        _carPlaced = false;
        _isMainPlaneInitialized = false;

        if (null != _arPlaneVisualizer)
        {
            _arPlaneVisualizer.ResetMainPlaneForDrivingCar();
        }

        if (null != _ARController)
        {
            _ARController.SetPlaneDetection(true);
        }
        Destroy(_ObjectToPlace.GetComponent<ARAnchor>());
    }

    public bool IsPlaced()
    {
        return _carPlaced;
    }
}
