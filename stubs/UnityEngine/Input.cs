// Stand-in for Unity's Input (engine stand-in for running the game's scripts under .NET).
namespace UnityEngine
{
    public static class Input
    {
        static int tapFrame = -1;

        public static Vector3 mousePosition { get; set; }

        public static void ResetState()
        {
            tapFrame = -1;
            mousePosition = Vector3.zero;
        }

        // Host: a tap at screenPos; GetMouseButtonDown(0) is true during the next frame only.
        public static void Tap(Vector3 screenPos)
        {
            mousePosition = screenPos;
            tapFrame = Time.frameCount + 1;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && Time.frameCount == tapFrame;
        }
    }
}
