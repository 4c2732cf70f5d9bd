// Stand-in replacements for DOTween (DG.Tweening), Google Cardboard XR (Google.XR.Cardboard) and VRCube: the scripts import these namespaces
// but use nothing of DG.Tweening or Google.XR.Cardboard (each gets one internal placeholder so the import compiles); of VRCube only Gyro is used.
using UnityEngine;

namespace DG.Tweening
{
    internal static class NothingUsed { }
}

namespace Google.XR.Cardboard
{
    internal static class NothingUsed { }
}

namespace VRCube
{
    // Turns the camera with the device's gyroscope; a desktop has none, so the component is only its on/off state.
    public class Gyro : MonoBehaviour { }
}
