/*
 * Holds the app's render and scene options and loads them once from settings.json in the
 * persistent data folder, caching the result in a static field that the Settings property returns
 * from then on. A missing or empty file is replaced by one holding the defaults. Integer switches
 * are read as off when 0 and on otherwise.
 */
using UnityEngine;
using System.IO;

[System.Serializable]
public class SetupJsonSettings {
  public int               enableHDR;
  public int               renderTextureHeight = 1080;
  public int               enableVFX           = 1;
  public int               enableLightEstimation = 1;
  public int               multiCams;
  public int               showfps;
  public int               shadow              = 1;
  public float             ambientIntensity    = 1.1f;
  public Color             lightTint           = Color.white;
  public BloomSettings     bloom;

  [System.Serializable]
  public class BloomSettings {
    public int   enabled;
    public float intensity  = 1.0f;
    public float threshold  = 1.5f;
    public float softKnee   = 0.25f;
    public float radius     = 5.0f;
  }

  // static
  static SetupJsonSettings sjs = null;

  public static SetupJsonSettings Settings {
    get { return ReadSettings(); }
  }

  static SetupJsonSettings ReadSettings() {
    if (sjs != null) {
      return sjs;
    }

    var path = Path.Combine(Application.persistentDataPath, "settings.json");
    var json = string.Empty;

    if (File.Exists(path)) {
      json = File.ReadAllText(path);
    }

    // Bloom is created explicitly so the defaults written to disk include a bloom block.
    if (string.IsNullOrEmpty(json)) {
      sjs                 = new SetupJsonSettings();
      sjs.bloom           = new BloomSettings();
      json                = JsonUtility.ToJson(sjs);
      File.WriteAllText(path, json);
    }
    else {
      sjs = JsonUtility.FromJson<SetupJsonSettings>(json);
    }
    return sjs;
  }
}
