/*
 * On enable, writes lists of values set in the inspector into one material: keywords first, then
 * vectors, floats and colors. Each entry is a small serializable name and value pair that applies
 * itself and does nothing when the material is missing.
 */
using UnityEngine;

public class ShaderValues : MonoBehaviour {
  public string           _comment;
  public Material         _material;
  public KeywordSet[]     _keywordSet;
  public Vector4Set[]     _vectorSet;
  public FloatSet[]       _floatSet;
  public ColorSet[]       _colorSet;

  void OnEnable() {
    foreach (var set in _keywordSet) {
      set.SetKeyword(_material);
    }
    foreach (var set in _vectorSet) {
      set.SetVector4(_material);
    }
    foreach (var set in _floatSet) {
      set.SetFloat(_material);
    }
    foreach (var set in _colorSet) {
      set.SetColor(_material);
    }
  }

  [System.Serializable]
  public class KeywordSet {
    public string _name;
    /// <summary>
    /// True enables the keyword and false disables it, so an entry can also switch a keyword off.
    /// </summary>
    public bool   _active = true;

    public void SetKeyword(Material material) {
      if (material != null) {
        if (_active) {
          material.EnableKeyword(_name);
        } else {
          material.DisableKeyword(_name);
        }
      }
    }
  }

  [System.Serializable]
  public class FloatSet {
    public string _name;
    public float  _value;

    /// <summary>
    /// Entries are applied in list order, so when two share a name the later value is the one left
    /// on the material.
    /// </summary>
    public void SetFloat(Material material) {
      if (material != null) {
        material.SetFloat(_name, _value);
      }
    }
  }

  [System.Serializable]
  public class Vector4Set {
    public string _name;
    public Vector4 _value;

    public void SetVector4(Material _material) {
      if (_material != null) {
        _material.SetVector(_name, _value);
      }
    }
  }

  [System.Serializable]
  public class ColorSet {
    public string _name;
    public Color  _value;

    public void SetColor(Material material) {
      if (material != null) {
        material.SetColor(_name, _value);
      }
    }
  }
}
