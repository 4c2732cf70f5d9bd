using UnityEngine;
 
public static class GameObjectExtensions {
    /// <summary>
    /// True when there is at least one direct child, inactive ones included; grandchildren are not
    /// counted.
    /// </summary>
    public static bool HasChild(this GameObject gameObject) {
        return 0 < gameObject.transform.childCount;
    }

    /// <summary>
    /// Sets the layer of the object and of all its descendants, inactive ones included.
    /// </summary>
    public static void SetLayerRecursively(this GameObject gameObject, int layer) {
        gameObject.layer = layer;
        foreach (Transform child in gameObject.transform) {
            child.gameObject.SetLayerRecursively(layer);
        }
    }
}
