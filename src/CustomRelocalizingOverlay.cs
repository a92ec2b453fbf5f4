/*
 * Reloads the active scene when the relocalization overlay has stayed up too long. StartTimer
 * records a start time, and Update reloads once the overlay is active, ARExperienceController
 * reports true, and more than 60 seconds have passed since that start time.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using WelsaLor.UtilityKit;

public class CustomRelocalizingOverlay : MonoBehaviour
{

    // INSPECTOR
    public GameObject m_relocalizationOverlay;
    /// <summary>
    /// -1 means no timer is running, and Update ignores the elapsed time until StartTimer stores a
    /// real timestamp.
    /// </summary>
    private float m_lastTimeStop = -1;
    private static float TIME_TO_WAIT_UNTIL_RESTART = 60;

    public void Start() { }

    void Update()
    {
        if (null != m_relocalizationOverlay)
        {
            if (m_relocalizationOverlay.activeSelf && ARExperienceController.Instance.GetARState())
            {
                //Reload the scene once the overlay has been displayed longer than the restart timeout
                float now = Time.realtimeSinceStartup;
                // realtimeSinceStartup keeps counting when Time.timeScale is 0, so pausing doesn't
                // stall the timeout.
                float deltaT = now - m_lastTimeStop;

                if (deltaT > TIME_TO_WAIT_UNTIL_RESTART && m_lastTimeStop != -1)
                {
                    SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
                    // Clearing the timer keeps the reload from being requested again on the
                    // following frames.
                    ResetTimer();
                }
            }
        }
    }

    public void OnDestroy() { }

    public void StartTimer()
    {
        m_lastTimeStop = Time.realtimeSinceStartup;
    }

    public void ResetTimer()
    {
        m_lastTimeStop = -1;
    }

    public void OnTangoPermissions(bool permissionsGranted) { }

    public void OnTangoServiceDisconnected()
    { }
}
