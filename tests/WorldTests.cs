/*
 * Exercises world-level systems: item spawning from spawn points, missions and their persistence,
 * balance loaded from CSV sheets, a tap-sequence cheat, and continuing after death. Helpers build
 * a component on an inactive object, fill its fields, then activate it so its startup sees the
 * configuration. Time is then advanced with `EngineHost.Frame` or `Run`. Static settings touched
 * by the tests are reset in `Dispose`, together with the temporary sheet folder. That matters
 * because values such as `GameManager.balanceSheetId` or `BuildSettings.cheats` would otherwise
 * leak into later tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using eslrqLhtkPv4284Nm5090X2391;

public class WorldTests : GameTest, IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "sheets-" + Guid.NewGuid());

    /// <summary>
    /// Re-implements `IDisposable` so this cleanup runs first and then chains to the base
    /// `Dispose`, which deletes the prefs file.
    /// </summary>
    void IDisposable.Dispose()
    {
        BuildSettings.cheats = false;
        GameManager.balanceSheetId = null;
        SheetReader.address = null;
        if (Directory.Exists(dir))
            Directory.Delete(dir, true);
        Dispose();
    }

    /// <summary>
    /// Builds one spawn entry. Its single prefab is tagged "bag", and `points` spawn points are
    /// laid 5 units apart along x at z = 3. A test can then compare spawned positions with point
    /// positions.
    /// </summary>
    static GamePrefabs.GameItem Item(string name, int points, bool all, int count, bool keep, string tag)
    {
        GameObject prefab = EngineHost.Prefab(name);
        prefab.tag = "bag";
        Transform container = Scene.Object(name + "Points").transform;
        for (int i = 0; i < points; i++)
            Scene.Object("point", container, new Vector3(i * 5, 0, 3));
        return new GamePrefabs.GameItem { name = name, tag = tag, items = new[] { prefab }, pointsContainer = container, spawnAll = all, spawnCount = count, keepCount = keep, randomYRotation = false };
    }

    static void Items(params GamePrefabs.GameItem[] items)
    {
        // Kept inactive while `items` is assigned, so the component's startup sees the list when
        // the object is activated.
        GameObject go = Scene.Object("GamePrefabs");
        go.SetActive(false);
        go.AddComponent<GamePrefabs>().items = new List<GamePrefabs.GameItem>(items);
        go.SetActive(true);
        EngineHost.Frame();
    }

    static HashSet<Vector3> Positions(Transform container)
    {
        var set = new HashSet<Vector3>();
        foreach (Transform t in container.Childs())
            set.Add(t.position);
        return set;
    }

    [Fact]
    public void WorldItemsSpawnAtPointsAndKeepCount()
    {
        var apples = Item("apple", 3, true, 0, true, "food");
        var nuts = Item("nut", 4, false, 2, true, "food");
        Items(apples, nuts);
        // `spawnAll` fills every one of the 3 apple points.
        Assert.Equal(Positions(apples.pointsContainer), Positions(apples.container));
        Assert.Equal("food", apples.container.GetChild(0).gameObject.tag);
        // Nuts spawn only `spawnCount` = 2 of their 4 points.
        Assert.Equal(2, Positions(nuts.container).Count);
        Vector3 freed = nuts.container.GetChild(0).position;
        UnityEngine.Object.Destroy(nuts.container.GetChild(0).gameObject);
        EngineHost.Run(0.2f);
        HashSet<Vector3> now = Positions(nuts.container);
        Assert.Equal(2, now.Count);
        // With `keepCount`, a destroyed nut is replaced within 0.2 s at a point other than the
        // freed one.
        Assert.DoesNotContain(freed, now);
        Assert.Equal(3, apples.container.childCount);
        UnityEngine.Object.Destroy(apples.container.GetChild(0).gameObject);
        EngineHost.Run(0.2f);
        // The apples refill their freed point, so the positions again match all points.
        Assert.Equal(Positions(apples.pointsContainer), Positions(apples.container));
    }

    [Fact]
    public void WorldItems_EmptyTagKeepsPrefabTag_NoRespawnWithoutKeepCount()
    {
        var bag = Item("bag", 2, false, 1, false, "");
        Items(bag);
        GameObject spawned = bag.container.GetChild(0).gameObject;
        // An empty tag leaves the prefab's own "bag" tag on the spawned copy.
        Assert.Equal("bag", spawned.tag);
        Assert.Contains(spawned.transform.position, Positions(bag.pointsContainer));
        UnityEngine.Object.Destroy(spawned);
        EngineHost.Run(0.2f);
        // Without `keepCount`, a destroyed item is not replaced.
        Assert.Equal(0, bag.container.childCount);
    }

    // Handlers of missions from earlier worlds stay on the static event.
    static void ClearWinLevel()
    {
        // Sets the event's private static backing field to null through reflection, which drops
        // every handler. The field name must match the event's name.
        typeof(GameEvents).GetField("OnWinLevel", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    static MissionManager Missions(int mode, params Task[][] missions)
    {
        ClearWinLevel();
        // The mode is read from prefs when the manager starts: 1 runs missions and 0 is free play.
        PlayerPrefs.SetInt("MissionsMode", mode);
        GameObject go = Scene.Object("MissionManager");
        go.SetActive(false);
        var manager = go.AddComponent<MissionManager>();
        manager.missionName = Scene.Add<Text>("missionName", go.transform);
        manager.pauseMissionName = Scene.Add<Text>("pauseMissionName", go.transform);
        // Generated tasks can only be `KillBoss`.
        manager.availableTasks = new[] { TaskType.KillBoss };
        foreach (Task[] tasks in missions)
            Scene.Add<Mission>("Mission", go.transform).tasks = new List<Task>(tasks);
        go.SetActive(true);
        return manager;
    }

    static Age NewAge()
    {
        var age = ScriptableObject.CreateInstance<Age>();
        age.abilitiesTypesToDeactivate = new List<string>();
        return age;
    }

    static Player AgedPlayer()
    {
        // Created as a prefab so ages and skin can be set before the instance that takes part in
        // the test is made from it.
        var prefab = Scene.Animal<Player>("Player", Vector3.zero, Animal.Side.Ally, true, typeof(AgeAbility), typeof(CustomizeMaterialAbility), typeof(Health));
        var age = prefab.GetComponentInChildren<AgeAbility>(true);
        age.selected = 0;
        // Three empty ages, so growing moves the player from age 0 to age 1.
        age.ages = new List<Age> { NewAge(), NewAge(), NewAge() };
        var skin = prefab.GetComponentInChildren<CustomizeMaterialAbility>(true);
        skin.selected = 0;
        skin.materials = new[] { new Material("skin") };
        return UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
    }

    [Fact]
    public void EatingAdvancesTask_WinLevelCompletes_TaskGeneratedAfterLast()
    {
        Scene.World();
        ClearWinLevel();
        var missions = Scene.Missions(new Task(TaskType.Eat, 1), new Task(TaskType.KillPeacefulAnimal, 1));
        var player = Scene.Animal<Player>("Player", Vector3.zero, Animal.Side.Ally, false, typeof(EatAbility), typeof(Health), typeof(Satiety));
        Scene.Food(new Vector3(1, 0, 0));
        EngineHost.Run(0.1f);
        // The pause label shows the task name and its progress as done/needed.
        Assert.Equal("Eat\n0/1", missions.pauseMissionName.text);
        player.GetAbility<EatAbility>().button.Click();
        EngineHost.Run(2);
        Assert.Equal(1, missions.currentMission.currentTask);
        // Saves prefs so the reopened scene restores the mission at task 1.
        PlayerPrefs.Save();
        Scene.Open();
        Scene.World();
        ClearWinLevel();
        missions = Scene.Missions(new Task(TaskType.Eat, 1), new Task(TaskType.KillPeacefulAnimal, 1));
        Scene.Animal<Player>("Player", Vector3.zero, Animal.Side.Ally, false);
        EngineHost.Frame();
        Mission mission = missions.currentMission;
        Assert.Equal(1, mission.currentTask);
        Assert.Equal("KillPeacefulAnimal", missions.missionName.text);
        Assert.Equal("KillPeacefulAnimal\n0/1", missions.pauseMissionName.text);
        GameEvents.WinLevel();
        // Winning the level completes the current task and appends a generated third task drawn
        // from the available types.
        Assert.Equal(1, mission.tasks[1].progress);
        Assert.Equal(3, mission.tasks.Count);
        Assert.Equal(2, mission.currentTask);
        Assert.Contains(mission.tasks[2].type, missions.availableTasks);
        Assert.Equal(mission.tasks[2].type + "\n0/1", missions.pauseMissionName.text);
    }

    [Fact]
    public void Missions_AgePicksMission_LaunchNextWraps_ResetAndWrongType()
    {
        var missions = Missions(1, new[] { new Task(TaskType.Eat, 1), new Task(TaskType.Eat, 2) }, new[] { new Task(TaskType.KillPredator, 1) });
        Player player = AgedPlayer();
        EngineHost.Frame();
        // The first `Eat` finishes task 0 and returns true. The second only takes task 1 to 1/2
        // and returns false, as does a type that is not current.
        Assert.True(Mission.Progress(TaskType.Eat));
        Assert.False(Mission.Progress(TaskType.Eat));
        Assert.False(Mission.Progress(TaskType.KillBoss));
        Assert.Equal("Eat\n1/2", missions.pauseMissionName.text);
        // Resets progress to 0 but stays on task 1.
        missions.Reset();
        Assert.Equal(1, missions.currentMission.currentTask);
        Assert.Equal("Eat\n0/2", missions.pauseMissionName.text);
        player.GetAbility<AgeAbility>().Grow();
        EngineHost.Frame();
        // Growing to age 1 switches to the second mission.
        Assert.Same(missions.levels[1], missions.currentMission);
        Assert.Equal("KillPredator", missions.missionName.text);
        missions.currentMission.launchNext = true;
        GameEvents.WinLevel();
        // With `launchNext`, winning the last mission wraps to the first one and saves level 0 and
        // progress 0.
        Assert.Same(missions.levels[0], missions.currentMission);
        Assert.Equal(0, PlayerPrefs.GetInt("currentLevel"));
        Assert.Equal(0, PlayerPrefs.GetInt("Mission_Mission_progress"));

        Scene.Open();
        Missions(1, new Task[0]);
        Scene.Animal<Player>("Player", Vector3.zero, Animal.Side.Ally, false);
        // A fixed seed keeps the generated task repeatable for a mission with no tasks.
        UnityEngine.Random.InitState(14);
        EngineHost.Frame();
        Assert.Single(Mission.Instance.tasks);
    }

    [Fact]
    public void Missions_FreePlayCountsNothing()
    {
        var missions = Missions(0, new[] { new Task(TaskType.Eat, 1) });
        Scene.Animal<Player>("Player", Vector3.zero, Animal.Side.Ally, false, typeof(Health));
        EngineHost.Frame();
        Assert.Equal("Free play", missions.pauseMissionName.text);
        Assert.False(Mission.Progress(TaskType.Eat));
        GameEvents.WinLevel();
        // In free play, progress calls and winning change nothing, and the mission name stays
        // empty.
        Assert.Equal(0, missions.currentMission.tasks[0].progress);
        Assert.Equal("", missions.missionName.text);
    }

    CloudHelper Cloud(string amazon)
    {
        Directory.CreateDirectory(dir);
        // The "ghost" row matches no food prefab; only the "food" row is applied.
        File.WriteAllText(Path.Combine(dir, "s1-Food.csv"), "name,health,satiety,isSpecial\nfood,40,25,1\nghost,1,1,0\n");
        File.WriteAllText(Path.Combine(dir, "s1-ShopParameters.csv"), "name,value\nREWARD,70\nAMAZON," + amazon + "\n");
        File.WriteAllText(Path.Combine(dir, "s1-Rewards.csv"), "name,value\nkill,12\neat,3\n");
        // The reader fills the template with the sheet id and the sheet name, for example "s1" and
        // "Food" → "s1-Food.csv".
        SheetReader.address = Path.Combine(dir, "{0}-{1}.csv");
        var cloud = Scene.Add<CloudHelper>("CloudHelper");
        cloud.loadFoodParameters = true;
        cloud.foodPrefabs = new List<Food> { Scene.Food(Vector3.zero, true) };
        var rewards = Scene.Add<GameRewardsController>("Rewards");
        rewards.loadFromCloud = true;
        // Starts with only `kill` = 9, so loading from the cloud must replace this value and add
        // `eat`.
        rewards.rewards = new List<GameRewardsController.Reward> { new GameRewardsController.Reward("kill", 9) };
        Scene.World();
        return cloud;
    }

    [Fact]
    public void CloudBalanceLoadedAtStart()
    {
        GameManager.balanceSheetId = "s1";
        CloudHelper cloud = Cloud("500");
        EngineHost.Frame();
        Food food = cloud.foodPrefabs[0];
        Assert.Equal(40f, food.healthRestore);
        Assert.Equal(25f, food.satietyRestore);
        Assert.True(food.isSpecial);
        Assert.Equal(70, GameManager.Instance.standartReward);
        // The `AMAZON` row sets the paid version's starting money, and reading it stores
        // `readAmazon` = 1 in prefs.
        Assert.Equal(500, GameManager.Instance.paidVersionStartMoney);
        Assert.Equal(1, PlayerPrefs.GetInt("readAmazon"));
        List<GameRewardsController.Reward> rewards = GameRewardsController.Instance.rewards;
        Assert.Equal(2, rewards.Count);
        Assert.Equal(12, rewards.Find(r => r.name == "kill").value);
        Assert.Equal(3, rewards.Find(r => r.name == "eat").value);
    }

    [Fact]
    public void Cloud_AmazonOnce_NoDuplicates_NothingWithoutSheetId()
    {
        GameManager.balanceSheetId = "s1";
        CloudHelper cloud = Cloud("500");
        EngineHost.Frame();
        File.WriteAllText(Path.Combine(dir, "s1-ShopParameters.csv"), "name,value\nREWARD,80\nAMAZON,900\n");
        cloud.LoadData();
        Assert.Equal(80, GameManager.Instance.standartReward);
        // The second load updates `REWARD` to 80 but leaves the starting money at 500 because
        // `readAmazon` is already set. The rewards list does not grow.
        Assert.Equal(500, GameManager.Instance.paidVersionStartMoney);
        Assert.Equal(2, GameRewardsController.Instance.rewards.Count);
        File.WriteAllText(Path.Combine(dir, "s1-ShopParameters.csv"), "name,value\nREWARD,90\n");
        GameManager.balanceSheetId = "";
        cloud.LoadData();
        GameManager.balanceSheetId = null;
        cloud.LoadData();
        // An empty or null sheet id loads nothing, so the 90 in the rewritten file is never read.
        Assert.Equal(80, GameManager.Instance.standartReward);
    }

    static void Taps(string code)
    {
        foreach (char c in code)
        {
            if (c == '.')
                EngineHost.Run(3.5f);
            else
                Input.Tap(new Vector3(c == 'L' ? 100 : c == 'R' ? 1800 : 960, 500, 0));
            EngineHost.Frame();
        }
    }

    static CheatsFullVersion Cheats(bool buttons)
    {
        // Cheats are enabled before the world is built, so the cheat component starts active.
        BuildSettings.cheats = true;
        Scene.World();
        var cheats = Scene.Add<CheatsFullVersion>("Cheats");
        if (buttons)
        {
            cheats.AddMoneyButton = Scene.Object("addMoney");
            cheats.ClearDataButton = Scene.Object("clearData");
            cheats.AddMoneyButton.SetActive(false);
            cheats.ClearDataButton.SetActive(false);
        }
        EngineHost.Frame();
        return cheats;
    }

    [Fact]
    public void TenAlternatingTapsUnlockCheats()
    {
        CheatsFullVersion cheats = Cheats(true);
        Taps("LRLRLRLRL");
        Assert.False(cheats.AddMoneyButton.activeSelf);
        Taps("R");
        // The tenth alternating tap shows both buttons and adds no money when buttons are present.
        Assert.True(cheats.AddMoneyButton.activeSelf);
        Assert.True(cheats.ClearDataButton.activeSelf);
        Assert.Equal(0, GameManager.Instance.money);
    }

    [Fact]
    public void Cheats_MoneyWithoutButtons_WrongOrLateTapRestarts_OffWhenNotBuilt()
    {
        Cheats(false);
        Taps("LRLRLRLRLR");
        // Without buttons, the ten taps add 10000 money.
        Assert.Equal(10000, GameManager.Instance.money);
        Taps("LRLRLRLRLM");
        // A middle tap ('M') or a 3.5 s pause breaks the sequence, so these taps add nothing.
        Taps("LRLRLRLR.LR");
        Assert.Equal(10000, GameManager.Instance.money);
        Taps("LRLRLRLRLR");
        Assert.Equal(20000, GameManager.Instance.money);
        BuildSettings.cheats = false;
        // With the build flag off, the same sequence does nothing.
        Taps("LRLRLRLRLR");
        Assert.Equal(20000, GameManager.Instance.money);
    }

    Player Dying()
    {
        Scene.World();
        var player = Scene.Animal<Player>("Player", Vector3.zero, Animal.Side.Ally, false, typeof(Health), typeof(MoveAbility));
        EngineHost.Frame();
        // 1000 damage takes health to 0 whatever its maximum.
        player.GetAbility<Health>().ApplyDamage(1000, true, false);
        EngineHost.Frame();
        return player;
    }

    [Fact]
    public void ContinueAfterDeathResurrectsPlayer()
    {
        Player player = Dying();
        var health = player.GetAbility<Health>();
        Assert.Equal(0, health.Value);
        Assert.False(player.GetAbility<MoveAbility>().gameObject.activeSelf);
        CheckContinueButton button = GameManager.Instance.continueButton;
        Assert.True(button.gameObject.activeSelf);
        button.GetComponent<RewardedVideo>().Show();
        // Watching the video restores full health, re-enables movement and hides the button.
        Assert.Equal(health.maxValue, health.Value);
        Assert.True(player.GetAbility<MoveAbility>().gameObject.activeSelf);
        Assert.False(button.gameObject.activeSelf);
        Application.internetReachability = NetworkReachability.NotReachable;
        health.ApplyDamage(1000, true, false);
        EngineHost.Frame();
        // While offline, a second death does not show the button.
        Assert.False(button.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(0, NetworkReachability.ReachableViaLocalAreaNetwork, 1, false)]
    [InlineData(1, NetworkReachability.NotReachable, 1, false)]
    [InlineData(1, NetworkReachability.ReachableViaLocalAreaNetwork, 2, true)]
    public void Continue_HiddenInMenuOrOffline_OnlyRewardType1Resurrects(int scene, NetworkReachability net, int rewardType, bool shown)
    {
        // Scene 0 hides the button, and so does being offline. Reward type 2 leaves it shown, but
        // only type 1 resurrects, so health stays 0 in every case.
        SceneManager.activeSceneIndex = scene;
        Application.internetReachability = net;
        Player player = Dying();
        RewardedVideo video = GameManager.Instance.continueButton.GetComponent<RewardedVideo>();
        Assert.Equal(shown, video.gameObject.activeSelf);
        video.rewardType = rewardType;
        video.Show();
        Assert.Equal(0, player.GetAbility<Health>().Value);
    }
}
