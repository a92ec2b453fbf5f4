/*
 * Cycles a fading info panel through a list of localized title and description entries. While
 * showing, each entry stays up for three seconds. Update then fades the panel out over 0.3
 * seconds, the fade's completion switches to the hidden state with a one-second timer, and Show
 * fades the next entry back in. Update, the tween callback and the public calls all share
 * _isShowing, _remainingTimeCurrentInfo and _forceTransition.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarVisualModeInfoPanelUI : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup _panelFadingCanvas;
    [SerializeField]
    private Image _separator;
    [SerializeField]
    private Text _titleLabel;
    [SerializeField]
    private Text _bodyLabel;

    private CarVisualMode.StateInfo[] _currentStateInfos;
    private int _currentInfoIndex;

    private bool _isShowing = true;
    private float _remainingTimeCurrentInfo = 3f;
    private bool _forceTransition;

    /// <summary>
    /// Index -1 and a null list keep Update from advancing entries until SetInfo runs again.
    /// </summary>
    public void ClearInfo(bool inmediate)
    {
        _currentStateInfos = null;
        _currentInfoIndex = -1;
        Hide(inmediate);
    }

    /// <summary>
    /// Zeroing the timer makes the next showing Update fade out and restart at entry 0. With
    /// inmediate set, the first entry's text appears now, which needs a list with at least one
    /// entry.
    /// </summary>
    public void SetInfo(CarVisualMode.StateInfo[] infoList, bool inmediate)
    {
        _currentStateInfos = infoList;
        _forceTransition = true;

        if(inmediate && _currentStateInfos != null)
        {
            SetInfoText(infoList[0]);
        }

        _currentInfoIndex = 0;
        _remainingTimeCurrentInfo = 0f;
    }

    private void SetInfoText(CarVisualMode.StateInfo info)
    {
        _titleLabel.text = I2.Loc.LocalizationManager.GetTranslation(info.TitleKey);
        _bodyLabel.text = I2.Loc.LocalizationManager.GetTranslation(info.DescriptionKey);
    }

    public void Show(bool inmediate, float delay = 0f)
    {
        if(_currentStateInfos != null)
        {
            SetInfoText(_currentStateInfos[_currentInfoIndex]);
        }

        if (inmediate)
        {
            _panelFadingCanvas.alpha = 1f;
        }
        else
        {
            LeanTween.alphaCanvas(_panelFadingCanvas, 1f, 0.3f).setDelay(delay);
        }

        _isShowing = true;
        _remainingTimeCurrentInfo = 3f;
    }

    public void Hide(bool inmediate)
    {
        if (inmediate)
        {
            _panelFadingCanvas.alpha = 0f;

            _isShowing = false;
            _titleLabel.text = string.Empty;
            _bodyLabel.text = string.Empty;
        }
        else
        {
            // If _forceTransition is set when the fade completes, as after a SetInfo call during
            // the fade, the callback changes nothing and Update's forced pass drives the switch
            // instead.
            LeanTween.alphaCanvas(_panelFadingCanvas, 0f, 0.3f).setOnComplete(() =>
            {
                if(!_forceTransition)
                {
                    _isShowing = false;
                    _remainingTimeCurrentInfo = 1f;

                    _titleLabel.text = string.Empty;
                    _bodyLabel.text = string.Empty;
                }
            });
        }
    }

    private void Update()
    {
        if (_isShowing)
        {
            _remainingTimeCurrentInfo -= Time.deltaTime;

            if(_remainingTimeCurrentInfo < 0f && _currentStateInfos != null)
            {
                // A single entry with no forced switch stays up without fading. Example with three
                // entries at index 2: (2 + 1) % 3 gives 0, which wraps to the first entry.
                if(_forceTransition || _currentStateInfos.Length > 1)
                {
                    // A forced switch shows the first entry that SetInfo set.
                    _currentInfoIndex = _forceTransition ? _currentInfoIndex : (_currentInfoIndex + 1) % _currentStateInfos.Length;
                    _forceTransition = false;
                    Hide(false);
                    // Waits for the fade-out, whose end (or SetInfo) sets the next time.
                    _remainingTimeCurrentInfo = float.MaxValue;
                }
            }
        }
        else
        {
            _remainingTimeCurrentInfo -= Time.deltaTime;

            if(_remainingTimeCurrentInfo < 0f)
            {
                Show(false);
            }
        }
    }
}
