using UnityEngine;
using Xunit;

public class SmokeTest : GameTest
{
    [Fact]
    public void PlayerWalksForward()
    {
        Scene.World();
        var player = Scene.Animal<Player>("Player", Vector3.zero, Animal.Side.Ally, false, typeof(MoveAbility), typeof(Health));
        var move = player.GetAbility<MoveAbility>();
        move.refreshTime = 0.02f;
        move.moveDirection = Vector3.forward;
        EngineHost.Run(1);
        Assert.True(player.transform.position.z > 0.5f);
    }
}
