/*
 * Tests for creature behaviour. Each one builds a scene with the Scene helpers, moves objects or
 * fires input, and advances simulated time with EngineHost.Run. It then asserts positions, path
 * targets, ability flags and health. NewPlayer and NewBot give every creature a Health, and every
 * bot also gets path finding and movement, so the tests only name the extra abilities under test.
 * Many steps set a position and then Run before asserting, because the abilities only react once
 * time has passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using eslrqLhtkPv4284Nm5090X2391;
using Side = Animal.Side;

public class BehaviourTests : GameTest
{
    /// <summary>
    /// Health is appended after the caller's types, so every player can be damaged or killed
    /// without listing it.
    /// </summary>
    static Player NewPlayer(Vector3 at, params Type[] types)
    {
        return Scene.Animal<Player>("Player", at, Side.Ally, false, types.Append(typeof(Health)).ToArray());
    }

    static Bot NewBot(Vector3 at, Side side, params Type[] types)
    {
        // The three base abilities come first and the caller's types follow. Duplicates are not
        // filtered out.
        var all = new[] { typeof(PathFindAbility), typeof(MoveAbility), typeof(Health) }.Concat(types).ToArray();
        return Scene.Animal<Bot>("Bot", at, side, false, all);
    }

    /// <summary>
    /// The default step of 0.02 seconds is used where the test only needs the abilities to notice a
    /// change made just before.
    /// </summary>
    static void Run(float seconds = 0.02f)
    {
        EngineHost.Run(seconds);
    }

    /// <summary>
    /// Most scenarios are laid out along the z axis, so distances between creatures are simply
    /// differences of z.
    /// </summary>
    static Vector3 Z(float z)
    {
        return new Vector3(0, 0, z);
    }

    /// <summary>
    /// Checks that the camera follows the player and that a drag rotates the rig. Once the player
    /// walks again, the yaw is expected to recentre.
    /// </summary>
    [Fact]
    public void CameraFollowsRigAndDragTurnsIt()
    {
        var player = NewPlayer(Vector3.zero, typeof(MoveAbility), typeof(RotateCamAbility));
        var rot = player.GetAbility<RotateCamAbility>();
        // A refresh time equal to the default step lets the rig update within a single Run call.
        rot.refreshTime = 0.02f;
        // The hierarchy is player, then camRigX, then camRigY, then the camera, which sits at
        // local offset (0, 2, -5) and is pitched down 20 degrees.
        rot.camRigX = Scene.Object("camRigX", player.transform).transform;
        rot.camRigY = Scene.Object("camRigY", rot.camRigX).transform;
        var cam = Scene.Object("camera", rot.camRigY, new Vector3(0, 2, -5));
        cam.transform.localRotation = Quaternion.Euler(20, 0, 0);
        cam.AddComponent<CameraRig>();
        var age = Scene.Add<AgeAbility>("age");
        age.currentAge = ScriptableObject.CreateInstance<Age>();
        age.currentAge.scale = 1.5f;
        // The scaler reads the age scale of 1.5, which it is expected to apply to its own
        // transform within 0.2 seconds.
        var scaler = Scene.Add<CameraRigAgeScaler>("rig");
        scaler.ageAbility = age;
        var panel = Scene.Add<ControlsPanel>("panel");
        Run(0.2f);
        Assert.Equal(1.5f, scaler.transform.localScale.x, 3);
        // Moving the player to (3, 0, 0) should carry the camera to (3, 2, -5), with the rig
        // offset unchanged.
        player.transform.position = new Vector3(3, 0, 0);
        Run();
        Assert.Equal(new Vector3(3, 2, -5), cam.transform.position);

        // The drag moves 2160 across and 540 up. It is expected to yaw the rig by 10 degrees and
        // lower the camera pitch from 20 to 18.75 degrees.
        panel.PointerDown(new PointerEventData { position = new Vector2(0, 500) });
        panel.Drag(new PointerEventData { position = new Vector2(2160, 1040) });
        Run();
        Assert.Equal(10f, rot.camRigX.localEulerAngles.y, 1);
        Assert.Equal(10f, cam.transform.eulerAngles.y, 1);
        Assert.Equal(18.75f, cam.transform.eulerAngles.x, 1);

        // After the pointer leaves the panel and the player stands still, the yaw must hold at 10
        // degrees for half a second.
        panel.PointerExit(null);
        Run(0.5f);
        Assert.Equal(10f, rot.camRigX.localEulerAngles.y, 1);
        // Walking forward for a second should bring the rig's yaw back near zero. This is checked
        // on the quaternion's y component, which is close to zero for a small yaw.
        player.GetAbility<MoveAbility>().moveDirection = Vector3.forward;
        Run(1);
        Assert.True(Mathf.Abs(rot.camRigX.localRotation.y) < 0.005f);
    }

    /// <summary>
    /// The target at (3, 0, 4) is 5 units from the bot. The seeker's path should end exactly there,
    /// the bot should arrive within 0.5 units, and it should then stay put.
    /// </summary>
    [Fact]
    public void PathFindWalksToTargetAndStops()
    {
        var bot = NewBot(Vector3.zero, Side.Neutral);
        var path = bot.GetAbility<PathFindAbility>();
        var target = new Vector3(3, 0, 4);
        path.target = Scene.Object("target", null, target).transform;
        Run(0.5f);
        Assert.Equal(target, ((ABPath)path.GetComponent<Seeker>().GetCurrentPath()).endPoint);
        Run(10);
        Assert.True(Vector3.Distance(target, bot.transform.position) < 0.5f);
        Assert.True(path.TargetReached);
        var at = bot.transform.position;
        // Two more seconds with under 0.05 units of drift show that the bot stops once
        // TargetReached is set.
        Run(2);
        Assert.True(Vector3.Distance(at, bot.transform.position) < 0.05f);
    }

    /// <summary>
    /// A peaceful bot either stands (targeting itself) or walks to a waypoint. When hurt, it flees
    /// and keeps switching between waypoints.
    /// </summary>
    [Fact]
    public void WanderStandsOrWalksThenFleesWhenHurt()
    {
        // The world gets two points. The test expects both of them to show up as flight targets
        // later on.
        Scene.World(new Vector3(0, 0, 8), new Vector3(8, 0, 8));
        var bot = NewBot(Vector3.zero, Side.Neutral, typeof(PeacefulAbility));
        var path = bot.GetAbility<PathFindAbility>();
        var wayPoints = BotManager.Instance.wayPoints;
        var seen = new HashSet<Transform>();
        // Over 100 default steps, or 2 seconds, both the bot's own transform and at least one
        // waypoint should appear as the target.
        for (int i = 0; i < 100; i++)
        {
            Run();
            seen.Add(path.target);
        }
        Assert.Contains(bot.transform, seen);
        Assert.True(seen.Overlaps(wayPoints));

        // Dropping health to 50 triggers fleeing. For the next 3 seconds every target must be a
        // waypoint, both waypoints must be used, and the bot must move more than 1.5 units.
        bot.GetAbility<Health>().Value = 50;
        Run();
        var start = bot.transform.position;
        seen.Clear();
        for (int i = 0; i < 150; i++)
        {
            Run();
            Assert.Contains(path.target, wayPoints);
            seen.Add(path.target);
        }
        Assert.Equal(2, seen.Count);
        Assert.True(Vector3.Distance(start, bot.transform.position) > 1.5f);
    }

    /// <summary>
    /// An enemy wolf 6 units from the player should lock on within 0.2 seconds. Within 8 seconds it
    /// should close in and bring the player's health down to at most 50.
    /// </summary>
    [Fact]
    public void PredatorChasesAndAttacksPlayer()
    {
        Scene.World();
        var player = NewPlayer(Z(6));
        var wolf = NewBot(Vector3.zero, Side.Enemie, typeof(AttackAbility), typeof(AgressiveAbility));
        Run(0.2f);
        Assert.True(wolf.GetAbility<AgressiveAbility>().activated);
        Assert.Same(player.transform, wolf.GetAbility<PathFindAbility>().target);
        Run(8);
        Assert.True(wolf.transform.position.z > 2);
        Assert.True(player.GetAbility<Health>().Value <= 50);
    }

    /// <summary>
    /// A neutral boar stays peaceful until it is damaged. After that, its peaceful and neutral
    /// abilities switch off and it hunts the player.
    /// </summary>
    [Fact]
    public void NeutralTurnsHostileOnFirstDamage()
    {
        Scene.World(Z(-10));
        var player = NewPlayer(Z(8));
        var boar = NewBot(Vector3.zero, Side.Neutral, typeof(AttackAbility), typeof(PeacefulAbility), typeof(AgressiveAbility), typeof(NeutralAbility));
        var peaceful = boar.GetAbility<PeacefulAbility>();
        var agressive = boar.GetAbility<AgressiveAbility>();
        Run(0.5f);
        Assert.True(peaceful.active);
        Assert.False(agressive.active);
        Assert.False(agressive.activated);

        boar.GetAbility<Health>().ApplyDamage(10, true, false);
        Run(0.5f);
        Assert.False(peaceful.active);
        Assert.False(boar.GetAbility<NeutralAbility>().active);
        Assert.True(agressive.activated);
        Assert.Same(player.transform, boar.GetAbility<PathFindAbility>().target);
    }

    /// <summary>
    /// Builds the world and an enemy bot with a boss ability. The action sound is set so that the
    /// audio source's one-shot count can be checked.
    /// </summary>
    Bot NewBoss()
    {
        Scene.World();
        var boss = NewBot(Vector3.zero, Side.Enemie, typeof(AttackAbility), typeof(AgressiveAbility), typeof(BossAbility));
        boss.GetAbility<BossAbility>().actionSound = new AudioClip("roar");
        return boss;
    }

    /// <summary>
    /// A calm boss is moved 21 units from its spawn point. It should then target a "BossStartPos"
    /// mark under the map marks container and walk back to the origin within 25 seconds.
    /// </summary>
    [Fact]
    public void CalmBossFarFromPostWalksBack()
    {
        // The player is placed 100 units away so the boss has no one to chase.
        NewPlayer(Z(100));
        var boss = NewBoss();
        Run();
        boss.transform.position = Z(21);
        Run(0.2f);
        var post = boss.GetAbility<PathFindAbility>().target;
        Assert.Equal("BossStartPos", post.name);
        Assert.Same(GameManager.Instance.mapMarksContainer, post.parent);
        Run(25);
        Assert.True(boss.transform.position.magnitude < 0.5f);
    }

    /// <summary>
    /// An ally follows its leader and, once an enemy enters its defence radius, switches its target
    /// to that enemy and damages it.
    /// </summary>
    [Fact]
    public void AllyFollowsAndAttacksAggressor()
    {
        Scene.World(Z(-20));
        var player = NewPlayer(Z(6));
        var dog = NewBot(Vector3.zero, Side.Ally, typeof(AttackAbility), typeof(PeacefulAbility), typeof(AllyAbility));
        var ally = dog.GetAbility<AllyAbility>();
        var path = dog.GetAbility<PathFindAbility>();
        // The radius is 15 and the mask is 1. The wolf spawned later at (12, 0, 6) is 12 units
        // from the player at (0, 0, 6), so it is inside the radius.
        ally.allyDefenseRadius = 15;
        ally.allyDefenseMask = 1;
        Run();
        // SetAlly should switch off the peaceful ability and point the path at the player. The dog
        // should then end up within 3 units after 6 seconds.
        ally.SetAlly(player);
        Assert.False(dog.GetAbility<PeacefulAbility>().active);
        Assert.Same(player.transform, path.target);
        Run(6);
        Assert.True(Vector3.Distance(dog.transform.position, player.transform.position) < 3);

        var wolf = NewBot(new Vector3(12, 0, 6), Side.Enemie, typeof(AttackAbility), typeof(AgressiveAbility));
        Run(0.3f);
        Assert.Same(wolf.transform, path.target);
        Run(6);
        Assert.True(wolf.GetAbility<Health>().Value < 100);
    }

    /// <summary>
    /// A bot with ChangeMoveTypeAbility copies its target's movement. It walks while the player
    /// walks and flies with gravity off while the player flies.
    /// </summary>
    [Fact]
    public void MatchesTargetMoveType()
    {
        var player = NewPlayer(Z(5), typeof(MoveAbility), typeof(FlyAbility), typeof(Endurance), typeof(FlightSpeedAbility));
        var fly = player.GetAbility<FlyAbility>();
        player.GetAbility<FlightSpeedAbility>().perLevelStats = new[] { 0.2f };
        var bot = NewBot(Vector3.zero, Side.Enemie, typeof(FlyAbility), typeof(ChangeMoveTypeAbility));
        var botFly = bot.GetAbility<FlyAbility>();
        var botWalk = bot.GetAbility<MoveAbility>();
        // Empty deactivation lists mean that switching flight on turns off no other ability on
        // either creature.
        fly.abilitiesToDeactivate = new List<Ability>();
        botFly.abilitiesToDeactivate = new List<Ability>();
        bot.GetAbility<PathFindAbility>().target = player.transform;
        Run(0.3f);
        Assert.True(botWalk.active);
        Assert.False(botFly.active);

        fly.Activate();
        Run(0.3f);
        Assert.True(botFly.active);
        Assert.False(botWalk.active);
        Assert.False(bot.rb.useGravity);

        fly.Deactivate();
        Run(0.3f);
        Assert.True(botWalk.active);
        Assert.False(botFly.active);
    }

    /// <summary>
    /// Builds a predator player whose attack has a single damage level of 10.
    /// </summary>
    static Player NewPredator()
    {
        Scene.World();
        var player = NewPlayer(Vector3.zero, typeof(AttackAbility), typeof(EatAbility), typeof(GrabAbility), typeof(PredatorAbility));
        player.GetAbility<AttackAbility>().perLevelDamage = new[] { 10f };
        return player;
    }

    /// <summary>
    /// A living deer 1.5 units away offers nothing to eat. Once its health hits 0, it becomes food
    /// within 0.2 seconds and the grab ability activates.
    /// </summary>
    [Fact]
    public void DeadPreyInReachBecomesFood()
    {
        var player = NewPredator();
        var deer = Scene.Animal<Animal>("Deer", Z(1.5f), Side.Neutral, false, typeof(Health));
        Run(0.2f);
        var eat = player.GetAbility<EatAbility>();
        Assert.False(eat.active);
        deer.GetAbility<Health>().Value = 0;
        Run(0.2f);
        Assert.Equal("food", deer.tag);
        Assert.Same(deer.GetComponent<Food>(), eat.food);
        Assert.True(eat.button.gameObject.activeSelf);
        var grab = player.GetAbility<GrabAbility>();
        Assert.True(grab.active);
        // After the grab, 3.1 seconds are needed before the carried food becomes a bag.
        // FamilyTests sees nothing in the mouth at 2.9 seconds.
        grab.Act();
        Run(3.1f);
        Assert.True(grab.foodInMouth.isBag);
    }

    /// <summary>
    /// The trigger sphere at the origin is the zone that walkers step into at z = -2.
    /// </summary>
    static Door NewDoor()
    {
        var door = Scene.Add<Door>("door");
        door.gameObject.AddComponent<SphereCollider>().isTrigger = true;
        return door;
    }

    /// <summary>
    /// Walkers start at z = -10, outside the trigger, facing the given yaw. The side is cast from
    /// 0.
    /// </summary>
    static Animal Walker(float x, float yaw)
    {
        var animal = Scene.Animal<Animal>("walker", new Vector3(x, 0, -10), 0, false);
        animal.transform.eulerAngles = new Vector3(0, yaw, 0);
        return animal;
    }

    /// <summary>
    /// Maps eulerAngles.z from 0..360 onto -180..180. For example, 90 gives 630 % 360 - 180 = 90,
    /// and 270 gives 810 % 360 - 180 = -90.
    /// </summary>
    static float Angle(Door door)
    {
        return (door.transform.eulerAngles.z + 540) % 360 - 180;
    }

    /// <summary>
    /// A door opens towards the side the walker faces, stays open through 1.9 seconds, and is
    /// closed again by 3.1 seconds.
    /// </summary>
    [Fact]
    public void DoorOpensToFacingSideStaysAndCloses()
    {
        var door = NewDoor();
        var walker = Walker(0, 90);
        Run();
        walker.transform.position = Z(-2);
        Run(1.1f);
        Assert.InRange(Angle(door), 85, 95);
        Run(0.8f);
        Assert.InRange(Angle(door), 85, 95);
        Run(1.2f);
        Assert.InRange(Angle(door), -5, 5);

        // The walker is taken out of the trigger and stepped once before re-entering, so the
        // second approach is a fresh entry. Facing -90 should swing the door to about -90.
        walker.transform.position = Z(-10);
        walker.transform.eulerAngles = new Vector3(0, -90, 0);
        Run();
        walker.transform.position = Z(-2);
        Run(1.1f);
        Assert.InRange(Angle(door), -95, -85);
    }

    /// <summary>
    /// A second walker facing the other way enters 0.5 seconds into the cycle. The door keeps its
    /// +90 swing and closes on the first walker's schedule.
    /// </summary>
    [Fact]
    public void DoorMidCycleIgnoresSecondAnimal()
    {
        var door = NewDoor();
        var first = Walker(0, 90);
        var second = Walker(3, -90);
        Run();
        first.transform.position = Z(-2);
        Run(0.5f);
        second.transform.position = new Vector3(0, 0, 2);
        Run(0.7f);
        Assert.InRange(Angle(door), 85, 95);
        Run(2.5f);
        Assert.InRange(Angle(door), -5, 5);
    }

    /// <summary>
    /// The chase range is measured from the wolf's start point at the origin, not from its current
    /// position.
    /// </summary>
    [Fact]
    public void PredatorLetsGoByDistanceFromItsStartPoint()
    {
        Scene.World();
        var player = NewPlayer(Z(10));
        var wolf = NewBot(Vector3.zero, Side.Enemie, typeof(AttackAbility), typeof(AgressiveAbility));
        var agressive = wolf.GetAbility<AgressiveAbility>();
        Run(0.2f);
        Assert.True(agressive.activated);

        // With the wolf at z = 5, the player at 28 is 23 units from the wolf and 28 from the
        // origin, and the chase continues. The neutral bot half a unit from the wolf does not
        // change that.
        player.transform.position = Z(28);
        wolf.transform.position = Z(5);
        var deer = NewBot(Z(5.5f), Side.Neutral);
        Run(0.2f);
        Assert.True(agressive.activated);

        // At 31 from the origin, or 26 from the wolf, the wolf gives up and targets itself.
        player.transform.position = Z(31);
        wolf.transform.position = Z(5);
        Run(0.2f);
        Assert.False(agressive.activated);
        Assert.Same(wolf.transform, wolf.GetAbility<PathFindAbility>().target);

        // With the deer moved away and the player at 15, the wolf locks on again and its movement
        // is active.
        deer.transform.position = Z(-50);
        player.transform.position = Z(15);
        Run(0.2f);
        Assert.True(agressive.activated);
        Assert.True(wolf.GetAbility<MoveAbility>().active);
    }

    /// <summary>
    /// With no target, a boss plays its sound on each action, 9 to 10 times in one second. A boss
    /// already chasing the player is not called back to its post.
    /// </summary>
    [Fact]
    public void BossSoundsOnEveryActAndChasingBossIsNotRecalled()
    {
        var player = NewPlayer(Z(100));
        var boss = NewBoss();
        var path = boss.GetAbility<PathFindAbility>();
        Run(1);
        Assert.InRange(boss.audioSource.oneShotCount, 9, 10);
        Assert.Null(path.target);

        // The boss is 21 units from its post, the same distance that sends a calm boss home, yet
        // it keeps the player 9 units away as its target.
        player.transform.position = Z(30);
        boss.transform.position = Z(21);
        Run(0.3f);
        Assert.Same(player.transform, path.target);
    }

    /// <summary>
    /// A dog 40 units from its leader does not fight a wolf right beside it. After 1.5 seconds the
    /// wolf is still at 100 health and the dog keeps heading for the player.
    /// </summary>
    [Fact]
    public void AllyFarFromLeaderDropsItsEnemies()
    {
        Scene.World(Z(-20));
        var player = NewPlayer(Vector3.zero);
        var dog = NewBot(Z(40), Side.Ally, typeof(AttackAbility), typeof(PeacefulAbility), typeof(AllyAbility));
        var wolf = NewBot(Z(15), Side.Enemie, typeof(AttackAbility), typeof(AgressiveAbility));
        Run();
        dog.GetAbility<AllyAbility>().SetAlly(player);
        Run(0.2f);
        Assert.True(wolf.GetAbility<AgressiveAbility>().activated);
        wolf.transform.position = dog.transform.position + Vector3.right;
        Run(1.5f);
        Assert.Equal(100, wolf.GetAbility<Health>().Value);
        Assert.Same(player.transform, dog.GetAbility<PathFindAbility>().target);
    }

    /// <summary>
    /// Only neutral corpses become food. A dead enemy stays "Untagged", a corpse moved out of reach
    /// is dropped as food, and an enemy bot can still grab the deer.
    /// </summary>
    [Fact]
    public void PredatorTakesOnlyNeutralCorpses()
    {
        var player = NewPredator();
        var eat = player.GetAbility<EatAbility>();
        var wolf = Scene.Animal<Animal>("Wolf", Z(20), Side.Enemie, false, typeof(Health));
        var deer = Scene.Animal<Animal>("Deer", Z(20), Side.Neutral, false, typeof(Health));
        wolf.GetAbility<Health>().Value = 0;
        deer.GetAbility<Health>().Value = 0;
        // Both corpses are first killed 20 units away, so each one is detected only when it is
        // moved close.
        Run();
        wolf.transform.position = Z(1.5f);
        Run(0.2f);
        Assert.Equal("Untagged", wolf.tag);
        Assert.False(eat.active);

        deer.transform.position = Z(-1.5f);
        Run();
        Run();
        Assert.Equal("food", deer.tag);
        Assert.Same(deer.GetComponent<Food>(), eat.food);

        deer.transform.position = Z(-20);
        Run(0.2f);
        Assert.Null(eat.food);
        Assert.False(eat.active);

        // The hyena starts 1.5 units from the deer at -20, which matches the reach used for the
        // player.
        var hyena = NewBot(Z(-21.5f), Side.Enemie, typeof(AttackAbility), typeof(GrabAbility), typeof(PredatorAbility));
        Run(0.2f);
        Assert.True(hyena.GetAbility<GrabAbility>().active);
        deer.transform.position = Z(50);
        Run();
    }
}
