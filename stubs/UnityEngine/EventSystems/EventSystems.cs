// Stand-in for Unity's BaseEventData and PointerEventData (engine stand-in for running the game's scripts under .NET).
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
    }
}
