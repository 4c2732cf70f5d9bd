using UnityEngine;

/// <summary>
/// Declares no members; FooterController only imports it.
/// </summary>
public class CommentPanelController : MonoBehaviour
{
}
