/*
 * Plays the scanning animation and, if the screen stays up for the configured delay, fades in a
 * scanning tip. Hide cancels a pending tip fade and fades the tip out, then delays the screen's
 * own fade-out: it plays animation 1 and waits 0.75 s once a plane is detected, otherwise waits
 * 0.25 s while the tip is still visible.
 */
using WelsaLor.UtilityKit;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// This UI Screen handles the Scan Menu UI.
/// </summary>
public class ScanMenuUIScreen : CanvasFadeUIScreen
{
    #region Inspector Variables

    [SerializeField] private SpriteAnimator _spriteAnimator;
    [SerializeField] private CanvasGroup _scanningTipFader;
    [SerializeField] private float _timerUntilShowScanningTip = 6f;

    #endregion
    
    #region Member Variables

    private float _timerForTip;
    private LTDescr _showingTipTween;

    #endregion

    public override System.Collections.IEnumerator Show()
    {
        _scanningTipFader.alpha = 0;
        _timerForTip = _timerUntilShowScanningTip;
        _showingTipTween = null;

        _spriteAnimator.Play(0);

        yield return base.Show();
    }

    protected override void Update()
    {
        base.Update();

        // The countdown fires the tip fade once: after crossing zero the timer stays non-positive
        // until Show or Hide reset it.
        if (_timerForTip > 0)
        {
            _timerForTip -= Time.deltaTime;
            if (_timerForTip <= 0)
                _showingTipTween = LeanTween.alphaCanvas(_scanningTipFader, 1f, 0.25f);
        }
    }

    public override System.Collections.IEnumerator Hide()
    {
        _timerForTip = _timerUntilShowScanningTip;
        if (_showingTipTween != null)
            LeanTween.cancel(_showingTipTween.uniqueId);

        LeanTween.alphaCanvas(_scanningTipFader, 0, 0.25f);

        if (ARExperienceController.Instance.IsPlaneDetected())
        {
            _spriteAnimator.Play(1);
            yield return new WaitForSeconds(0.75f);
        }
        else if (_scanningTipFader.alpha > 0)
        {
            yield return new WaitForSeconds(0.25f);
        }

        yield return base.Hide();
    }
}
