/// <summary>
/// Turns the object each frame to face "VRCamera" about the vertical axis only, as the avatar's name label does.
/// </summary>
public class BillBoard : AvatarNameSetting
{
}
