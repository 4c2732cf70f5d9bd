// Stand-in replacement for the Unity Standard Assets image effects (UnityStandardAssets.ImageEffects): the six camera effects the content switches on and off.
// Nothing is rendered headless, so each effect is its on/off state (Behaviour.enabled), which is all the scripts set.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Bloom : MonoBehaviour { }
    public class SunShafts : MonoBehaviour { }
    public class Blur : MonoBehaviour { }
    public class NoiseAndGrain : MonoBehaviour { }
    public class VignetteAndChromaticAberration : MonoBehaviour { }
    public class SepiaTone : MonoBehaviour { }
}
