/*
 * SlideIn and SlideOut set the start and end points and restart the clock, and Update then moves
 * the panel each frame until duration has passed. The laid-out position is read once in Awake, so
 * later layout changes are not followed.
 */
using UnityEngine;

/// <summary>
/// Slides a panel into view from hiddenOffset below where it is laid out, and back out, after
/// which the panel is hidden.
/// </summary>
public class PanelSlider_2 : MonoBehaviour
{
    public Vector2 hiddenOffset = new Vector2(0f, -600f);
    public float duration = 0.25f;

    RectTransform rect;
    Vector2 shownPos;
    Vector2 fromPos, toPos;
    /// <summary>
    /// A value of -1 marks no slide running, and Update skips the panel then.
    /// </summary>
    float time = -1f;
    bool hideAtEnd;

    void Awake()
    {
        rect = GetComponent<RectTransform>();
        shownPos = rect.anchoredPosition;
    }

    public void SlideIn()
    {
        Slide(shownPos + hiddenOffset, shownPos, false);
    }

    public void SlideOut()
    {
        if (gameObject.activeInHierarchy)
        {
            // The slide starts from where the panel is now, so a SlideOut in the middle of a
            // SlideIn turns back from that point.
            Slide(rect.anchoredPosition, shownPos + hiddenOffset, true);
        }
    }

    void Slide(Vector2 from, Vector2 to, bool hide)
    {
        fromPos = from;
        toPos = to;
        hideAtEnd = hide;
        time = 0f;
        rect.anchoredPosition = from;
    }

    void Update()
    {
        if (time < 0f)
        {
            return;
        }
        time += Time.deltaTime;
        // Lerp clamps t at 1, so the last frame lands exactly on toPos. For example, with duration
        // 0.25 and a single 0.3 s frame, the slide ends in one step.
        rect.anchoredPosition = Vector2.Lerp(fromPos, toPos, time / duration);
        if (time >= duration)
        {
            time = -1f;
            if (hideAtEnd)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
