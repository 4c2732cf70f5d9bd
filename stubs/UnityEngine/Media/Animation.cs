// Stand-in for the Unity engine (headless): Animator and animator controllers (parameters kept as state, no playback)
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public string lastTrigger { get; private set; } // stand-in hook: the last trigger set, for the host and tests
        public IReadOnlyDictionary<string, bool> flags => bools; // stand-in hook: the bools and triggers set, for the host

        // Copy on write: Instantiate shares non-engine references between the copies.
        void Set(string name, bool value) => bools = new Dictionary<string, bool>(bools) { [name] = value };
        public void SetBool(string name, bool value) => Set(name, value);
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void SetTrigger(string name) { Set(name, true); lastTrigger = name; }
    }
}

namespace UnityEngine.Animations
{
    // The scripts import this namespace and use nothing from it.
    internal static class Namespace { }
}
