using UnityEngine;

public static class ComponentExtensions
{
    /// <summary>
    /// Depth-first search of all descendants for the exact name; inactive ones only when
    /// includeInactive. Null when none matches.
    /// </summary>
    public static GameObject FindDeep(this Component self, string name, bool includeInactive = false)
    {
        foreach (Transform child in self.transform)
        {
            if (!includeInactive && !child.gameObject.activeSelf)
            {
                continue;
            }
            if (child.name == name)
            {
                return child.gameObject;
            }
            GameObject found = child.FindDeep(name, includeInactive);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
