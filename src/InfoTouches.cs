/*
 * Every frame, writes the current touch positions of two SimpleTouchController instances into two
 * UI Text fields as labelled x and y lines.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoTouches : MonoBehaviour
{
    public Text leftText, rightText;
    public SimpleTouchController leftController, rightController;

    void Update()
    {
        leftText.text = "Left Touch:" + "\nx: " + leftController.GetTouchPosition.x + "\ny: " + leftController.GetTouchPosition.y;
        rightText.text = "Right Touch:" + "\nx: " + rightController.GetTouchPosition.x + "\ny: " + rightController.GetTouchPosition.y;
    }
}
