/// <summary>
/// Undoes a minimum size set on the desktop window. Nothing sets one in this build and there is no
/// window to change, so Reset is safe at any time and leaves everything as it is.
/// </summary>
public static class MinimumWindowSize
{
    public static void Reset()
    {
    }
}
