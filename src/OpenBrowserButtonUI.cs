/*
 * Opens a web page in the system browser, choosing the URL for Android, the one for iOS, or a
 * fallback for every other platform, the editor included.
 */
using UnityEngine;

public class OpenBrowserButtonUI : MonoBehaviour
{
    [SerializeField]
    private string _urlAndroid;

    [SerializeField]
    private string _urliOS;

    [SerializeField]
    private string _urlFallback;

    public void OpenBrowser()
    {
        switch(Application.platform)
        {
            case RuntimePlatform.Android:
            {
                Application.OpenURL(_urlAndroid);
            } break;
            case RuntimePlatform.IPhonePlayer:
            {
                Application.OpenURL(_urliOS);
            } break;

            default:
            {
                Application.OpenURL(_urlFallback);
            } break;
        }
    }
}
