using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using eslrqLhtkPv4284Nm5090X2391;

/// <summary>
/// Builds objects the way the game's scene holds them: an animal is a root with its body (rigidbody,
/// collider, animator, audio), its reach (a PlayerTriggerCollider) and each ability on a child
/// object, the trigger and UI fields wired as in the scene. Used by the example and the tests.
/// </summary>
public static class Scene
{
    /// <summary>
    /// A fresh world in a game scene (not the menu, scene 0).
    /// </summary>
    public static void Open(int seed = 1)
    {
        EngineHost.Reset(seed);
        SceneManager.activeSceneIndex = 1;
    }

    public static GameObject Object(string name, Transform parent = null, Vector3 position = default(Vector3))
    {
        var go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent);
        go.transform.localPosition = position;
        return go;
    }

    public static T Add<T>(string name, Transform parent = null) where T : Component
    {
        return Object(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// An animal with the given abilities. Active abilities and a fly ability start inactive, as the
    /// scene holds them; the player's active abilities get their buttons. A prefab is held out of
    /// the scene, for Instantiate.
    /// </summary>
    public static T Animal<T>(string name, Vector3 position, Animal.Side side, bool prefab, params Type[] abilityTypes) where T : Animal
    {
        GameObject root = prefab ? EngineHost.Prefab(name) : new GameObject(name);
        root.SetActive(false);
        root.transform.position = position;
        T animal = root.AddComponent<T>();
        animal.side = side;
        animal.rb = root.AddComponent<Rigidbody>();
        root.AddComponent<SphereCollider>().radius = 0.5f;
        animal.audioSource = root.AddComponent<AudioSource>();
        animal.animator = Add<Animator>("model", root.transform);
        var trigger = Add<PlayerTriggerCollider>("trigger", root.transform);
        trigger.gameObject.layer = LayerMask.NameToLayer("TriggerCollider");
        var reach = trigger.gameObject.AddComponent<SphereCollider>();
        reach.isTrigger = true;
        reach.radius = 2;
        foreach (Type type in abilityTypes)
        {
            var ability = (Ability)Object(type.Name, root.transform).AddComponent(type);
            Wire(ability, trigger, typeof(T) == typeof(Player));
            if (ability is ActiveAbility || ability is FlyAbility)
                ability.gameObject.SetActive(false);
        }
        root.SetActive(true);
        return animal;
    }

    static void Wire(Ability ability, PlayerTriggerCollider trigger, bool player)
    {
        foreach (FieldInfo field in ability.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (field.FieldType == typeof(PlayerTriggerCollider))
                field.SetValue(ability, trigger);
            else if (player && field.FieldType == typeof(StatBar))
                field.SetValue(ability, Add<StatBar>(field.Name, ability.transform));
            else if (player && field.FieldType == typeof(Image))
                field.SetValue(ability, Add<Image>(field.Name, ability.transform));
            else if (player && field.FieldType == typeof(GameObject))
                field.SetValue(ability, Object(field.Name, ability.transform));
        }
        if (ability is GrabAbility)
            ((GrabAbility)ability).mouth = Object("mouth", ability.animal.transform).transform;
        var active = ability as ActiveAbility;
        if (player && active != null)
        {
            active.button = Add<Button>(ability.GetType().Name + "Button");
            active.buttonCoolDown = active.button.gameObject.AddComponent<ButtonCoolDown>();
            active.buttonCoolDown.button = active.button;
            active.buttonCoolDown.coolDown = 0;
        }
    }

    /// <summary>
    /// The game's managers: GameManager with its info line and continue button, UIController with
    /// its bar, fade and main buttons, BotManager with waypoints, and GamePrefabs holding a food bag.
    /// </summary>
    public static void World(params Vector3[] wayPoints)
    {
        var game = Add<GameManager>("GameManager");
        game.infoText = Add<Text>("info", game.transform);
        game.mapMarksContainer = Object("mapMarks").transform;
        game.continueButton = Add<CheckContinueButton>("continue", game.transform);
        game.continueButton.gameObject.AddComponent<RewardedVideo>().rewardType = 1;
        game.continueButton.gameObject.SetActive(false);

        var ui = Add<UIController>("UI");
        ui.progressBar = Add<Image>("progressBar", ui.transform);
        ui.progressIcon = Add<Image>("progressIcon", ui.transform);
        ui.fade = Add<Image>("fade", ui.transform);
        ui.fade.color = new Color(0, 0, 0, 0);
        ui.mainButtons = Object("mainButtons", ui.transform);

        var bots = Add<BotManager>("BotManager");
        bots.wayPoints = new Transform[wayPoints.Length];
        for (int i = 0; i < wayPoints.Length; i++)
            bots.wayPoints[i] = Object("wayPoint" + i, bots.transform, wayPoints[i]).transform;

        GameObject prefabs = Object("GamePrefabs");
        prefabs.SetActive(false);
        var gamePrefabs = prefabs.AddComponent<GamePrefabs>();
        gamePrefabs.items = new List<GamePrefabs.GameItem>();
        GameObject bag = EngineHost.Prefab("FoodBag");
        bag.tag = "food";
        bag.AddComponent<Food>().size = 0.5f;
        bag.AddComponent<SphereCollider>().radius = 0.3f;
        gamePrefabs.FoodBag = bag;
        prefabs.SetActive(true);
    }

    /// <summary>
    /// A food item of the world: a tagged object with a collider.
    /// </summary>
    public static Food Food(Vector3 position, bool prefab = false)
    {
        GameObject go = prefab ? EngineHost.Prefab("food") : Object("food", null, position);
        go.tag = "food";
        go.AddComponent<SphereCollider>().radius = 0.3f;
        var food = go.AddComponent<Food>();
        food.size = 0.5f;
        return food;
    }

    /// <summary>
    /// The MissionManager with one mission of the given tasks, in mission mode.
    /// </summary>
    public static MissionManager Missions(params Task[] tasks)
    {
        PlayerPrefs.SetInt("MissionsMode", 1);
        GameObject go = Object("MissionManager");
        go.SetActive(false);
        var missions = go.AddComponent<MissionManager>();
        missions.missionName = Add<Text>("missionName", go.transform);
        missions.pauseMissionName = Add<Text>("pauseMissionName", go.transform);
        missions.availableTasks = new[] { TaskType.Eat, TaskType.KillPeacefulAnimal };
        Add<Mission>("Mission", go.transform).tasks = new List<Task>(tasks);
        go.SetActive(true);
        return missions;
    }
}
