/*
 * Drives the animal ability code through scripted scenes and checks movement, attacks, eating,
 * drinking, sleeping, howling, upgrade tables, regeneration and stat upkeep. Each test builds a
 * world with `NewPlayer` or `NewBot` and reaches abilities through `Get<T>`, which climbs from any
 * component to its `Animal`. The test then advances simulated time with `Frame` and `Run` before
 * asserting. Money, mission progress and UI state come from the `GameManager` and `UIController`
 * singletons of the freshly opened scene. So the numbers asserted here hold only for a single test
 * run from an empty world.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using eslrqLhtkPv4284Nm5090X2391;
using static Animal;
using static UnityEngine.EngineHost;

public class SurvivalTests : GameTest
{
    /// <summary>
    /// `Near` is one unit straight ahead of the origin, where the player stands, so things placed
    /// there are in reach. `Far` is 500 units out, so moving something there takes it out of every
    /// reach check.
    /// </summary>
    static readonly Vector3 Near = Vector3.forward, Far = Near * 500;
    /// <summary>
    /// Read by `NewPlayer`, so a test must change it before creating the player, as
    /// `KillRetaggedAsFoodOnlyForNeutralPlayer` does.
    /// </summary>
    Side side = Side.Ally;

    static int Money => GameManager.Instance.money;

    static bool On(Component c) => c.gameObject.activeSelf;

    /// <summary>
    /// Works from any component of an animal, including an ability itself, because it looks up the
    /// parent `Animal` first.
    /// </summary>
    static T Get<T>(Component c) where T : Ability => c.GetComponentInParent<Animal>().GetAbility<T>();

    static float Hp(Component c) => Get<Health>(c).Value;

    static void SetHp(Component c, float value) => Get<Health>(c).Value = value;

    Player NewPlayer(params Type[] types)
    {
        // Builds the world before the player, so each test that calls this gets its singletons.
        Scene.World();
        return Scene.Animal<Player>("Player", Vector3.zero, side, false, types);
    }

    static Bot NewBot(Vector3 at, Side side, params Type[] types)
    {
        // Health is always appended, so every bot can be hit and asserted on with `Hp`.
        return Scene.Animal<Bot>("Bot", at, side, false, new List<Type>(types) { typeof(Health) }.ToArray());
    }

    AttackAbility PlayerAttack(float damage)
    {
        var attack = NewPlayer(typeof(AttackAbility), typeof(MoveAbility), typeof(EatAbility), typeof(Endurance), typeof(Health)).GetAbility<AttackAbility>();
        // A one-entry table, so the damage per hit is this value at level 0.
        attack.perLevelDamage = new[] { damage };
        return attack;
    }

    /// <summary>
    /// One frame lets the attack see its target, and the 0.4 s run covers the delayed hit, which
    /// lands within 0.1 s in `AttackHitsAfterDelayAndRewardsKill`.
    /// </summary>
    static void Swing(AttackAbility attack)
    {
        Frame();
        attack.Act();
        Run(0.4f);
    }

    /// <summary>
    /// Places a tagged object with a sphere collider at `Near` on the given layer. It then runs one
    /// frame so the abilities' reach checks can see it before the caller asserts.
    /// </summary>
    static GameObject Thing(string tag, string layer = "Default")
    {
        var go = Scene.Object(tag, null, Near);
        go.tag = tag;
        go.layer = LayerMask.NameToLayer(layer);
        go.AddComponent<SphereCollider>();
        Frame();
        return go;
    }

    [Fact]
    public void WalkUphillAlignsCapsBackTurns()
    {
        var slope = Scene.Add<BoxCollider>("ground");
        slope.gameObject.layer = LayerMask.NameToLayer("Ground");
        slope.size = new Vector3(20, 1, 20);
        slope.transform.rotation = Quaternion.Euler(-30, 0, 0);
        // Shifts the 1-unit-thick box half its thickness along its own up axis, so its top face
        // passes through the origin where the player stands.
        slope.transform.position = slope.transform.up * -0.5f;
        var p = NewPlayer(typeof(MoveAbility));
        var move = Get<MoveAbility>(p);
        move.rotateToGround = true;
        move.layerMask = LayerMask.GetMask("Ground");
        move.moveDirection = Vector3.forward;
        Run(1.5f);
        Assert.True(Vector3.Angle(p.transform.up, slope.transform.up) < 1);
        Assert.Equal(2f / 3f, p.rb.velocity.z, 2);
        Assert.True(p.animator.GetFloat("moveForward") > 0.5f);
        move.moveDirection = -Vector3.forward;
        // Waits until the game itself overwrites `moveDirection`, then reads the backward speed.
        while (move.moveDirection.z == -1)
            Frame();
        Assert.Equal(-0.2f, p.rb.velocity.z, 2);
        move.moveDirection = Vector3.right;
        Run(0.5f);
        Assert.True(p.transform.eulerAngles.y > 30);
        Assert.Equal(1, p.animator.GetFloat("rotate"));
    }

    [Fact]
    public void WalkDownhillFullSpeedKeepsFallClampsDiagonal()
    {
        var p = NewPlayer(typeof(MoveAbility));
        p.transform.rotation = Quaternion.Euler(30, 0, 0);
        p.rb.velocity = new Vector3(0, -2, 0);
        var move = Get<MoveAbility>(p);
        // The diagonal input has length √2. The expected forward speed of √0.5 ≈ 0.707 shows the
        // direction is clamped to unit length before use.
        move.moveDirection = new Vector3(1, 0, 1);
        move.moveSound = new AudioClip("step");
        Run(0.15f);
        Assert.Equal(Mathf.Sqrt(0.5f), p.rb.velocity.z, 3);
        Assert.Equal(-2, p.rb.velocity.y, 3);
        // Shortens the step-sound interval so a step sound plays within the next 0.1 s.
        move.refreshTime = 0.02f;
        Run(0.1f);
        Assert.True(p.audioSource.isPlaying);
    }

    [Fact]
    public void AttackHitsAfterDelayAndRewardsKill()
    {
        var task = new Task(TaskType.KillPredator, 3);
        Scene.Missions(task);
        var attack = PlayerAttack(30);
        attack.damageMultiplier = 2;
        var enemy = NewBot(Near, Side.Enemie);
        Frame();
        attack.Act();
        Frame();
        Assert.Equal(1, attack.animal.animator.GetTriggerCount("attack"));
        Assert.Equal(100, Hp(enemy));
        Run(0.1f);
        // Damage is 30 × multiplier 2 = 60, so health drops from 100 to 40. The bar fill is 40 /
        // 100 = 0.4, and one swing costs 5 endurance.
        Assert.Equal(40, Hp(enemy));
        Assert.Equal(95, Get<Endurance>(attack).Value);
        Assert.Equal(0.4f, attack.enemyHealthBar.fillAmount, 3);
        Run(0.3f);
        // The second 60-point hit takes the enemy from 40 to 0, which earns 16 money and advances
        // the `KillPredator` task by one.
        Swing(attack);
        Assert.Equal(16, Money);
        Assert.Equal(1, task.progress);
        Assert.True(On(attack.enemyHealthBar));
        // The enemy health bar stays shown right after the kill and is hidden once 3 s have
        // passed.
        Run(3);
        Assert.False(On(attack.enemyHealthBar));
    }

    [Fact]
    public void AttackRewardsBySideAndStopsAtFirstBody()
    {
        // At 200 damage, any target that is hit dies at once.
        var attack = PlayerAttack(200);
        var ally = NewBot(Near, Side.Ally);
        var prey = NewBot(new Vector3(1, 0, 0), Side.Neutral);
        Swing(attack);
        Assert.Equal(100, Hp(ally));
        // The ally in front takes no damage, while the neutral prey beside it is killed for 9
        // money.
        Assert.Equal(9, Money);
        var enemy = NewBot(new Vector3(-1, 0, 0), Side.Enemie);
        Swing(attack);
        // The enemy is still untouched, so this swing is stopped by a body already in reach.
        Assert.Equal(100, Hp(enemy));
        prey.transform.position = Far;
        Swing(attack);
        // With the prey moved away, the enemy dies and money rises 9 → 25, the same 16 an enemy
        // kill pays in `AttackHitsAfterDelayAndRewardsKill`.
        Assert.Equal(25, Money);
        var boss = NewBot(-Near, Side.Enemie, typeof(BossAbility));
        boss.GetAbility<BossAbility>().AddDeactivator(boss);
        enemy.transform.position = Far;
        Swing(attack);
        // The boss kill raises money from 25 to 74, a reward of 49.
        Assert.Equal(74, Money);
    }

    [Fact]
    public void AttackWithLowEnduranceIsRefused()
    {
        var attack = PlayerAttack(10);
        var enemy = NewBot(Near, Side.Enemie);
        Frame();
        // Endurance 3 is below the 5 a swing costs, so both the direct `Act` and the `Swing` are
        // refused without spending anything.
        Get<Endurance>(attack).Value = 3;
        attack.Act();
        Swing(attack);
        Assert.Equal(100, Hp(enemy));
        Assert.Equal(3, Get<Endurance>(attack).Value);
        Assert.Equal(0, attack.animal.animator.GetTriggerCount("attack"));
    }

    [Fact]
    public void KillRetaggedAsFoodOnlyForNeutralPlayer()
    {
        side = Side.Neutral;
        var attack = PlayerAttack(200);
        var enemy = NewBot(Near, Side.Enemie);
        Swing(attack);
        // A kill by a neutral player retags the body as "food" and makes it the eat ability's
        // current food.
        Assert.Equal("food", enemy.tag);
        Assert.Same(enemy.GetComponent<Food>(), Get<EatAbility>(attack).food);
        var hunter = NewBot(Far, Side.Neutral, typeof(AttackAbility), typeof(MoveAbility));
        var prey = NewBot(Far + Near, Side.Ally);
        SetHp(prey, 5);
        // This bot attack kills the 5-hp prey, but the body keeps its tag because the attacker is
        // a bot, not the player.
        Swing(Get<AttackAbility>(hunter));
        Assert.Equal(0, Hp(prey));
        Assert.NotEqual("food", prey.tag);
    }

    [Fact]
    public void EatRestoresByRatesAndRewards()
    {
        var task = new Task(TaskType.Eat, 3);
        Scene.Missions(task);
        var eat = NewPlayer(typeof(EatAbility), typeof(Health), typeof(Satiety)).GetAbility<EatAbility>();
        SetHp(eat, 50);
        Get<Satiety>(eat).Value = 10;
        Frame();
        // No food is in reach yet, so the eat button starts hidden.
        Assert.False(On(eat.button));
        var food = Scene.Food(Near);
        food.healthRestore = 20;
        food.satietyRestore = 30;
        Frame();
        eat.button.Click();
        Run(0.1f);
        Assert.Equal(food.progress, UIController.Instance.progressBar.fillAmount, 3);
        Run(2);
        // Health goes 50 + 20 = 70 and satiety 10 + 30 = 40. The finished meal pays 5 money,
        // advances the `Eat` task and destroys the food.
        Assert.Equal(70, Get<Health>(eat).Value, 2);
        Assert.Equal(40, Get<Satiety>(eat).Value, 2);
        Assert.Equal(5, Money);
        Assert.Equal(1, task.progress);
        Assert.True(food == null);
        Assert.False(On(eat.button));
    }

    [Fact]
    public void EatInfiniteFoodResetsCorpseGivesOne()
    {
        var eat = NewPlayer(typeof(EatAbility)).GetAbility<EatAbility>();
        Frame();
        eat.Act();
        // With no food in reach, `Act` does not start eating.
        Assert.False(eat.isEating);
        var food = Scene.Food(Near);
        food.infinite = true;
        Frame();
        eat.Act();
        Run(2);
        // Infinite food survives being eaten, and its progress returns to 0.
        Assert.Equal(0, food.progress);
        var corpse = NewBot(Far, Side.Neutral);
        corpse.tag = "food";
        corpse.transform.position = -Near;
        Frame();
        eat.Act();
        Run(2);
        // The infinite meal pays 5 and the tagged corpse behind the player pays 1, for 6 in all.
        // The corpse is destroyed and the eat target falls back to the infinite food.
        Assert.Equal(6, Money);
        Assert.True(corpse == null);
        Assert.Same(food, eat.food);
    }

    [Fact]
    public void DrinkAtWaterAddsTwenty()
    {
        var drink = NewPlayer(typeof(DrinkAbility), typeof(WaterStat)).GetAbility<DrinkAbility>();
        Get<WaterStat>(drink).Value = 50;
        Thing("pond", "Water");
        drink.button.Click();
        // One drink at a Water-layer object raises water from 50 to 70.
        Assert.Equal(70, Get<WaterStat>(drink).Value);
    }

    [Fact]
    public void DrinkOnlyWhileWaterLayerInReach()
    {
        var drink = NewPlayer(typeof(DrinkAbility), typeof(WaterStat)).GetAbility<DrinkAbility>();
        Thing("rock");
        // An object on the Default layer does not enable drinking.
        Assert.False(On(drink.button));
        var pond = Thing("pond", "Water");
        Assert.True(On(drink.button));
        pond.transform.position = Far;
        Frame();
        Assert.False(On(drink.button));
    }

    Player Sleeper()
    {
        // Starts at 40 health so the sleep's full heal to 100 shows.
        var p = NewPlayer(typeof(SleepAbility), typeof(MoveAbility), typeof(Health), typeof(Satiety), typeof(Sleepinness));
        SetHp(p, 40);
        Frame();
        return p;
    }

    static void SleepsAndWakes(Player p)
    {
        var ui = UIController.Instance;
        // One second in, sleep has begun: time is stopped, movement is off, the body is frozen,
        // the screen fades and the main buttons hide.
        Run(1);
        Assert.Equal(0, Time.timeScale);
        Assert.False(On(Get<MoveAbility>(p)));
        Assert.Equal(RigidbodyConstraints.FreezeAll, p.rb.constraints);
        Assert.Equal(1, ui.fade.color.a, 3);
        Assert.False(ui.mainButtons.activeSelf);
        // Seven more seconds end the sleep and restore each of those states.
        Run(7);
        Assert.Equal(1, Time.timeScale);
        Assert.True(On(Get<MoveAbility>(p)));
        Assert.Equal(100, Hp(p));
        Assert.Equal(0, ui.fade.color.a, 3);
        Assert.True(ui.mainButtons.activeSelf);
    }

    [Fact]
    public void SleepAtHome()
    {
        var p = Sleeper();
        Get<Sleepinness>(p).Value = 20;
        Thing("Home");
        Get<SleepAbility>(p).button.Click();
        SleepsAndWakes(p);
        // Sleeping at a Home-tagged object fills sleepiness to 100.
        Assert.Equal(100, Get<Sleepinness>(p).Value);
        Assert.Equal(RigidbodyConstraints.None, p.rb.constraints);
        Assert.True(On(Get<SleepAbility>(p).button));
    }

    [Fact]
    public void StatsFallAndForcedSleepKeepsOffAbilitiesOff()
    {
        var p = Sleeper();
        p.rb.constraints = RigidbodyConstraints.FreezeRotation;
        var satiety = Get<Satiety>(p);
        var sleepiness = Get<Sleepinness>(p);
        satiety.decreaseSpeed = 10;
        Run(1);
        // With a decrease speed of 10 per second, one second takes satiety from 100 to 90.
        Assert.Equal(90, satiety.Value, 1);
        // A stat deactivated by the player itself must stay off even after sleep re-enables
        // abilities.
        satiety.AddDeactivator(p);
        // At 0.25 and 1 per second, sleepiness reaches zero within the first second, which forces
        // the same sleep as in `SleepAtHome`.
        sleepiness.Value = 0.25f;
        sleepiness.decreaseSpeed = 1;
        SleepsAndWakes(p);
        Assert.InRange(sleepiness.Value, 28, 30);
        // The constraints set before sleep are restored afterwards, not reset to None.
        Assert.Equal(RigidbodyConstraints.FreezeRotation, p.rb.constraints);
        Assert.False(On(satiety));
        Assert.Equal(90, satiety.Value, 1);
    }

    [Fact]
    public void HowlRefillsCoolsDownHoldsMove()
    {
        var p = NewPlayer(typeof(HowlAbility), typeof(MoveAbility), typeof(Endurance));
        var howl = Get<HowlAbility>(p);
        howl.level = 2;
        Get<Endurance>(p).Value = 10;
        howl.buttonCoolDown.coolDown = 60;
        Frame();
        Assert.True(On(howl.button));
        howl.button.Click();
        Get<MoveAbility>(p).moveDirection = Vector3.forward;
        // The howl refills endurance from 10 to 100. At level 2 the 60 s cooldown reports a
        // multiplier of 50/60.
        Assert.Equal(100, Get<Endurance>(p).Value);
        Assert.Equal(50f / 60f, howl.buttonCoolDown.CD_multiplier, 4);
        Assert.False(howl.button.interactable);
        Assert.Equal(1, p.animator.GetTriggerCount("howl"));
        Run(2.9f);
        // The move direction set just after the howl has no effect for 2.9 s; movement resumes by
        // 3.4 s.
        Assert.Equal(0, p.transform.position.z, 3);
        Run(0.5f);
        Assert.True(p.transform.position.z > 0.1f);
    }

    [Fact]
    public void UpgradeLevelsTakeEffect()
    {
        var p = NewPlayer(typeof(AttackAbility), typeof(RegenerationAbility), typeof(FatigueAbility),
            typeof(FlightSpeedAbility), typeof(FlightDistanceAbility), typeof(FlightVectorAbility));
        var a = Get<AttackAbility>(p);
        var r = Get<RegenerationAbility>(p);
        var f = Get<FatigueAbility>(p);
        var s = Get<FlightSpeedAbility>(p);
        var d = Get<FlightDistanceAbility>(p);
        var v = Get<FlightVectorAbility>(p);
        // All six tables are {10, 20, 30}, so level 1 reads 20 and level 2 reads 30.
        a.perLevelDamage = r.perLevelRegenerationSpeed = f.perLevelStats = s.perLevelStats = d.perLevelStats = v.perLevelStats = new float[] { 10, 20, 30 };
        p.abilities.ForEach(x => x.level = 1);
        Frame();
        Func<float[]> vals = () => new[] { a.damage, r.regenSpeed, f.currentFatigue, s.currentSpeed, d.currentDistance, v.currentVector };
        Assert.All(vals(), x => Assert.Equal(20, x));
        // A level change takes effect through `UpdateLevel`; the first values were applied during
        // the frame.
        p.abilities.ForEach(x => { x.level = 2; x.UpdateLevel(); });
        Assert.All(vals(), x => Assert.Equal(30, x));
    }

    [Fact]
    public void LevelIgnoredByBotAttackPastTableThrows()
    {
        var bot = NewBot(Vector3.zero, Side.Enemie, typeof(AttackAbility), typeof(FatigueAbility));
        var attack = Get<AttackAbility>(bot);
        var fatigue = Get<FatigueAbility>(bot);
        attack.perLevelDamage = fatigue.perLevelStats = new float[] { 1, 2 };
        attack.level = 1;
        Frame();
        // A bot's attack damage is 10 whatever its level and table.
        Assert.Equal(10, attack.damage);
        fatigue.level = 2;
        // Level 2 indexes past the two-entry table and throws.
        Assert.Throws<IndexOutOfRangeException>(() => fatigue.UpdateLevel());
    }

    Player Regenerating(float satiety)
    {
        var p = NewPlayer(typeof(RegenerationAbility), typeof(Health), typeof(Satiety));
        var regen = Get<RegenerationAbility>(p);
        // Level 1 selects 10 health per second.
        regen.perLevelRegenerationSpeed = new[] { 5f, 10f };
        regen.level = 1;
        Get<Satiety>(p).Value = satiety;
        SetHp(p, 50);
        return p;
    }

    [Fact]
    public void RegenerationWhileFed()
    {
        var p = Regenerating(50);
        // The extra 0.05 s ensures one full second has passed: 50 + 10 = 60.
        Run(1.05f);
        Assert.Equal(60, Hp(p));
    }

    [Fact]
    public void RegenerationStopsAtSatiety01MaxAndDeath()
    {
        var p = Regenerating(0.1f);
        Run(1);
        // At satiety 0.1 regeneration does nothing; at 0.11 it works, and from 99.5 the heal is
        // capped at 100.
        Assert.Equal(50, Hp(p));
        Get<Satiety>(p).Value = 0.11f;
        SetHp(p, 99.5f);
        Run(1);
        Assert.Equal(100, Hp(p));
        SetHp(p, 0);
        Run(1);
        // A dead animal, at 0 health, does not regenerate.
        Assert.Equal(0, Hp(p));
    }

    [Fact]
    public void KeepStatsMaxedForPlayer()
    {
        var p = NewPlayer(typeof(KeepStatsMaxedAbility), typeof(Health), typeof(Satiety), typeof(Endurance), typeof(Sleepinness));
        Get<KeepStatsMaxedAbility>(p).isPlayer = true;
        Frame();
        Stat[] stats = { Get<Health>(p), Get<Satiety>(p), Get<Endurance>(p), Get<Sleepinness>(p) };
        Array.ForEach(stats, x => x.Value = 10);
        Run(0.3f);
        // For a player, every stat set to 10 is back at 100 within 0.3 s.
        Array.ForEach(stats, x => Assert.Equal(100, x.Value));
    }

    [Fact]
    public void KeepStatsMaxedBotOnlyScaledHealth()
    {
        var bot = NewBot(Vector3.zero, Side.Enemie, typeof(KeepStatsMaxedAbility), typeof(Satiety));
        Frame();
        Get<Health>(bot).MaxValueMultiplier = 2;
        SetHp(bot, 10);
        Get<Satiety>(bot).Value = 10;
        Run(0.3f);
        // For a bot only health is refilled, to the multiplied maximum 2 × 100 = 200, while
        // satiety stays at 10.
        Assert.Equal(200, Hp(bot));
        Assert.Equal(10, Get<Satiety>(bot).Value);
    }
}
