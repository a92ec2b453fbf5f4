/*
 * Blends the named color of a set of materials from each material's starting color toward one
 * shared _color by _lerp. Awake captures the starting colors, Update writes the blend only when
 * _lerp has changed, and enabling or disabling the component restores the captured colors.
 */
using UnityEngine;

public class MaterialColorLerp : MonoBehaviour
{
    public Material[] _materials;

    [ColorUsage(showAlpha: true, hdr: true, minBrightness: 0, maxBrightness: 16, minExposureValue: 0, maxExposureValue: 16)]
    public Color _color;

    [Range(0, 1)]
    public float _lerp;

    public string _colorName;

    float _lastlerp;
    Color[] _keyColors;
    bool _init;

    void Update()
    {
        if (_lastlerp == _lerp)
        {
            return;
        }

        _lastlerp = _lerp;

        for (int i = 0; i < _materials.Length; i++)
        {
            // Each material blends from its own captured color; for example, captured (0,0,0,1),
            // _color (2,2,2,1) and _lerp 0.25 give (0.5,0.5,0.5,1).
            _materials[i].SetColor(_colorName, Color.Lerp(_keyColors[i], _color, _lerp));
        }
    }

    void Awake()
    {
        if (string.IsNullOrEmpty(_colorName))
        {
            _colorName = "_Color";
        }

        if (!_init)
        {
            _init = true;
            // With nothing assigned, each child MeshRenderer's instance material is used, so the
            // shared material assets stay unchanged.
            if (_materials.Length == 0)
            {
                GetLocalMaterials();
            }
            _keyColors = new Color[_materials.Length];
            for (int i = 0; i < _materials.Length; i++)
            {
                _keyColors[i] = _materials[i].GetColor(_colorName);
            }
        }

        // _lastlerp is set only here and in Update, so colors restored by OnEnable stay in place
        // until _lerp next changes.
        _lastlerp = _lerp;
    }

    void OnEnable()
    {
        RestoreColors();
    }

    void OnDisable()
    {
        RestoreColors();
    }

    void GetLocalMaterials()
    {
        var renderers = GetComponentsInChildren<MeshRenderer>();
        _materials = new Material[renderers.Length];
        for (int i = 0; i < renderers.Length; i++)
        {
            _materials[i] = renderers[i].material;
        }
    }

    void RestoreColors()
    {
        if (!_init)
        {
            return;
        }

        for (int i = 0; i < _materials.Length; i++)
        {
            _materials[i].SetColor(_colorName, _keyColors[i]);
        }
    }
}
