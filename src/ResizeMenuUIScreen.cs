/*
 * Presents a row of scale toggles: picking one, by tap or by sliding across toggles with two or
 * more fingers, pushes its index to TouchScale, and OK returns to the Explore screen. Show syncs
 * the toggles to TouchScale's current scale while interaction is off, so that sync never triggers
 * Resize, then enables input after the fade-in; Hide disables input before fading out. The
 * interactable flag doubles as the guard that tells user changes from changes made by code.
 */
using WelsaLor.UtilityKit;
using UnityARInterface;
using UnityEngine;
using UnityEngine.UI;

public class ResizeMenuUIScreen : CanvasFadeUIScreen
{
    #region Inspector Variables

    [SerializeField] private ToggleGroup _resizeToggleGroup;
    [SerializeField] private Toggle[] _resizeToggles;
    [SerializeField] private Button _okeyButton;
    [SerializeField] private SpriteAnimator _tutorialSpriteAnimator;

    #endregion

    #region Member Variables

    private ToggleUIPointerEnterEventForward[] _resizeTogglesOnEnterForwarder;
    private ARController _cachedARController;
    private GameObject _cachedDriveCursor;

    private float _cursorSizeFactor = 2f;

    #endregion

    #region Overrides

    protected override void Awake()
    {
        base.Awake();

        _cachedARController = FindObjectOfType<ARController>();
        _cachedDriveCursor = FindObjectOfType<TouchScale>()._cursor;

        _resizeTogglesOnEnterForwarder = new ToggleUIPointerEnterEventForward[_resizeToggles.Length];
        for (int i = 0; i < _resizeToggles.Length; i++)
        {
            // Copies the loop counter because the lambda would otherwise capture the single shared
            // i and see its final value, e.g. 3 for three toggles, on every click.
            int scaleIndex = i;

            _resizeToggles[i].onValueChanged.AddListener((bool isOn) => {
                // Non-interactable toggles are changed only by code, as in SetScaleIndex, so those
                // changes must not resize; with two or more touches down, selection moves without
                // resizing.
                if (!_resizeToggles[scaleIndex].IsInteractable())
                    return;

                if (isOn && Input.touchCount < 2)
                    Resize(scaleIndex);
            });

            _resizeTogglesOnEnterForwarder[i] = _resizeToggles[i].GetComponentInChildren<ToggleUIPointerEnterEventForward>(true);
        }
    }

    public void SetScaleIndex(int index)
    {
        DisableInteraction();

        // An out-of-range index, such as -1, returns with all toggles left non-interactable and no
        // handlers attached.
        if (index < 0 || index >= _resizeToggles.Length)
            return;

        _resizeToggles[index].isOn = true;

        EnableInteraction();
    }

    protected override void Start()
    {
        base.Start();

        _resizeToggles[0].isOn = false;
    }

    public override System.Collections.IEnumerator Show()
    {
        _tutorialSpriteAnimator.Play(0);

        gameObject.SetActive(true);

        SetScaleIndex(TouchScale.Instance.GetCurrentScale());

        yield return base.Show();

        EnableInteraction();
    }

    public override System.Collections.IEnumerator Hide()
    {
        DisableInteraction();

        yield return base.Hide();
    }

    #endregion

    #region Private Methods

    private void EnableInteraction()
    {
        // Show enables again after SetScaleIndex did, so the handlers are removed first and never
        // added twice.
        DisableInteraction();
        _okeyButton.onClick.AddListener(OnOkeyClicked);
        
        for (int i = 0; i < _resizeToggles.Length; i++)
        {
            _resizeToggles[i].interactable = true;
            _resizeTogglesOnEnterForwarder[i].OnPointerEnter += OnTogglePointerEnterEvent;
        }
    }

    private void DisableInteraction()
    {
        _okeyButton.onClick.RemoveListener(OnOkeyClicked);
        
        for (int i = 0; i < _resizeToggles.Length; i++)
        {
            _resizeToggles[i].interactable = false;
            _resizeTogglesOnEnterForwarder[i].OnPointerEnter -= OnTogglePointerEnterEvent;
        }
    }

    private void OnOkeyClicked()
    {
        UIScreenController.Instance.SetScreen(UIScreenController.ScreenState.Explore, false);
    }

    private void Resize(int scaleIndex)
    {
        TouchScale.Instance.SetScale(scaleIndex);
    }

    private void OnTogglePointerEnterEvent(Toggle toggle)
    {
        // Only multi-touch sliding selects here; the value-changed listener then skips Resize
        // because touchCount is still 2 or more.
        if (Input.touchCount < 2)
            return;

        toggle.isOn = true;
    }

    #endregion

}
