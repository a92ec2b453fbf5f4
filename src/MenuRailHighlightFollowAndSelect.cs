/*
 * Keeps a rail texture turned toward _target each frame and maps car-mode states and sensor areas
 * by name onto entries of _areasSwitchInfo. When _useLocatorSensor is set, area changes from the
 * TargetLocationSensor slide the text background's texture offset to the entry and then have
 * MenuRailDynamicText highlight that mode. Otherwise, highlight changes only move the
 * MenuHighlightBar. Taps are raycast against the MenuInput layer to fire an entry's input trigger.
 * Taps that miss go to PlaceCarOnPlaneByCam to place or re-place the car, unless the main camera
 * is inside this object's trigger.
 */
using WelsaLor.UtilityKit;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuRailHighlightFollowAndSelect : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Use Target Location sensor to define highlight or wait for manual highlight selection.")]
    private bool _useLocatorSensor = true;

    [Tooltip("set for each mode starting angle in degree, texture offset value and its name.")]
    [SerializeField]
    private AreaTextureInfo[] _areasSwitchInfo;

    public Transform _target;
    public Material _materialRail;
    public Material _materialRailSelect;
    public Material _materialTextBack;
    public GameObject _gameObjectTextBack;
    public GameObject _gameObjectTextReference;
    public MenuHighlightBar _highlightBar;

    [Tooltip("Offset between uv.y's coordinates from material rail select and text background.")]
    public float _materialOffsetV;

    [SerializeField]
    private TargetLocationSensor _locationSensor;

    /// <summary>
    /// Texture offset of the area last slid to, which is the start of the next slide; it is zero
    /// before the first slide.
    /// </summary>
    float _offsetLast;
    bool _allowInteraction;
    LTDescr _fadingTextTween;
    CarModeController.CarModeState _currentState;
    /// <summary>
    /// -2 differs from every index GetAreaIndexByName returns, including -1, so the first highlight
    /// change after enable is never skipped.
    /// </summary>
    int _lastHighlightStateIndex = -2;
    /// <summary>
    /// Cleared while the main camera is inside this object's trigger; during that time, taps that
    /// miss the menu place nothing.
    /// </summary>
    bool _allowCarPlacement = true;
    float _timeToShowPlanesBeforeHidingThem = 2.0f;
    
    public void OnStateChange(CarModeController.CarModeState state)
    {
        _currentState = state;

        gameObject.SetActive(true);

        // Entry names must match the enum member names exactly, because the lookup compares
        // against state.ToString() with ordinal string equality.
        int index = GetAreaIndexByName(state.ToString());
        if (index >= 0)
        {
            StartCoroutine(SwitchSelectedState(index));
        }
        else
        { 
            MenuRailDynamicText.Instance.ShowCarModes(string.Empty);
        }
    }

    public void OnHighlightChange(CarModeController.CarModeState state)
    {
        if (_useLocatorSensor)
        {
            return;
        }

        int index = GetAreaIndexByName(state.ToString());
        // A repeated index is skipped; an unknown state (-1) clears the bar.
        if (_lastHighlightStateIndex == index)
        {
            return;
        }

        _highlightBar.OnSelectionChanged(index >= 0 ? _areasSwitchInfo[index].RailAngle : -1.0f);

        _lastHighlightStateIndex = index;
    }

    void OnEnable()
    {
        // Renderer.material returns an instance, so the offset slides change only this text
        // background; any material assigned to the field is replaced here.
        _materialTextBack = _gameObjectTextBack.GetComponent<MeshRenderer>().material;

        _lastHighlightStateIndex = -2;
        StartCoroutine(SwitchSelectionHighlightToNone());

        if (!_useLocatorSensor)
        {
            return;
        }

        // Subscribing here and unsubscribing in OnDisable keeps one handler per enable, and the
        // current area is applied at once so the highlight does not wait for a change.
        _locationSensor.OnAreaChanged += OnLocationAreaChanged;

        var currentArea = _locationSensor.GetCurrentArea();
        if(currentArea != null)
        {
            OnLocationAreaChanged(currentArea);
        }
    }

    private void OnDisable()
    {
        if (!_useLocatorSensor)
        {
            return;
        }

        _locationSensor.OnAreaChanged -= OnLocationAreaChanged;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.transform.tag == "MainCamera")
        {
            _allowCarPlacement = false;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.transform.tag == "MainCamera")
        {
            _allowCarPlacement = true;
        }
    }

    void Update()
    {
        var direction = _target.position - transform.position;
        var railYaw = transform.rotation.eulerAngles.y;
        // The target's bearing, 180 + atan2(x, -z) in degrees plus the rail's yaw, maps onto one
        // texture turn. For example, a target along -z with yaw 0 gives 180 + 0 = 180 degrees,
        // which is an offset of 0.5.
        float angle = 180.0f + Mathf.Rad2Deg * Mathf.Atan2(direction.x, -direction.z);
        angle += railYaw;

        _materialRail.mainTextureOffset = new Vector2(0.0f, angle / 360.0f);
    }

    public void OnTapEvent(Vector2 location)
    {
        if (Camera.main != null)
        {
            //transform touch position into ViewportPoint units
            Vector3 p = location;
            // Converts screen pixels to the 0..1 viewport range; for example, (540, 960) on a
            // 1080x1920 screen gives (0.5, 0.5).
            p.x /= Screen.width;
            p.y /= Screen.height;

            Ray ray = Camera.main.ViewportPointToRay(p);

            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, float.PositiveInfinity, LayerMask.GetMask("MenuInput")))
            {
                Transform objectHit = hit.collider.transform;

                foreach (var mode in _areasSwitchInfo)
                {
                    var raycastingTriggerInput = mode.RaycastingTriggerInput;
                    // The collider hit is matched to an entry's input trigger by transform. The
                    // first match fires its event with its target state and updates the highlight
                    // bar, which OnHighlightChange ignores while the sensor is in use.
                    if (objectHit == raycastingTriggerInput.transform)
                    {
                        raycastingTriggerInput.OnInputStateChange.Invoke(raycastingTriggerInput.TargetCarModeState);
                        OnHighlightChange(raycastingTriggerInput.TargetCarModeState);
                        break;
                    }
                }
            }
            else
            {
                // A miss needs the camera outside this trigger and a placer that is not in drive
                // mode. A car that is already placed gets its placement set up again with the
                // planes shown, and an unplaced car goes where the ray hits an AR plane.
                if (_allowCarPlacement)
                {
                    PlaceCarOnPlaneByCam placeCar = FindObjectOfType<PlaceCarOnPlaneByCam>();
                    if (placeCar != null && !placeCar.isDriveMode)
                    {
                        if (placeCar.IsPlaced())
                        {
                            ShowPlanesAndRaycastAfterTime(placeCar, location);
                        }
                        else
                        {
                            RaycastHit hitInfo;
                            if (placeCar.CheckRayHitARPlane(location, out hitInfo))
                            {
                                placeCar.PlaceCarToWorldPosition(hitInfo.point);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Planes are shown even when the ray hits no plane, and each tap starts its own hide timer, so
    /// an earlier timer can hide planes shown by a later tap.
    /// </summary>
    void ShowPlanesAndRaycastAfterTime(PlaceCarOnPlaneByCam pcopbc, Vector2 location)
    {
        Debug.Log("before: " + Time.time + " with timescale == " + Time.timeScale);
        RaycastHit hitInfo;
        if (pcopbc.CheckRayHitARPlane(location, out hitInfo))
        {
            pcopbc.SetupPlacement(hitInfo);
            Debug.Log("after: " + Time.time);
        }
        pcopbc.ActivatePlanes();

        StartCoroutine(HidePlanesAfterTime(pcopbc));
    }

    IEnumerator HidePlanesAfterTime (PlaceCarOnPlaneByCam pcopbc)
    {
        yield return new WaitForSeconds(_timeToShowPlanesBeforeHidingThem);
        pcopbc.DeActivatePlanes();
    }

    private void OnLocationAreaChanged(AreaDefinition area)
    {
        // A null area (the target inside the sensor collider) matches no entry.
        int index = area != null ? GetAreaIndexByName(area.Name) : -1;
        // Areas with no matching entry are ignored, and the previous highlight stays in place.
        if (index >= 0)
        {
            StartCoroutine(SwitchSelectionHighlight(index));
        }
    }

    /// <summary>
    /// Returns the first entry whose LocationAreaName equals name, case-sensitive, or -1. Every
    /// entry needs a LocationAreaName, since Equals is called on it.
    /// </summary>
    private int GetAreaIndexByName(string name)
    {
        for (int i = 0; i < _areasSwitchInfo.Length; i++)
        {
            if (_areasSwitchInfo[i].LocationAreaName.Equals(name))
            {
                return i;
            }
        }
        return -1;
    }

    IEnumerator SwitchSelectionHighlight(int index)
    {
        var mode = _areasSwitchInfo[index];
        float offsetDst = mode.TextureOffset;
        float offsetSrc = _offsetLast;

        _gameObjectTextBack.SetActive(true);
        _offsetLast = offsetDst;

        // The offset is treated as one repeating turn so the slide crosses the seam the short way.
        // A move from 1.0 to 0.2 starts from 0 instead, and a move from 0.2 to 1.0 targets 0.0
        // instead. _offsetLast keeps the unadjusted target.
        if (offsetSrc >= 1.0f && offsetDst < 0.5f)
        {
            offsetSrc = 0.0f;
        }
        else if (offsetSrc < 0.5f && offsetDst >= 1.0f)
        {
            offsetDst -= 1;
        }

        bool increment = offsetDst > offsetSrc;

        float t = 0.0f;

        while (t <= 1.0f)
        {
            // At 4 per second the slide takes about 0.25 s; Lerp stops at the target, which may be
            // past 1 as the texture repeats.
            t += 4.0f * Time.deltaTime;

            float offset = Mathf.Lerp(offsetSrc, offsetDst, t);

           _materialTextBack.mainTextureOffset = new Vector2(0.0f,offset );

            yield return null;
        }
       
        // The labels are restyled only after the slide has finished.
        MenuRailDynamicText.Instance.ShowCarModes(mode.LocationAreaName);

        yield return null;
    }

    IEnumerator SwitchSelectionHighlightToNone()
    {
        _gameObjectTextBack.SetActive(false);

        yield return null;
    }

    IEnumerator SwitchSelectedState(int index)
    {
        var mode = _areasSwitchInfo[index];
        MenuRailDynamicText.Instance.ShowCarModes(mode.LocationAreaName);
        yield return null;
    }

    public void AllowInteraction(bool enable)
    {
        _allowInteraction = enable;

        // Every entry's highlight and input objects must carry a Collider; switching the colliders
        // off stops both triggers from receiving raycast hits.
        foreach (var item in _areasSwitchInfo)
        {
            item.RaycastingTriggerHighlight.GetComponent<Collider>().enabled = enable;
            item.RaycastingTriggerInput.GetComponent<Collider>().enabled = enable;
        }
    }

    /// <summary>
    /// One menu entry: the name matched against sensor areas and car-mode states, the
    /// text-background offset to slide to, the highlight bar angle in degrees, and its two raycast
    /// triggers.
    /// </summary>
    [Serializable]
    class AreaTextureInfo
    {
        public string LocationAreaName;
        public float TextureOffset;
        public float RailAngle;
        public RaycastToTrigger RaycastingTriggerHighlight;
        public RaycastToTrigger RaycastingTriggerInput;
    }
}
