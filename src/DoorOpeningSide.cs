/// <summary>
/// The two sides a door can open toward, positive or negative.
/// </summary>
enum DoorOpeningSide
{
    Positive,
    Negative
}
