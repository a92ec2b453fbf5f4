/*
 * Place screen that restarts its sprite animation at index 0 before each fade-in; Hide only runs
 * the base fade-out.
 */
using System.Collections;
using UnityEngine;

public class PlaceMenuUIScreen : CanvasFadeUIScreen
{
    [SerializeField] private SpriteAnimator _spriteAnimator;

    public override IEnumerator Show()
    {
        _spriteAnimator.Play(0);
        yield return base.Show();
    }

    public override IEnumerator Hide()
    {
        yield return base.Hide();
    }
}
