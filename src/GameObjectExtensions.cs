using UnityEngine;
 
public static class GameObjectExtensions {
    /// <summary>
    /// True when there is at least one direct child, inactive ones included; grandchildren are not
    /// counted.
    /// </summary>
    public static bool HasChild(this GameObject gameObject) {
        return 0 < gameObject.transform.childCount;
    }
}
