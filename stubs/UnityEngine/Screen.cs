// Stand-in for Unity's Screen (engine stand-in for running the game's scripts under .NET).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;

        public static void ResetState()
        {
            width = 1920;
            height = 1080;
        }
    }
}
