/// <summary>
/// Values shared between the scenes. Instance always exists.
/// </summary>
public class Data
{
    public static readonly Data Instance = new Data();

    //直前に開いたシーン名
    public string referer;
}
