/*
 * Sets the named color of a set of materials to a single blend between _colorFrom and _colorTo
 * chosen by _lerp. Awake captures each material's current color, taking instance materials from
 * child MeshRenderers if none are assigned. Those captured colors are used only to restore the
 * materials on enable and disable, while Update writes the blend only when _lerp has changed.
 */
using UnityEngine;

public class MaterialTwoColorLerp : MonoBehaviour
{
    public Material[] _materials;

    [ColorUsage(showAlpha: true, hdr: true, minBrightness: 0, maxBrightness: 16, minExposureValue: 0, maxExposureValue: 16)]
    public Color _colorFrom;

    [ColorUsage(showAlpha: true, hdr: true, minBrightness: 0, maxBrightness: 16, minExposureValue: 0, maxExposureValue: 16)]
    public Color _colorTo;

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
            // Every material gets the same color whatever it held before; for example, _lerp 0.5
            // between black and white gives grey (0.5,0.5,0.5).
            _materials[i].SetColor(_colorName, Color.Lerp(_colorFrom, _colorTo, _lerp));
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

        // Seeding _lastlerp here means no blend is written until _lerp first changes, so the
        // materials keep their own colors until then.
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
