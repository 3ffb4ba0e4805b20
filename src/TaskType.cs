/// <summary>
/// Kinds of mission task; Task.SetProgress counts only reports of its own kind.
/// </summary>
public enum TaskType
{
    None,
    Eat,
    KillPeacefulAnimal,
    KillPredator,
    KillBoss,
    GrowToAdult,
    FindFemale,
    GetChildToAGroup,
    MoveFemaleToHome,
    MakeAChild,
    GrowAChild
}
