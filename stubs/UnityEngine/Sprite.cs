// Stand-in for Unity's Sprite (engine stand-in for running the game's scripts under .NET).
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite() { }
        public Sprite(string name) { this.name = name; }
    }
}
