/*
 * Makes this animal copy the movement mode of whatever it is pathing toward. When the path target
 * changes, the target's Animal is looked up. Each Act then takes the target's active move
 * abilities in order, finds the first one whose type name matches one of this animal's moves, and
 * enables only that move.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChangeMoveTypeAbility : PassiveAbility
{
    PathFindAbility pathFind;

    Transform prevTarget;
    [SerializeField]
    [ColorBackground(ColorBackground.ColorType.DebugOnly)]
    Animal targetAnimal;

    List<MoveAbility> moves;

    public override void AbilityStart()
    {
        base.AbilityStart();
        pathFind = GetAbility<PathFindAbility>();
        moves = GetAbilities<MoveAbility>();
    }

    public override void Act()
    {
        base.Act();
        if (prevTarget != pathFind.target)
        {
            prevTarget = pathFind.target;
            if (prevTarget != null)
                targetAnimal = pathFind.target.GetComponent<Animal>();
        }

        if (targetAnimal != null)
        {
            var otherMoves = targetAnimal.GetAbilities<MoveAbility>();
            if (otherMoves != null)
            {
                otherMoves.RemoveAll(o => !o.active);
                while (otherMoves.Count > 0 && moves.Count > 0)
                {
                    // Matching is by type name, so with the target using only Swim and this animal
                    // owning Walk and Swim, Swim is chosen.
                    var move = moves.Find(o => o.GetType().Name.Equals(otherMoves[0].GetType().Name));
                    if (move != null)
                    {
                        ChangeMoveType(move);
                        break;
                    }
                    // No match for this move type, so the loop tries the target's next active
                    // move.
                    otherMoves.RemoveAt(0);
                }
            }
        }
    }

    void ChangeMoveType(MoveAbility move)
    {
        foreach(var value in moves)
        {
            // Each move is deactivated with itself as the key. That is the same key that
            // RemoveDeactivator lifts below when the move is picked again.
            if (value != move)
                value.AddDeactivator(value);
        }
        move.RemoveDeactivator(move);
    }
}
