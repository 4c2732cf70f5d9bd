// Stand-in replacement for the UniVRM library (namespace VRM): VRMBlendShapeProxy keeping the weight of each blend shape key, BlendShapeKey, BlendShapePreset.
// Weights live in a copy-on-write map so that an instantiated copy never shares its weights with the prefab it came from.
using System.Collections.Generic;
using UnityEngine;

namespace VRM
{
    public enum BlendShapePreset { Unknown, A, I, U, E, O, Blink, Joy, Angry, Sorrow, Fun, Blink_L, Blink_R }

    public readonly record struct BlendShapeKey(string Name, BlendShapePreset Preset)
    {
        public static BlendShapeKey CreateFromPreset(BlendShapePreset preset) => new BlendShapeKey(preset.ToString(), preset);
        public static BlendShapeKey CreateUnknown(string name) => new BlendShapeKey(name, BlendShapePreset.Unknown);
    }

    public class VRMBlendShapeProxy : MonoBehaviour
    {
        Dictionary<BlendShapeKey, float> weights = new Dictionary<BlendShapeKey, float>();

        public void ImmediatelySetValue(BlendShapeKey key, float value) =>
            weights = new Dictionary<BlendShapeKey, float>(weights) { [key] = value };

        public float GetValue(BlendShapeKey key) => weights.TryGetValue(key, out float v) ? v : 0f;
        public IReadOnlyDictionary<BlendShapeKey, float> Values => weights; // stand-in hook: the weights set, for the host
    }
}
