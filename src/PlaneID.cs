/*
 * Holds a public string value on a GameObject as a component.
 */
using UnityEngine;

public class PlaneID : MonoBehaviour
{
    public string value;
}
