/*
 * Runs a car color screen where the player either taps a preset color toggle or samples a color
 * from a fixed screen point through ColorPickerRT. If the screen closes while a sample is still
 * unconfirmed, the car is reverted to its earlier color. Show opens the sampler, slides the side
 * buttons in, and only then wires the sampler's listeners. Hide removes those listeners, undoes an
 * unconfirmed sample, slides the buttons out and restores the previous car mode. ShowColorPicker,
 * the confirm and preset handlers, and Hide share _colorChangedByColorPicker and _restoreColor to
 * decide whether a revert is due.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Firebase.Analytics;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using WelsaLor.UtilityKit;

[RequireComponent(typeof(SwitchCarMode))]
public class ColorPickerUIScreen : CanvasFadeUIScreen
{
    /// <summary>
    /// Pairs a UI toggle with the color it applies. Awake casts the button to Toggle and attaches a
    /// listener to it, so each entry must hold a Toggle.
    /// </summary>
    [Serializable]
    public class ColorButtonSetup
    {
        public Selectable button;
        public Color color;
    }

    [SerializeField] private ColorButtonSetup[] _colorButtons;
    [SerializeField] private Transform _positionToPick;
    [SerializeField] private ColorPickerRT _carColorPicker;

    [SerializeField] private Toggle _colorPickerButton;
    [SerializeField] private GameObject _colorPickerMagnifier;
    [SerializeField] private Button _colorPickerMagnifierButton;
    [SerializeField] private Image _colorPickerMagnifierImage;
    [SerializeField] private Button _selectColorButton;
    [SerializeField] private SpriteAnimator _tutorialSpriteAnimation;
    [SerializeField] private Selectable[] _sideButtons;
    
    /// <summary>
    /// Runs parallel to _sideButtons by index. Awake fills both lists in the same loop, and
    /// Collapse and Uncollapse read them by each button's index.
    /// </summary>
    private readonly List<Vector3> _hidePositions = new List<Vector3>();
    private readonly List<Vector3> _shownPositions = new List<Vector3>();

    private bool _isShowingColorPicker;
    private SwitchCarMode _switchMode;
    private Color _restoreColor;
    /// <summary>
    /// True while a sampling session is open and not yet confirmed. ShowColorPicker sets it, the
    /// confirm and preset handlers clear it, and Hide reverts the car to _restoreColor when it is
    /// still set.
    /// </summary>
    private bool _colorChangedByColorPicker;
    private Toggle _lastSelectedToggle;


    protected override void Awake()
    {
        base.Awake();

        // Records each side button's placed position as its shown spot and a spot 250 units to the
        // left as its hidden spot; for example, a button at x = 400 hides at x = 150. This loop
        // must run before Collapse(true) below, which indexes these lists.
        foreach (Selectable side in _sideButtons)
        {
            _shownPositions.Add( side.transform.position);
            _hidePositions.Add(side.transform.position - Vector3.right * 250f);
        }

        foreach (ColorButtonSetup colorButton in _colorButtons)
        {
            Toggle button = colorButton.button as Toggle;
            // This listener stays attached for the object's lifetime, unlike the ones added in
            // EnableInteraction. It acts only when isOn is true, so switching a preset off, as
            // Show does, applies nothing.
            button.onValueChanged.AddListener(delegate (bool isOn)
            {
                if (isOn)
                    OnColorSelected(colorButton.color, button);
            });
        }

        Collapse(true);
        _carColorPicker.ScreenPositionToPick = _positionToPick.position;
        _switchMode = GetComponent<SwitchCarMode>();
    }

    public override IEnumerator Show()
    {
        gameObject.SetActive(true);
        _tutorialSpriteAnimation.Play();

        ShowColorPicker(true);

        // Switches the previously chosen preset off unless it was the picker toggle itself.
        if (_lastSelectedToggle != null)
        {
            _lastSelectedToggle.isOn = _lastSelectedToggle == _colorPickerButton;
        }
        // OnColorPickerClicked is attached only after the fade-in, so this assignment does not
        // route through it. The sampler was already opened directly above.
        _colorPickerButton.isOn = true;

        _switchMode.SwitchToNewMode(CarModeController.CarModeState.Default);

        CarModeController.Instance.ShowRingMenu(false);

        yield return base.Show();

        Uncollapse(false);
        
        EnableInteraction();
    }

    public override IEnumerator Hide()
    {
        // An unconfirmed sample is undone by putting back the color captured when sampling began.
        if (_colorChangedByColorPicker)
        {
            _carColorPicker.SetColor(_restoreColor);
            _colorChangedByColorPicker = false;
        }

        DisableInteraction();

        Collapse(false);

        HideColorPicker(false);
        CarModeController.Instance.ShowRingMenu(true);

        _switchMode.RestoreToOldMode();

        yield return base.Hide();


    }

    protected override void Update()
    {
        base.Update();

        if (_isShowingColorPicker)
            _colorPickerMagnifierImage.color = _carColorPicker.GetColor();
    }

    /// <summary>
    /// Listeners are added on each Show and removed on each Hide, so they never stack across
    /// visits. The preset toggles are interactable only between these two calls.
    /// </summary>
    private void EnableInteraction()
    {
        _colorPickerButton.onValueChanged.AddListener(OnColorPickerClicked);        
        _selectColorButton.onClick.AddListener(OnColorSelectedFromPicker);
        _colorPickerMagnifierButton.onClick.AddListener(OnColorSelectedFromPicker);


        foreach (ColorButtonSetup colorButton in _colorButtons)
        {
            colorButton.button.interactable = true;
        }
    }

    private void DisableInteraction()
    {
        _colorPickerButton.onValueChanged.RemoveListener(OnColorPickerClicked);
        _selectColorButton.onClick.RemoveListener(OnColorSelectedFromPicker);
        _colorPickerMagnifierButton.onClick.RemoveListener(OnColorSelectedFromPicker);


        foreach (ColorButtonSetup colorButton in _colorButtons)
        {
            colorButton.button.interactable = false;
        }
    }

    /// <summary>
    /// Turning the toggle on reopens sampling with a fade; turning it off confirms the currently
    /// sampled color.
    /// </summary>
    private void OnColorPickerClicked(bool isOn)
    {
        if (isOn)
        {
            ShowColorPicker(false);
        }
        else
        {
            OnColorSelectedFromPicker();
        }
    }

    private void OnColorSelectedFromPicker()
    {
        _colorChangedByColorPicker = false;


        HideColorPicker(false);

        FirebaseAnalytics.LogEvent("color_picked",
                                    new Parameter("color", ColorUtility.ToHtmlStringRGB(_carColorPicker.GetColor())),
                                    new Parameter("custom", true.ToString()));
    }

    /// <summary>
    /// A preset overrides any open sample: the flag is cleared so Hide will not revert, the sampler
    /// is hidden, and the preset color is applied and logged with custom set to False.
    /// </summary>
    private void OnColorSelected(Color color, Toggle sourceToggle)
    {
        _colorChangedByColorPicker = false;
        HideColorPicker(false);

        _carColorPicker.SetColor(color);

        _lastSelectedToggle = sourceToggle;


        FirebaseAnalytics.LogEvent("color_picked",
                                    new Parameter("color", ColorUtility.ToHtmlStringRGB(color)),
                                    new Parameter("custom", false.ToString()));
    }

    private void OnSettingsClicked()
    {
        UIScreenController.Instance.SetScreen(UIScreenController.ScreenState.Settings, true);
    }

    private void OnTutorialClicked()
    {
        UIScreenController.Instance.SetScreen(UIScreenController.ScreenState.ExploreTutorial, true);
    }

    private void OnResizeClicked()
    {
        UIScreenController.Instance.SetScreen(UIScreenController.ScreenState.Resize, true);
    }

    /// <summary>
    /// In animated mode each button waits 0.05 s per index and then moves for 0.25 s, so with four
    /// buttons the last one starts at 0.15 s and arrives at 0.40 s. Each button is deactivated only
    /// when its own tween completes. The captured variable is declared inside the loop, so each
    /// callback deactivates its own button.
    /// </summary>
    public void Collapse(bool inmediate)
    {
        for (int i = 0; i < _sideButtons.Length; i++)
        {
            GameObject currentButton = _sideButtons[i].gameObject;
            if (inmediate)
            {
                currentButton.transform.position = _hidePositions[i];
                currentButton.SetActive(false);
            }
            else
            {
                LeanTween.move(currentButton, _hidePositions[i], 0.25f)
                         .setEaseInOutSine()
                         .setDelay(0.05f * i)
                         .setOnComplete(() => { currentButton.SetActive(false); });
            }
        }
    }

    public void Uncollapse(bool inmediate)
    {
        for (int i = 0; i < _sideButtons.Length; i++)
        {
            GameObject currentButton = _sideButtons[i].gameObject;

            if (inmediate)
            {
                currentButton.transform.position = _shownPositions[i];
                currentButton.SetActive(true);
            }
            else
            {
                currentButton.SetActive(true);
                LeanTween.move(currentButton, _shownPositions[i], 0.25f)
                         .setEaseInOutSine()
                         .setDelay(0.05f * i);
            }
        }
    }

    private void ShowColorPicker(bool inmediate)
    {
        // The restore color is captured only when no session is pending, so a second call while
        // sampling is open keeps the original color. With no materials, white is used instead.
        if (!_colorChangedByColorPicker)
        {
            _restoreColor = (_carColorPicker._materials.Length > 0) ? _carColorPicker._materials[0].color : Color.white;
            _colorChangedByColorPicker = true;
        }

        _carColorPicker.gameObject.SetActive(true);
        _isShowingColorPicker = true;
        _selectColorButton.gameObject.SetActive(true);
        _colorPickerMagnifier.SetActive(true);

        // While sampling, the overlay shows both Back and Title; HideColorPicker drops it back to
        // Back only.
        UIScreenController.Instance.OverrideOverlaySettings(OverlayUIScreen.HudOption.Back | OverlayUIScreen.HudOption.Title);

        if (inmediate)
        {
            // An animated hide left both faded out, so their alpha is set back at once.
            LeanTween.alpha(_colorPickerMagnifier, 1f, 0f);
            LeanTween.alpha(_selectColorButton.gameObject, 1f, 0f);
        }
        else
        {
            LeanTween.alpha(_colorPickerMagnifier, 1f, 0.1f)
                     .setFrom(0f);
            LeanTween.alpha(_selectColorButton.gameObject, 1f, 0.1f)
                     .setFrom(0f);
        }
    }

    private void HideColorPicker(bool inmediate)
    {
        _carColorPicker.gameObject.SetActive(false);
        _isShowingColorPicker = false;

        UIScreenController.Instance.OverrideOverlaySettings(OverlayUIScreen.HudOption.Back);

        if (inmediate)
        {
            _colorPickerMagnifier.SetActive(false);
            _selectColorButton.gameObject.SetActive(false);
        }
        else
        {
            // Each object is deactivated when its own 0.1 s fade ends, which leaves its alpha at
            // zero for ShowColorPicker to restore.
            LeanTween.alpha(_colorPickerMagnifier, 0f, 0.1f)
                     .setOnComplete(() => { _colorPickerMagnifier.SetActive(false); });
            LeanTween.alpha(_selectColorButton.gameObject, 0f, 0.1f)
                     .setOnComplete(() => { _selectColorButton.gameObject.SetActive(false); });
        }   
    }
}
