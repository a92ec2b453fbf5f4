/*
 * Collapses a set of buttons into one point and spreads them back out, with an arrow that turns to
 * show the state. Awake records the world position of the collapse target and of each button, then
 * opens the menu at once. Collapse and Uncollapse move buttons between those recorded positions,
 * either immediately or with staggered LeanTween moves. Buttons are deactivated only once they
 * reach the collapse point.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CollapsableMenuUI : MonoBehaviour
{
    [SerializeField]
    private Image _collapseArrow;

    [SerializeField]
    private RectTransform _collapseTarget;
    private Vector3 _collapsePosition;
    /// <summary>
    /// Indexed in step with _buttonsList, so both lists must keep the same order and length.
    /// </summary>
    private List<Vector3> _uncollapsePositions = new List<Vector3>();

    [SerializeField]
    private List<Button> _buttonsList = new List<Button>();

    private bool _isCollapsed = true;

    public event Action OnCollapsingStarted;
    public event Action OnCollapsingFinished;
    public event Action OnUncollapsingStarted;
    public event Action OnUncollapsingFinished;

    public bool IsCollapsed
    {
        get
        {
            return _isCollapsed;
        }
    }

    private void Awake()
    {
        _collapsePosition = _collapseTarget.position;

        foreach(Button currentButton in _buttonsList)
        {
            _uncollapsePositions.Add(currentButton.transform.position);
        }

        // The menu is open after Awake even though _isCollapsed starts as true.
        Uncollapse(true);
    }

    public void Collapse(bool inmediate)
    {
        for (int i = 0; i < _buttonsList.Count; ++i)
        {
            GameObject currentButton = _buttonsList[i].gameObject;

            if (inmediate)
            {
                currentButton.transform.position = _collapsePosition;
                currentButton.SetActive(false);
            }
            else
            {
                // Each button starts 0.05 s after the previous one: with three buttons the delays
                // are 0, 0.05 and 0.1 s, and each button is hidden when its own move ends.
                LeanTween.move(currentButton, _collapsePosition, 0.25f).setDelay(0.05f * i).setOnComplete(() =>
                {
                    currentButton.SetActive(false);
                });
            }
        }

        if (inmediate)
        {
            _collapseArrow.rectTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
        }
        else
        {
            LeanTween.rotateLocal(_collapseArrow.gameObject, new Vector3(0, 0, 90), 0.2f);
        }

        _isCollapsed = true;
    }

    public void Uncollapse(bool inmediate)
    {
        // Runs backwards so the last button gets the shortest delay, mirroring Collapse: with
        // three buttons, button 2 starts at 0 s and button 0 at 0.1 s.
        for (int i = _buttonsList.Count - 1; i >= 0; --i)
        {
            GameObject currentButton = _buttonsList[i].gameObject;
            // A collapse still running would move the button back and hide it.
            LeanTween.cancel(currentButton);

            if (inmediate)
            {
                currentButton.transform.position = _uncollapsePositions[i];
                currentButton.SetActive(true);
            }
            else
            {
                // Activated before moving so the button is visible while it travels out.
                currentButton.SetActive(true);
                LeanTween.move(currentButton, _uncollapsePositions[i], 0.25f).setDelay(0.05f * (_buttonsList.Count - 1 - i));
            }
        }

        if (inmediate)
        {
            _collapseArrow.rectTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, -90));
        }
        else
        {
            LeanTween.rotateLocal(_collapseArrow.gameObject, new Vector3(0, 0, -90), 0.2f);
        }

        _isCollapsed = false;
    }
}
