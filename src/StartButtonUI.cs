/*
 * A hold-to-activate button: while it is pressed, a fill image tracks the held time against
 * _triggerTime. Reaching that time fires OnTrigger and then _onTrigger, once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class StartButtonUI : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private bool _requireContiniousPress = true;

    [SerializeField]
    private float _triggerTime = 3;

    [SerializeField]
    private Image _progressImage;
    private float _triggerTimeAccumulated;
    private float _progressAmount;
    private bool _isPressed;
    private bool _isTriggered;

    public UnityEvent _onTrigger;


    public event Action OnTrigger;

    void OnEnable()
    {
        Reset();
    }

    void Update()
    {
        if (_isPressed && !_isTriggered)
        {
            // Clamping keeps the progress at no more than exactly 1; with a 3 s trigger time,
            // holding for 1.5 s gives a fill of 0.5.
            _triggerTimeAccumulated = Mathf.Clamp(_triggerTimeAccumulated + Time.deltaTime, 0, _triggerTime);
            SetProgress(_triggerTimeAccumulated / _triggerTime);
            
            if (_progressAmount >= 1)
            {
                if (OnTrigger != null)
                {
                    OnTrigger();
                }

                _onTrigger.Invoke();
                _isTriggered = true;
                // Clearing the press means a new press is needed, and OnPointerDown resets the
                // progress before it starts.
                _isPressed = false;
            }
        }
    }

    private void SetProgress(float amount)
    {
        _progressImage.fillAmount = amount;
        _progressAmount = amount;
    }

    private void Reset()
    {
        _triggerTimeAccumulated = 0;
        SetProgress(0);
        _isTriggered = false;
        _isPressed = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if(!_isPressed)
        {
            Reset();
            _isPressed = true;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Without continuous press, a release is ignored, so a single tap keeps filling until it
        // triggers.
        if(_requireContiniousPress)
        {
            // An early release drops all progress, while after a trigger the progress stays full
            // until the next press.
            if(_progressAmount < 1)
            {
                Reset();
            }

            _isPressed = false;
        }
    }
}
