/*
 * Runs a short demo of the game. Main opens a fresh scene and uses Scene to build the managers,
 * one food item, a two-task mission, the player and two bots. It then alternates EngineHost.Run(1)
 * with a printed status line. Bot gives both bots the same four core abilities, followed by their
 * own behaviour types.
 */
using System;
using System.Globalization;
using UnityEngine;
using eslrqLhtkPv4284Nm5090X2391;

/// <summary>
/// Starts the game: does the engine's part. It builds a small scene in code with the game's own
/// classes, runs the frame loop for the given seconds of game time (30 by default) and prints what
/// the game holds once a second.
/// </summary>
public static class Example
{
    public static void Main(string[] args)
    {
        // The optional first argument is parsed with the invariant culture, so "12.5" reads the
        // same on every machine; without an argument the run lasts 30.
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 30;
        Scene.Open();
        Scene.World(new Vector3(-8, 0, 6), new Vector3(8, 0, 8), new Vector3(6, 0, -8), new Vector3(-6, 0, -6));
        Scene.Food(new Vector3(3, 0, 3));

        var missions = Scene.Missions(new Task(TaskType.Eat, 1), new Task(TaskType.KillPeacefulAnimal, 1));

        var player = Scene.Animal<Player>("Player", Vector3.zero, Animal.Side.Ally, false,
            typeof(MoveAbility), typeof(AttackAbility), typeof(EatAbility), typeof(Health), typeof(Satiety), typeof(Endurance));
        player.GetAbility<MoveAbility>().refreshTime = 0.02f;
        player.GetAbility<AttackAbility>().perLevelDamage = new float[] { 10 };
        player.GetAbility<Satiety>().decreaseSpeed = 1;

        var deer = Bot("Deer", new Vector3(-5, 0, 5), Animal.Side.Neutral, typeof(PeacefulAbility));
        var wolf = Bot("Wolf", new Vector3(12, 0, -12), Animal.Side.Enemie, typeof(PeacefulAbility), typeof(AgressiveAbility));
        wolf.GetAbility<AgressiveAbility>().agressiveRadius = 8;
        wolf.GetAbility<AgressiveAbility>().refreshTime = 0.5f;

        // The int counter is compared with a float, so 2.5 runs two iterations and 0 or a negative
        // value runs none.
        for (int second = 1; second <= seconds; second++)
        {
            EngineHost.Run(1);
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
                "{0,3}s player {1} health {2:0} satiety {3:0} money {4} | deer {5} | wolf {6} | {7}",
                second, player.transform.position, player.GetAbility<Health>().Value, player.GetAbility<Satiety>().Value,
                GameManager.Instance.money, deer.transform.position, wolf.transform.position, missions.missionName.text));
        }
    }

    static Bot Bot(string name, Vector3 position, Animal.Side side, params Type[] behaviour)
    {
        // The four shared abilities fill indexes 0 to 3, and the behaviour types follow from index
        // 4; two behaviour types give an array of 6.
        var types = new Type[behaviour.Length + 4];
        types[0] = typeof(PathFindAbility);
        types[1] = typeof(MoveAbility);
        types[2] = typeof(AttackAbility);
        types[3] = typeof(Health);
        behaviour.CopyTo(types, 4);
        var bot = Scene.Animal<Bot>(name, position, side, false, types);
        bot.GetAbility<MoveAbility>().refreshTime = 0.02f;
        // Every bot needs PeacefulAbility among its behaviour types, since GetAbility returns null
        // when no ability of that type exists.
        bot.GetAbility<PeacefulAbility>().refreshTime = 4;
        return bot;
    }
}
