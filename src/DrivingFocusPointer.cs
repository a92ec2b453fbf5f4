/*
 * Each LateUpdate, places a focus indicator where a ray from the center of the AR camera's view
 * hits colliders on the chosen layers. The SquareState setter is the single switch between the two
 * pointer objects: Found shows the found pointer, and any other state shows the finding pointer. A
 * hit inside the distance band tilts, turns and scales the found pointer by distance. A hit beyond
 * the band, or no hit at all, switches to Finding. Both distance limits are multiplied by the AR
 * controller's scale read from TouchScale, so the band follows the AR world's scale.
 */
using UnityEngine;
using WelsaLor.UtilityKit;

public class DrivingFocusPointer : SingletonBehaviour<DrivingFocusPointer>
{
    public enum FocusState { Initializing, Finding, Found };
    /// <summary>
    /// Holds Initializing, the first enum value, by default until Start assigns it.
    /// </summary>
    private FocusState _squareState;
    [SerializeField] public LayerMask _collisionLayerMask;

    [SerializeField] private GameObject _arRoot;
    private Camera _arCamera;
    [SerializeField] private GameObject _findingPointer;
    [SerializeField] private GameObject _foundPointer;
    private Vector3 _lastKnownScaleFoundPointer;

    private bool _trackingInitialized;

    [SerializeField] private float _initialDistanceToTransformToFinding = 15f;
    [SerializeField] private float _maxDistanceToTransformTofinding = 60f;
    [SerializeField] private float _referenceDistanceScale = 1.0f;

    [SerializeField] public float _findingSquareDist = 0.5f;
    private float _maxRayDistance = Mathf.Infinity;

    public FocusState SquareState
    {
        get
        {
            return _squareState;
        }

        set
        {
            _squareState = value;
            _foundPointer.SetActive(_squareState == FocusState.Found);
            _findingPointer.SetActive(!(_squareState == FocusState.Found));
        }
    }

    void Awake()
    {
        // Requires a Camera on the first child of _arRoot; every ray in LateUpdate is cast from
        // it.
        _arCamera = _arRoot.transform.GetChild(0).GetComponent<Camera>();
    }

    // Use this for initialization
    void Start()
    {
        SquareState = FocusState.Initializing;
        _trackingInitialized = true;
        _lastKnownScaleFoundPointer = _foundPointer.transform.localScale;
    }

    private void OnEnable()
    {
        // Reassigning the current state reruns the setter, which turns back on the pointer that
        // OnDisable hid.
        SquareState = SquareState;
    }

    private void OnDisable()
    {
        if (_findingPointer != null)
        {
            _findingPointer.SetActive(false);
        }

        if (_foundPointer != null)
        {
            _foundPointer.SetActive(false);
        }
    }

    // Update is called once per frame
    void LateUpdate()
    {
        Vector3 screenCenter = new Vector3(0.5f, 0.5f, 0f);
        Ray ray = _arCamera.ViewportPointToRay(screenCenter);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit, _maxRayDistance, _collisionLayerMask))
        {
            _foundPointer.transform.position = hit.point;
            _foundPointer.transform.rotation = hit.transform.rotation;
            _foundPointer.transform.localScale = Vector3.one;
            _lastKnownScaleFoundPointer = _foundPointer.transform.localScale;

            Plane arCamPlane = new Plane(_arCamera.transform.forward, _arCamera.transform.position);
            float hitDistanceFromARCam = arCamPlane.GetDistanceToPoint(_foundPointer.transform.position);

            float ARScale = TouchScale.Instance._ARController.scale;
            float initialDistance = _initialDistanceToTransformToFinding * ARScale;
            float maxDistance = _maxDistanceToTransformTofinding * ARScale;

            // The band runs from initialDistance to maxDistance, both scaled by ARScale: 15 to 60
            // at scale 1, and 7.5 to 30 at scale 0.5.
            if (hitDistanceFromARCam >= initialDistance && hitDistanceFromARCam <= _maxDistanceToTransformTofinding * ARScale)
            {
                SquareState = FocusState.Found;

                hitDistanceFromARCam = Mathf.Clamp(hitDistanceFromARCam, 0, maxDistance);
                // This is 0 at initialDistance and 1 at maxDistance. With ARScale 1 and limits 15
                // and 60, a hit at 30 gives (15-30)/(15-60) = 0.33, so the second child turns a
                // third of the way from a 75° tilt to none.
                float angleScale = (initialDistance - hitDistanceFromARCam) / (initialDistance - maxDistance);
                _foundPointer.transform.GetChild(1).localRotation = Quaternion.Slerp(Quaternion.Euler(75f, 0f, 0f), Quaternion.identity, angleScale);
                _foundPointer.transform.LookAt(_arCamera.transform.position);
                // _lastKnownScaleFoundPointer was set to one above, so the scale is distance ×
                // _referenceDistanceScale / ARScale × 5; at distance 30 with both factors 1 that
                // is 150.
                _foundPointer.transform.localScale = _lastKnownScaleFoundPointer * hitDistanceFromARCam * _referenceDistanceScale / ARScale * 5f;
            }
            else if (hitDistanceFromARCam > maxDistance)
            {
                SquareState = FocusState.Finding;
                _foundPointer.transform.GetChild(1).localRotation = Quaternion.Euler(new Vector3(90, 0, 0));
                _foundPointer.transform.localRotation = Quaternion.identity;
            }
            else
            {
                // Hits nearer than initialDistance still count as Found, but they keep a fixed 90°
                // child rotation and get no distance scaling.
                SquareState = FocusState.Found;
                _foundPointer.transform.GetChild(1).localRotation = Quaternion.Euler(new Vector3(90, 0, 0));
                _foundPointer.transform.localRotation = Quaternion.identity;
            }
        }
        else
        {
            SquareState = FocusState.Finding;
        }
    }
}
