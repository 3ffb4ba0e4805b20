/*
 * Tests of the player's family features: grabbing and carrying food, flight, recruiting allies,
 * breeding and raising children, age stages and skins. Creatures come from Make, which configures
 * an Animal as a prefab and returns a clone of it. Family builds the world, optional mission
 * tasks, the GamePrefabs entries used to spawn children and allies, and a tuned player. Recruit
 * and Breed chain together: Breed recruits a female, places a Home collider and presses the
 * make-child button. Persistence is checked by calling Scene.Open, building a fresh Family and
 * inspecting the restored allies and PlayerPrefs counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using eslrqLhtkPv4284Nm5090X2391;
using Object = UnityEngine.Object;

public class FamilyTests : GameTest
{
    /// <summary>
    /// The first five types (move, health, path, peaceful, ally) are taken with [..5] for beasts
    /// and the ally prefab. Only the child prefab gets the full array, which includes ChildAbility.
    /// </summary>
    static readonly Type[] BotTypes = { typeof(MoveAbility), typeof(Health), typeof(PathFindAbility), typeof(PeacefulAbility), typeof(AllyAbility), typeof(ChildAbility) };

    /// <summary>
    /// Setup runs on the prefab before Instantiate, so the returned clone carries the
    /// configuration. The setup lambdas use GetComponentInChildren(true), which also finds
    /// components on inactive objects.
    /// </summary>
    static T Make<T>(Action<T> setup, params Type[] types) where T : Animal
    {
        T prefab = Scene.Animal<T>(typeof(T).Name, Vector3.zero, Animal.Side.Ally, true, types);
        setup(prefab);
        return Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
    }

    /// <summary>
    /// The abilities to switch off at an age are given as type-name strings, such as
    /// "AttackAbility".
    /// </summary>
    static Age NewAge(float scale, float stats, params string[] off)
    {
        Age age = ScriptableObject.CreateInstance<Age>();
        age.scale = scale;
        age.statsMultiplier = stats;
        age.abilitiesTypesToDeactivate = new List<string>(off);
        return age;
    }

    static Bot Beast(string name, Vector3 at, Animal.Side side = Animal.Side.Ally)
    {
        return Scene.Animal<Bot>(name, at, side, false, BotTypes[..5]);
    }

    /// <summary>
    /// The tag equals the name, so callers get "Home", "rock" or "ground" tags. The Ground layer is
    /// assigned separately where needed.
    /// </summary>
    static GameObject Solid(string name, Vector3 at)
    {
        GameObject go = Scene.Object(name, null, at);
        go.AddComponent<SphereCollider>();
        go.tag = name;
        return go;
    }

    // The player with the family abilities; default ages {adult, young, adult}.
    static Player Family(List<Age> ages = null, int age = 0, params Task[] tasks)
    {
        Scene.World();
        // Missions are only created when tasks are given, so Mission.Instance is used only by
        // tests that pass tasks.
        if (tasks.Length > 0)
            Scene.Missions(tasks);
        GamePrefabs prefabs = GamePrefabs.Instance;
        // One particle prefab serves for both making a child and a child growing up.
        prefabs.makeChildParticles = prefabs.childGrowUpParticles = EngineHost.Prefab("fx");
        // The child prefab is tagged "ally" and is the only spawn template with ChildAbility.
        prefabs.childBot = Scene.Animal<Bot>("child", Vector3.zero, Animal.Side.Ally, true, BotTypes).gameObject;
        prefabs.childBot.tag = "ally";
        prefabs.allys = new[] { Scene.Animal<Bot>("ally", Vector3.zero, Animal.Side.Ally, true, BotTypes[..5]).gameObject };
        Age adult = NewAge(1, 1);
        return Make<Player>(p =>
        {
            AgeAbility ageAbility = p.GetComponentInChildren<AgeAbility>(true);
            // In the default list, the same adult instance sits at indexes 0 and 2 around a young
            // stage at 0.5. The age index picks the starting stage.
            ageAbility.ages = ages ?? new List<Age> { adult, NewAge(0.5f, 0.5f), adult };
            ageAbility.selected = age;
            CustomizeMaterialAbility skin = p.GetComponentInChildren<CustomizeMaterialAbility>(true);
            skin.materials = new[] { new Material("fur") };
            skin.selected = 0;
            p.GetComponentInChildren<MakeChildAbility>(true).childGrowidgTime = 20;
            p.GetComponentInChildren<AttackAbility>(true).perLevelDamage = new[] { 10f };
            p.GetComponentInChildren<GrabAbility>(true).feedSprite = new Sprite("feed");
            // The body renderer has two material slots, which lets the skin and age tests check
            // slot 0 and slot 1 separately.
            Scene.Add<Renderer>("body", p.transform).sharedMaterials = new Material[2];
        }, typeof(MoveAbility), typeof(Health), typeof(AttackAbility), typeof(EatAbility), typeof(GrabAbility), typeof(GetAllysAbility),
           typeof(SleepAbility), typeof(MakeChildAbility), typeof(AgeAbility), typeof(CustomizeMaterialAbility));
    }

    /// <summary>
    /// A Food marked as a bag with a Rigidbody lets the grab tests check the kinematic and gravity
    /// flags as it is picked up and dropped.
    /// </summary>
    static Food Bag(Vector3 at)
    {
        Food bag = Scene.Food(at);
        bag.isBag = true;
        bag.gameObject.AddComponent<Rigidbody>();
        return bag;
    }

    /// <summary>
    /// One frame passes between spawning the female 1.5 units away and acting, so that the recruit
    /// ability can see her.
    /// </summary>
    static Bot Recruit(Player player)
    {
        Bot female = Beast("female", new Vector3(1.5f, 0, 0));
        EngineHost.Frame();
        player.GetAbility<GetAllysAbility>().Act();
        return female;
    }

    /// <summary>
    /// The Home collider goes 1.5 units along z, and a frame passes so that the sleep button
    /// appears before make-child is pressed.
    /// </summary>
    static GameObject Breed(Player player, out Bot female)
    {
        female = Recruit(player);
        GameObject home = Solid("Home", new Vector3(0, 0, 1.5f));
        EngineHost.Frame();
        Assert.True(player.GetAbility<SleepAbility>().button.gameObject.activeSelf);
        player.GetAbility<MakeChildAbility>().button.Click();
        return home;
    }

    /// <summary>
    /// Two foods sit at x = 1 and x = -1. Two clicks a second apart start the grab. The first food
    /// is moved away before the bag appears.
    /// </summary>
    [Fact]
    public void GrabMakesBagCarriesAndDrops()
    {
        Player player = Family();
        GrabAbility grab = player.GetAbility<GrabAbility>();
        Food food = Scene.Food(new Vector3(1, 0, 0));
        EngineHost.Frame();
        Food other = Scene.Food(new Vector3(-1, 0, 0));
        EngineHost.Frame();
        Assert.True(player.GetAbility<EatAbility>().button.gameObject.activeSelf);
        grab.button.Click();
        EngineHost.Run(1);
        grab.button.Click();
        food.transform.position = new Vector3(50, 0, 0);
        // At 2.9 seconds the mouth is still empty, and by 3.1 seconds it holds a kinematic bag
        // parented to the mouth.
        EngineHost.Run(2.9f);
        Assert.Null(grab.foodInMouth);
        EngineHost.Run(0.2f);
        Food bag = grab.foodInMouth;
        Assert.True(bag.isBag);
        Assert.Same(grab.mouth, bag.transform.parent);
        Rigidbody rb = bag.GetComponent<Rigidbody>();
        Assert.True(rb.isKinematic);
        // The grabbed food is parked at y = 999, while the other food stays at x = -1.
        Assert.Equal(999f, food.transform.position.y);
        Assert.Equal(-1f, other.transform.position.x);
        // A second Act drops the bag: it loses its parent, stops being kinematic and uses gravity.
        grab.Act();
        Assert.Null(bag.transform.parent);
        Assert.False(rb.isKinematic);
        Assert.True(rb.useGravity);
    }

    /// <summary>
    /// While a deactivator is registered, the fly button is hidden and Activate leaves gravity on.
    /// Removing the deactivator lets the take-off go ahead, with an upward velocity above 10.
    /// </summary>
    [Fact]
    public void FlyTakesOffThrustsAndLandsOverGround()
    {
        Scene.World();
        Player player = Make<Player>(p =>
        {
            p.GetComponentInChildren<FlightSpeedAbility>(true).perLevelStats = new[] { 0.2f };
            p.GetComponentInChildren<FlyAbility>(true).abilitiesToDeactivate = new List<Ability>();
        }, typeof(MoveAbility), typeof(FlyAbility), typeof(Endurance), typeof(FlightSpeedAbility), typeof(Health));
        EngineHost.Frame();
        FlyAbility fly = player.GetAbility<FlyAbility>();
        MoveAbility move = player.GetAbility<MoveAbility>();
        fly.AddDeactivator(player);
        Assert.False(fly.flyButton.activeSelf);
        fly.Activate();
        Assert.True(player.rb.useGravity);
        fly.RemoveDeactivator(player);
        Assert.False(player.rb.useGravity);
        Assert.True(player.rb.velocity.y > 10);
        Assert.False(move.gameObject.activeSelf);
        // Thrusting up for a second drains endurance below 100.
        fly.Up(true);
        EngineHost.Run(1);
        Assert.True(player.GetAbility<Endurance>().Value < 100);
        // A plain collider under the player does not show the land button. Only one on the Ground
        // layer does.
        Solid("rock", player.transform.position);
        EngineHost.Frame();
        Assert.False(fly.landButton.activeSelf);
        Solid("ground", player.transform.position).layer = LayerMask.NameToLayer("Ground");
        EngineHost.Frame();
        Assert.True(fly.landButton.activeSelf);
        fly.Deactivate();
        Assert.True(player.rb.useGravity);
        Assert.True(move.gameObject.activeSelf);
    }

    /// <summary>
    /// Recruiting completes the FindFemale task, so currentTask moves to 1. After reopening the
    /// scene, exactly one ally is restored and flagged as an ally.
    /// </summary>
    [Fact]
    public void RecruitFollowsIsSavedAndRespawned()
    {
        Player player = Family(null, 0, new Task(TaskType.FindFemale, 1), new Task(TaskType.Eat, 9));
        Bot female = Beast("female", new Vector3(1.5f, 0, 0));
        EngineHost.Frame();
        player.GetAbility<GetAllysAbility>().button.Click();
        Assert.True(female.GetAbility<AllyAbility>().isAlly);
        Assert.Same(player.transform, female.GetAbility<PathFindAbility>().target);
        Assert.Equal(1, Mission.Instance.currentTask);

        Scene.Open();
        player = Family();
        EngineHost.Frame();
        Assert.True(Assert.Single(player.GetAbility<GetAllysAbility>().allies).isAlly);
    }

    /// <summary>
    /// Breeding follows the task chain from MoveFemaleToHome to GetChildToAGroup, with currentTask
    /// going from 2 to 3 to 4 as the children hatch, grow and join.
    /// </summary>
    [Fact]
    public void BreedGrowsFirstChildAndSavesIt()
    {
        Player player = Family(null, 0, new Task(TaskType.MoveFemaleToHome, 1), new Task(TaskType.MakeAChild, 1),
            new Task(TaskType.GrowAChild, 1), new Task(TaskType.GetChildToAGroup, 1), new Task(TaskType.Eat, 9));
        MakeChildAbility make = player.GetAbility<MakeChildAbility>();
        GameObject home = Breed(player, out Bot female);
        // The female should have been placed at the home's z of 1.5.
        Assert.Equal(home.transform.position.z, female.transform.position.z);
        EngineHost.Run(6.5f);
        // After 6.5 seconds there are two children, and the first one is linked to the female.
        ChildAbility[] kids = Object.FindObjectsOfType<ChildAbility>();
        Assert.Equal(2, kids.Length);
        Assert.Same(female, kids[0].parentFemale);
        Assert.Equal(2, Mission.Instance.currentTask);
        Animal first = kids[0].animal, second = kids[1].animal;
        GrabAbility grab = player.GetAbility<GrabAbility>();
        // The first Act grabs the bag and switches the button sprite to "feed". The second Act
        // feeds the children, leaving the timer bar between 0.4 and 0.5.
        Bag(new Vector3(1, 0, 0));
        EngineHost.Frame();
        grab.Act();
        EngineHost.Frame();
        Assert.Equal("feed", grab.buttonImage.sprite.name);
        grab.Act();
        EngineHost.Frame();
        Assert.InRange(make.childsTimerBar.fillAmount, 0.4f, 0.5f);
        // Ten seconds later the timer is gone: the fed child has grown to 1.5 scale and the other
        // has starved. The female is destroyed, which the overloaded UnityEngine.Object comparison
        // reports as equal to null. Money is 50 and grownChildsCount is 1.
        EngineHost.Run(10);
        Assert.False(make.childsTimerBar.gameObject.activeSelf);
        Assert.Equal(1.5f, first.transform.localScale.x);
        Assert.Equal(0f, second.GetAbility<Health>().Value);
        Assert.True(female == null);
        Assert.Equal(50, GameManager.Instance.money);
        Assert.Equal(1, PlayerPrefs.GetInt("grownChildsCount"));
        Assert.Equal(3, Mission.Instance.currentTask);

        // Moving the child out of range and back, with a frame each time, makes it a fresh recruit
        // candidate. Recruiting it resets grownChildsCount to 0.
        first.transform.position = new Vector3(50, 0, 0);
        EngineHost.Frame();
        first.transform.position = new Vector3(1, 0, 0);
        EngineHost.Frame();
        player.GetAbility<GetAllysAbility>().Act();
        Assert.True(first.GetAbility<AllyAbility>().isAlly);
        Assert.Equal(4, Mission.Instance.currentTask);
        Assert.Equal(0, PlayerPrefs.GetInt("grownChildsCount"));

        // After a reload, the single ally is the grown child. It is at 1.5 scale, has a speed
        // multiplier of 1 and follows the player.
        Scene.Open();
        player = Family();
        EngineHost.Frame();
        GetAllysAbility get = player.GetAbility<GetAllysAbility>();
        AllyAbility child = Assert.Single(get.allies);
        Assert.True(child.isAlly && child.active && child.GetAbility<ChildAbility>() != null);
        Assert.Equal(1.5f, child.animal.transform.localScale.x);
        Assert.Equal(1f, child.GetAbility<MoveAbility>().speedMultiplyer);
        Assert.Same(player.transform, child.GetAbility<PathFindAbility>().target);
        // Loading one more grown child and raising the recruit level to 1 allows a second ally.
        PlayerPrefs.SetInt("grownChildsCount", 1);
        player.GetAbility<MakeChildAbility>().LoadGrownsChilds();
        get.level = 1;
        EngineHost.Frame();
        get.Act();
        player.GetAbility<MakeChildAbility>().Act();
        Assert.Equal(2, get.allies.Count);
    }

    /// <summary>
    /// The ages are baby (0.5, no attack), young (0.8, no attack or move) and adult (1.2 scale, 1.5
    /// stats). The player starts at index 1.
    /// </summary>
    [Fact]
    public void GrowAppliesNextAgeAndWraps()
    {
        var ages = new List<Age> { NewAge(0.5f, 0.5f, "AttackAbility"), NewAge(0.8f, 0.8f, "AttackAbility", "MoveAbility"), NewAge(1.2f, 1.5f) };
        ages[0].uniqueOverrideSkin = new Material("baby");
        Player player = Family(ages, 1, new Task(TaskType.GrowToAdult, 1), new Task(TaskType.Eat, 9));
        AgeAbility age = player.GetAbility<AgeAbility>();
        AttackAbility attack = player.GetAbility<AttackAbility>();
        MoveAbility move = player.GetAbility<MoveAbility>();
        var rig = Scene.Add<CameraRigAgeScaler>("rig");
        rig.ageAbility = age;
        EngineHost.Frame();
        // Index 1 moves to 2. Both abilities come back, the multipliers become 1.5, max health
        // becomes 150 and the GrowToAdult task progresses.
        age.Grow();
        Assert.Equal(1.2f, player.transform.localScale.x, 3);
        Assert.Equal(1.2f, rig.transform.localScale.x, 3);
        Assert.True(attack.active && move.active);
        Assert.Equal(1.5f, attack.damageMultiplier);
        Assert.Equal(1.5f, move.speedMultiplyer);
        Assert.Equal(150f, player.GetAbility<Health>().maxValue);
        Assert.Equal(1, Mission.Instance.tasks[0].progress);
        // Growing past the last age wraps to index 0. This applies the baby scale, switches attack
        // off and puts the baby skin in slot 1.
        age.Grow();
        Assert.Equal(0.5f, player.transform.localScale.x, 3);
        Assert.False(attack.active);
        Assert.Same(ages[0].uniqueOverrideSkin, player.GetComponentInChildren<Renderer>().sharedMaterials[1]);
        // Index 0 moves to 1, and the young stage switches off both attack and move.
        age.Grow();
        Assert.False(attack.active || move.active);
    }

    /// <summary>
    /// With three materials and a renderer with two slots, slot 0 starts as the selected skin and
    /// SetCustom(1) fills every slot with b. SetCustom(3) leaves a in slot 1.
    /// </summary>
    [Fact]
    public void SkinSetsEveryRendererSlot()
    {
        Material[] mats = { new Material("a"), new Material("b"), new Material("c") };
        Bot bot = Make<Bot>(b =>
        {
            b.GetComponentInChildren<CustomizeMaterialAbility>(true).materials = mats;
            Scene.Add<Renderer>("body", b.transform).sharedMaterials = new Material[2];
            }, typeof(CustomizeMaterialAbility));
        EngineHost.Frame();
        CustomizeMaterialAbility skin = bot.GetAbility<CustomizeMaterialAbility>();
        Assert.Same(mats[skin.selected], bot.GetComponentInChildren<Renderer>().sharedMaterials[0]);
        skin.SetCustom(1);
        Assert.All(bot.GetComponentInChildren<Renderer>().sharedMaterials, m => Assert.Same(mats[1], m));
        skin.SetCustom(3);
        Assert.Same(mats[0], bot.GetComponentInChildren<Renderer>().sharedMaterials[1]);
    }

    /// <summary>
    /// Food of size 2 keeps the grab button's object inactive, and Act then leaves the mouth empty.
    /// </summary>
    [Fact]
    public void Grab_RefusesFoodBiggerThanAnimal()
    {
        Player player = Family();
        GrabAbility grab = player.GetAbility<GrabAbility>();
        Scene.Food(new Vector3(1, 0, 0)).size = 2;
        EngineHost.Frame();
        Assert.False(grab.gameObject.activeSelf);
        grab.Act();
        Assert.Null(grab.foodInMouth);
    }

    /// <summary>
    /// An enemy beast 1.5 units away does not show the recruit button. With one ally already at
    /// level 0, a second candidate is refused with the upgrade message. At level 1 it is accepted
    /// and alliesCount becomes 2.
    /// </summary>
    [Fact]
    public void Recruit_CapAndCandidates()
    {
        Player player = Family();
        GetAllysAbility get = player.GetAbility<GetAllysAbility>();
        Beast("wolf", new Vector3(-1.5f, 0, 0), Animal.Side.Enemie);
        EngineHost.Frame();
        Assert.False(get.gameObject.activeSelf);
        Recruit(player);
        Bot b = Beast("second", new Vector3(0, 0, 1.5f));
        EngineHost.Frame();
        get.Act();
        Assert.False(b.GetAbility<AllyAbility>().isAlly);
        Assert.Equal("Upgrade your group ability in shop to get more animals!", GameManager.Instance.infoText.text);
        get.level = 1;
        get.Act();
        Assert.True(b.GetAbility<AllyAbility>().isAlly);
        Assert.Equal(2, PlayerPrefs.GetInt("alliesCount"));
    }

    /// <summary>
    /// A Home alone does not show make-child. Acting right after recruiting gives no child within 7
    /// seconds. After growing to the young stage, re-entering the Home still leaves the button
    /// hidden.
    /// </summary>
    [Fact]
    public void Breed_RefusedWithoutFemaleHomeOrAdultAge()
    {
        Player player = Family();
        MakeChildAbility make = player.GetAbility<MakeChildAbility>();
        GameObject home = Solid("Home", new Vector3(0, 0, 1.5f));
        EngineHost.Frame();
        Assert.False(make.gameObject.activeSelf);
        Recruit(player);
        make.Act();
        EngineHost.Run(7);
        Assert.Empty(Object.FindObjectsOfType<ChildAbility>());
        player.GetAbility<AgeAbility>().Grow();
        home.transform.position = new Vector3(0, 0, 50);
        EngineHost.Frame();
        home.transform.position = new Vector3(0, 0, 1.5f);
        EngineHost.Frame();
        Assert.False(make.gameObject.activeSelf);
    }

    /// <summary>
    /// AllDie destroys the female, starves both children, shows the starvation message and hides
    /// the timer and button.
    /// </summary>
    [Fact]
    public void Breed_AllDieThenLoadGrownChildAndRestart()
    {
        Player player = Family(null, 0, new Task(TaskType.Eat, 9));
        MakeChildAbility make = player.GetAbility<MakeChildAbility>();
        Breed(player, out Bot female);
        EngineHost.Run(6.5f);
        Animal[] kids = Array.ConvertAll(Object.FindObjectsOfType<ChildAbility>(), k => k.animal);
        make.AllDie();
        EngineHost.Frame();
        Assert.True(female == null);
        Assert.All(kids, k => Assert.Equal(0f, k.GetAbility<Health>().Value));
        Assert.Equal("All your childs starved to death", GameManager.Instance.infoText.text);
        Assert.False(make.childsTimerBar.gameObject.activeSelf);
        Assert.False(make.gameObject.activeSelf);
        PlayerPrefs.SetInt("grownChildsCount", 1);
        make.LoadGrownsChilds();
        // Index 2 assumes that FindObjectsOfType lists the loaded grown child third. It should
        // appear at 1.5 scale with x = 2.
        Bot grown = Object.FindObjectsOfType<Bot>()[2];
        Assert.Equal(1.5f, grown.transform.localScale.x);
        Assert.Equal(2f, grown.transform.position.x);
        // A second AllDie leaves the grown child at 100 health, and Restart clears
        // grownChildsCount.
        make.AllDie();
        Assert.Equal(100f, grown.GetAbility<Health>().Value);
        make.Restart();
        Assert.Equal(0, PlayerPrefs.GetInt("grownChildsCount"));
    }
}
