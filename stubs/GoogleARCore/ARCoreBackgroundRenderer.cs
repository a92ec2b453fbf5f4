// Stand-in for the AR device SDK (GoogleARCore): the camera background renderer, which draws nothing here.
using UnityEngine;

namespace GoogleARCore
{
    public class ARCoreBackgroundRenderer : MonoBehaviour
    {
    }
}
