using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An animal of the game's own. Every frame it hands the path finder's direction to its move
/// abilities, in its own frame (x sideways, y up, z forward).
/// </summary>
public class Bot : Animal
{
    PathFindAbility pathFind;
    List<MoveAbility> moves;

    protected override void Start()
    {
        base.Start();
        pathFind = GetAbility<PathFindAbility>();
        moves = GetAbilities<MoveAbility>();
        if (BotManager.Instance != null)
            BotManager.Instance.bots.Add(this);
    }

    void Update()
    {
        if (pathFind == null)
            return;
        Vector3 direction = Quaternion.Inverse(transform.rotation) * pathFind.moveDirection;
        foreach (var move in moves)
            move.moveDirection = direction;
    }
}
