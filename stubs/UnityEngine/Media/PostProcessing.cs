// Stand-in for the Unity engine (headless): post-processing volume, profile and effect settings (state only), and the tracked pose driver
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public class ParameterOverride<T>
    {
        public bool overrideState;
        public T value;
        public void Override(T x) { overrideState = true; value = x; }
    }
    public sealed class FloatParameter : ParameterOverride<float> { }
    public sealed class BoolParameter : ParameterOverride<bool> { }
    public sealed class ColorParameter : ParameterOverride<Color> { }
    public sealed class Vector2Parameter : ParameterOverride<Vector2> { }
    public enum EyeAdaptation { Progressive, Fixed }
    public sealed class EyeAdaptationParameter : ParameterOverride<EyeAdaptation> { }

    public class PostProcessEffectSettings : Object
    {
        public bool active = true;
        public BoolParameter enabled = new BoolParameter();
    }

    public sealed class AmbientOcclusion : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter(), thicknessModifier = new FloatParameter();
        public ColorParameter color = new ColorParameter();
    }

    public sealed class AutoExposure : PostProcessEffectSettings
    {
        public Vector2Parameter filtering = new Vector2Parameter();
        public FloatParameter minLuminance = new FloatParameter(), maxLuminance = new FloatParameter(), keyValue = new FloatParameter(),
            speedUp = new FloatParameter(), speedDown = new FloatParameter();
        public EyeAdaptationParameter eyeAdaptation = new EyeAdaptationParameter();
    }

    public sealed class Bloom : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter(), threshold = new FloatParameter(), softKnee = new FloatParameter(),
            clamp = new FloatParameter(), diffusion = new FloatParameter(), anamorphicRatio = new FloatParameter();
        public ColorParameter color = new ColorParameter();
        public BoolParameter fastMode = new BoolParameter();
    }

    public sealed class ChromaticAberration : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter();
        public BoolParameter fastMode = new BoolParameter();
    }

    public sealed class ColorGrading : PostProcessEffectSettings
    {
        public FloatParameter mixerRedOutRedIn = new FloatParameter(), mixerRedOutGreenIn = new FloatParameter(), mixerRedOutBlueIn = new FloatParameter(),
            mixerGreenOutRedIn = new FloatParameter(), mixerGreenOutGreenIn = new FloatParameter(), mixerGreenOutBlueIn = new FloatParameter(),
            mixerBlueOutRedIn = new FloatParameter(), mixerBlueOutGreenIn = new FloatParameter(), mixerBlueOutBlueIn = new FloatParameter();
    }

    public sealed class Grain : PostProcessEffectSettings
    {
        public BoolParameter colored = new BoolParameter();
        public FloatParameter intensity = new FloatParameter(), size = new FloatParameter(), lumContrib = new FloatParameter();
    }

    public sealed class Vignette : PostProcessEffectSettings
    {
        public ColorParameter color = new ColorParameter();
        public Vector2Parameter center = new Vector2Parameter();
        public FloatParameter intensity = new FloatParameter(), smoothness = new FloatParameter(), roundness = new FloatParameter();
        public BoolParameter rounded = new BoolParameter();
    }

    public sealed class PostProcessProfile : Object
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();
        /// <summary>
        /// Adds another entry even when the profile already holds settings of type T. The
        /// post-processing package throws in that case.
        /// </summary>
        public T AddSettings<T>() where T : PostProcessEffectSettings, new() { var s = new T { name = typeof(T).Name }; settings.Add(s); return s; }
        public T GetSetting<T>() where T : PostProcessEffectSettings
        {
            foreach (var s in settings) if (s is T t) return t;
            return null;
        }
        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings => (outSetting = GetSetting<T>()) != null;
    }

    public sealed class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile sharedProfile;
        /// <summary>
        /// Both names give the same shared profile object, so changes made through profile reach
        /// every volume that uses it. In the post-processing package, the first read of profile
        /// makes this volume its own copy of sharedProfile.
        /// </summary>
        public PostProcessProfile profile { get => sharedProfile; set => sharedProfile = value; }
    }
}

namespace UnityEngine.SpatialTracking
{
    // Drives its transform from an XR device pose; there is no device here, so it only keeps its enabled state.
    public class TrackedPoseDriver : MonoBehaviour { }
}
