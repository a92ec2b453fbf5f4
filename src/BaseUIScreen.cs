/*
 * Base for UI screens: Show and Hide are overridable coroutines that finish after one frame here,
 * and Update sends each Escape key release to OnEscapePressed.
 */
using System.Collections;
using UnityEngine;

public class BaseUIScreen : MonoBehaviour
{
    public virtual IEnumerator Show()
    {
        yield return null;
    }

    public virtual IEnumerator Hide()
    {
        yield return null;
    }

    protected virtual void Update()
    {
        //Android back button
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnEscapePressed();
        }
    }

    protected virtual void OnEscapePressed()
    {
        
    }
}
