/*
 * Keeps a marker at a steady on-screen size and turns it toward the camera's view as it moves
 * away. Each LateUpdate scales it by its distance from the camera's plane. It blends the rotation
 * from its starting rotation toward the camera's forward between the two distance thresholds, and
 * LookAt can override all of this.
 */
using UnityEngine;

public class DriveTargerMarker : MonoBehaviour
{
    [SerializeField] Camera _camera;
    [SerializeField] float _objectScale = 1f;
    [SerializeField] float _initialDistanceToStartLookingAtCamera = 15;
    [SerializeField] float _maxDistance = 60;
    [SerializeField] bool _lookAtCamera = true;

    Vector3 initialScale;
    Quaternion currentRotation;
    // Start is called before the first frame update
    void Start()
    {
        initialScale = transform.localScale;
        // Captured once, so the near-range rotation and the blend's start point both stay fixed at
        // the starting orientation.
        currentRotation = transform.rotation;

        if (_camera == null)
        {
            _camera = Camera.main;
        }
    }

    private void OnDisable()
    {
		Debug.Log("Some mf disabled me");
    }

    // Update is called once per frame
    void LateUpdate()
    {
        Plane cameraPlane = new Plane(_camera.transform.forward, _camera.transform.position);
        // This distance is signed along the camera's forward, so a marker behind the camera gets a
        // negative, mirrored scale.
        float distance = cameraPlane.GetDistanceToPoint(transform.position);
        transform.localScale = initialScale * distance * _objectScale;

        if (distance >= _initialDistanceToStartLookingAtCamera)
        {
            distance = distance > _maxDistance ? _maxDistance : distance;

            // With the defaults 15 and 60, a distance of 37.5 gives (15-37.5)/(15-60) = 0.5,
            // halfway through the blend; any distance of 60 or more gives 1.
            float lerpPercent = (_initialDistanceToStartLookingAtCamera - distance) / (_initialDistanceToStartLookingAtCamera - _maxDistance);
            transform.rotation = Quaternion.Slerp(currentRotation, Quaternion.LookRotation(_camera.transform.forward), lerpPercent);

            //transform set eulers    z->0
            Vector3 desireedRotation = transform.localRotation.eulerAngles;
            // Removing roll keeps the marker upright after the slerp.
            desireedRotation.z = 0;
            transform.localRotation = Quaternion.Euler(desireedRotation);
        }
        else
        {
            transform.rotation = currentRotation;
        }

        if (_lookAtCamera)
        {
            // When this is enabled, it replaces the rotation set above on every frame.
            transform.LookAt(_camera.transform);
        }
    }
}
