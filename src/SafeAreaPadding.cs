/*
 * Fits this RectTransform to the screen's safe area by anchoring it to the safe rectangle's
 * fractions of the screen size, recomputing on orientation changes and, while orientation is
 * Unknown, every frame, in edit mode too.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
[ExecuteAlways]
public class SafeAreaPadding : MonoBehaviour
{
    DeviceOrientation lastOrientation;

    void Update()
    {
        if (Input.deviceOrientation != DeviceOrientation.Unknown &&
            lastOrientation == Input.deviceOrientation)
        {
            return;
        }
        lastOrientation = Input.deviceOrientation;

        var rectTransform = GetComponent<RectTransform>();
        var safeArea = Screen.safeArea;
        // the safe area is in the window's pixels
        var resolution = new Resolution { width = Screen.width, height = Screen.height };

        rectTransform.sizeDelta = Vector2.zero;
        // Example: on a 1080×2340 screen with safeArea yMax 2250, anchorMax.y is 2250/2340 ≈ 0.96.
        rectTransform.anchorMax = new Vector2(
            safeArea.xMax / resolution.width,
            safeArea.yMax / resolution.height
        );
        rectTransform.anchorMin = new Vector2(
            safeArea.xMin / resolution.width,
            safeArea.yMin / resolution.height
        );
    }
}
