/*
 * Turns and tints a highlight rail: an angle of zero or more rotates it about Y to that many
 * degrees and applies _colorHighlight, while a negative angle copies the plain rail's color so the
 * bar blends in.
 */
using UnityEngine;

public class MenuHighlightBar : MonoBehaviour
{
    public Transform _railHighlight;
    public Transform _rail;
    public Color _colorHighlight;

    private void Awake()
    {
        // Passing -1 starts the bar unhighlighted.
        OnSelectionChanged(-1);
    }

    public void OnSelectionChanged(float angle)
    {
        if (angle >= 0)
        {
            _railHighlight.localRotation = Quaternion.Euler(0, angle, 0);
            _railHighlight.GetComponent<Renderer>().material.color = _colorHighlight;
        }
        else
        {
            _railHighlight.GetComponent<Renderer>().material.color = _rail.GetComponent<Renderer>().material.color;
        }
    }
}
