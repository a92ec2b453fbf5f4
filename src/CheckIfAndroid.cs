/*
 * Awake is empty and the class has no other members.
 */
using UnityEngine;

public class CheckIfAndroid : MonoBehaviour
{
    private void Awake()
    {
    }
}
