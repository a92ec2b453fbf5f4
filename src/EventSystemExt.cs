using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;

//  Provides a set of helper extensions for the Unity EventSystem to query it for data.
public static class EventSystemExt
{
    //  Returns whether the UI canvas, and its EventSystem instance, are currently processing an event for a touch or otherwise.
    //  NOTE: See Raycasting Unity UI canvases with a screen scaler for why not using IsPointerOverGameObject(fingerId).
    public static bool IsPointerOverUIObject(Vector2 location)
    {
        // The list is static and cleared on every call, so this is not reentrant, but it avoids a
        // new list per query.
        _uiRaycastList.Clear();
        PointerEventData curEvent = new PointerEventData(EventSystem.current);
        curEvent.position = location;
        // Any hit on any raycaster counts, so a touch over non-interactive UI that still takes
        // raycasts also blocks.
        EventSystem.current.RaycastAll(curEvent, _uiRaycastList);
        return _uiRaycastList.Count > 0;
    }

    private static List<RaycastResult> _uiRaycastList = new List<RaycastResult>();
}
