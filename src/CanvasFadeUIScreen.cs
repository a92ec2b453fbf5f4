/*
 * Fades a screen in and out by tweening the alpha of a CanvasGroup it adds in Awake, and
 * deactivates the object whenever it is hidden.
 */
using System.Collections;
using UnityEngine;

public class CanvasFadeUIScreen : BaseUIScreen
{
    [Range(0, 1)]
    [SerializeField]
    private float _defaultAlpha;

    private CanvasGroup _canvasGroup;
    private bool _isAvailable;

    protected virtual void Awake()
    {
        _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        _canvasGroup.alpha = _defaultAlpha;
    }

    protected virtual void Start()
    {
        // Show sets this flag, so a Show that runs before Start keeps the object active.
        if(!_isAvailable)
        {
            gameObject.SetActive(false);
        }
    }

    public override IEnumerator Show()
    {
        gameObject.SetActive(true);
        _isAvailable = true;
        LeanTween.alphaCanvas(_canvasGroup, 1, 0.5f);
        // Waiting as long as the tween lets a caller that yields on Show resume once the fade has
        // ended.
        yield return new WaitForSeconds(0.5f);
    }

    public override IEnumerator Hide()
    {
        LeanTween.alphaCanvas(_canvasGroup, 0, 0.5f);
        yield return new WaitForSeconds(0.5f);
        gameObject.SetActive(false);
        _isAvailable = false;
    }
}
