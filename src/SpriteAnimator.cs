/*
 * Plays frame animations stored as SpriteAnimation assets on a SpriteRenderer or an Image. Play
 * picks an animation from the list and shows its first frame. Update then adds up elapsed time,
 * and once that passes one frame's duration GetNextFrame steps forward or backward and applies the
 * animation's loop rule. SetFrame writes the sprite and restarts the timer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

[CreateAssetMenu(menuName = "Data/SpriteAnimation", fileName = "SpriteAnimation")]
public class SpriteAnimation : ScriptableObject
{
    public Sprite[] spriteFrames;
    /// <summary>
    /// Frames per second; Play refuses values of zero or less.
    /// </summary>
    public float fps;

    public LoopType loopType;

    public enum LoopType
    {
        None,
        Loop,
        PingPong,
    }
}

public class SpriteAnimator : MonoBehaviour
{
    [SerializeField]
    private bool _playOnAwake;

    public bool IsPlaying { get; private set; }

    private float _frameTime;
    private float _timer;
    private int _currentFrame;
    private int _currentAnimation;
    private bool _isReversePlaying;

    private SpriteRenderer _renderer;
    private Image _imageRenderer;

    [SerializeField]
    private List<SpriteAnimation> _animations = new List<SpriteAnimation>();

    void Awake()
    {
        _renderer = GetComponent<SpriteRenderer>();
        _imageRenderer = GetComponent<Image>();

        if(_playOnAwake)
        {
            Play();
        }
    }

    void Update()
    {
        if (IsPlaying)
        {
            _timer += Time.deltaTime;
            // At most one frame advances per Update, and SetFrame resets the timer to zero, so any
            // leftover time is dropped.
            if (_timer > _frameTime)
            {
                GetNextFrame();
            }
        }
    }

    public void Play(int animationIndex = 0)
    {
        // An index outside the list is ignored without any message.
        if (animationIndex < _animations.Count && animationIndex >= 0)
        {
            if(_animations[animationIndex].fps <= 0)
            {
                Debug.LogError("SpriteAnimation frame rate must be positive non-zero");
                return;
            }

            _currentAnimation = animationIndex;

            // For example, 12 fps gives a frame time of about 0.083 s.
            _frameTime = 1.0f / _animations[animationIndex].fps;
            IsPlaying = true;
            _isReversePlaying = false;
            SetFrame(0);
        }
    }

    void GetNextFrame()
    {
        _currentFrame = _isReversePlaying ? --_currentFrame : ++_currentFrame;

        if (_currentFrame >= 0 && _currentFrame < _animations[_currentAnimation].spriteFrames.Length)
        {
            SetFrame(_currentFrame);
        }
        else
        {
            if (_animations[_currentAnimation].loopType == SpriteAnimation.LoopType.Loop)
            {
                SetFrame(0);
            }
            else if (_animations[_currentAnimation].loopType == SpriteAnimation.LoopType.PingPong)
            {
                _isReversePlaying = !_isReversePlaying;
                // The index has run one step past an end, so it jumps back two: with four frames,
                // 4 becomes 2 and -1 becomes 1, which avoids showing the end frame twice.
                _currentFrame = _isReversePlaying ? _currentFrame - 2 : _currentFrame + 2;
                SetFrame(_currentFrame);
            }
            else
            {
                // With no looping, the last frame shown stays on screen.
                IsPlaying = false;
            }
        }
    }

    void SetFrame(int frame)
    {
        _currentFrame = frame;
        _timer = 0;

        // A SpriteRenderer takes precedence when both components are present.
        if (_renderer)
        {
            _renderer.sprite = _animations[_currentAnimation].spriteFrames[frame];
        }
        else if (_imageRenderer)
        {
            _imageRenderer.sprite = _animations[_currentAnimation].spriteFrames[frame];
        }
        else
        {
            Debug.LogWarning("SpriteAnimator requires a SpriteRenderer or Image to be used", gameObject);
        }
    }
}
