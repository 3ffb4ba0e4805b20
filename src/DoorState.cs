/// <summary>
/// The four states of a door, from closed through open and back.
/// </summary>
enum DoorState
{
    Closed,
    Opening,
    Open,
    Closing
}
