/*
 * Declares an empty MonoBehaviour that adds no fields or behavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class VrModeController_ : MonoBehaviour
{

}
