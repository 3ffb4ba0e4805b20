/// <summary>
/// Switches of the build; the host sets them.
/// </summary>
public static class BuildSettings
{
    public static bool cheats;
}
