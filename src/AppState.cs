/*
 * Stores boolean settings in PlayerPrefs as 1 or 0; on reading, any non-zero value counts as true.
 */
using WelsaLor.UtilityKit;
using UnityEngine;

public class AppState : LazySingletonBehaviour<AppState>
{
    public bool GetSettingState(string key, bool defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
    }

    public void SetSettingState(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public void Save()
    {
        // Writes pending PlayerPrefs changes to disk.
        PlayerPrefs.Save();
    }
}
