/*
 * Restyles a two-option explore/drive switch. RefreshUI swaps the background sprite and gives the
 * active option's label the selected font and color, while the other label gets the deselected
 * ones. No mode is stored here, so each call must pass it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarModeSwitchUI : MonoBehaviour
{
    [SerializeField]
    private Image _background;
    [SerializeField]
    private Sprite _backgroundSpriteExplore;
    [SerializeField]
    private Sprite _backgroundSpriteDrive;
    
    [SerializeField]
    private Text _exploreLabel;
    [SerializeField]
    private Text _driveLabel;

    [SerializeField]
    private Font _selectedFont;
    [SerializeField]
    private Font _deselectedFont;

    [SerializeField]
    private Color32 _selectedLabelColor;
    [SerializeField]
    private Color32 _deselectedLabelColor;

    private DriveModeSettings _currentDriveModeSettings;
    private AnimateRotation _currentAnimateRotation;

    private void Awake()
    {
        _currentDriveModeSettings = FindObjectOfType<DriveModeSettings>();
        _currentAnimateRotation = FindObjectOfType<AnimateRotation>();
    }

    /// <summary>
    /// Exactly one label gets the selected style: true marks the explore label selected and the
    /// drive label deselected, and false does the reverse. Every serialized reference used here
    /// must be assigned, or its line throws.
    /// </summary>
    public void RefreshUI(bool isExploreModeOn)
    {
        _background.sprite = isExploreModeOn ? _backgroundSpriteExplore : _backgroundSpriteDrive;

        _exploreLabel.font = isExploreModeOn ? _selectedFont : _deselectedFont;
        _exploreLabel.color = isExploreModeOn ? _selectedLabelColor : _deselectedLabelColor;
        _driveLabel.font = !isExploreModeOn ? _selectedFont : _deselectedFont;
        _driveLabel.color = !isExploreModeOn ? _selectedLabelColor : _deselectedLabelColor;
    }
}
