/*
 * Runs the player's breeding cycle. Entering a Home trigger while an eligible adult ally is in the
 * group arms the ability. Act then picks a female, and a coroutine plays the mating sequence and
 * spawns children with a growth countdown. When the countdown ends, AllGrowUp keeps one child as
 * grown and removes the rest; Fed shortens the countdown, and AllDie wipes the litter and resets
 * missions. The childs list holds the current litter and grownChilds holds grown children with
 * their positions. The counts are kept in the PlayerPrefs keys childsCount and grownChildsCount,
 * and AbilityStart rebuilds pending children from the saved count and grows them at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MakeChildAbility : ActiveAbility {
    public PlayerTriggerCollider triggerCollider;
    public GameObject effectCamera;

    public StatBar childsTimerBar;

    GetAllysAbility getAllysAbility;
    MoveAbility moveAbility;
    Transform home;
    AgeAbility ageAbility;

    /// <summary>
    /// Children of the current litter; AllGrowUp, StartGrowUp and AllDie each empty it.
    /// </summary>
    List<ChildAbility> childs;
    /// <summary>
    /// Grown children with their positions; the order here sets the grownChild_ index of each saved
    /// position.
    /// </summary>
    List<GrownChild> grownChilds;
    /// <summary>
    /// Saved under childsCount; it rises with each birth and falls by one when a child is recorded
    /// as grown.
    /// </summary>
    public int childsCount;

    /// <summary>
    /// Female of the latest birth, set once the mating sequence ends.
    /// </summary>
    AllyAbility rememberedFemale;

    public int childsPerBirth = 1;

    public float childGrowidgTime = 200f;
    /// <summary>
    /// Seconds left in the growth countdown; it is set from childGrowidgTime at birth and lowered
    /// by frame time and by Fed.
    /// </summary>
    float growingTime;

    [SerializeField]
    int TimesFeedNeedForGrow = 5;

    public float feedTimeBonus = 10;

    public ParticleSystem particle;

    public override void AbilityStart() {
        base.AbilityStart();

        // Scene index 0 returns before any setup, so both lists stay unassigned in that scene.
        if(Application.loadedLevel == 0)
            return;

        childs = new List<ChildAbility>();
        grownChilds = new List<GrownChild>();

        triggerCollider.itemCheckers.Add(this);

        getAllysAbility = GetAbility<GetAllysAbility>();
        moveAbility = GetAbility<MoveAbility>();
        ageAbility = GetAbility<AgeAbility>();

        // Each saved child is recreated at the player, moved by RandomizeXZ, force-started after
        // all are made, then grown and joined to the group by StartGrowUp.
        childsCount = PlayerPrefs.GetInt("childsCount");

        for (int i = 0; i < childsCount; i++) {
            var child = MakeChild();
            child.animal.transform.position = child.animal.transform.position.RandomizeXZ();
        }
        foreach (var item in childs)
        {
            item.ForceStart();
        }

        if(childs.Count > 0)
            StartGrowUp();

        if (particle != null)
            particle.Stop();
    }

    protected override void OnActivate() {
        base.OnActivate();
        // While a litter exists the button stays hidden, so a second mating cannot be started from
        // it.
        if (childs.Count > 0)
            button.gameObject.SetActive(false);
    }

    public override void Act() {
        base.Act();

        // The first Home among the activators becomes the home used to place the female and given
        // to each child.
        foreach (var item in activators)
        {
            if (item != null)
            {
                var itemObject = item as GameObject;
                if (itemObject != null && itemObject.CompareTag("Home")) {
                    home = itemObject.transform;
                    break;
                }
            }
        }

        // A copy of GetAllysAbility's list, so RemoveAll below leaves used and child allies in the
        // group.
        List<AllyAbility> alliesToActivate = new List<AllyAbility>(getAllysAbility.allies);
        // Only allies that are not yet used and are not children can be chosen. If RandomItem
        // finds none, or no home was found, the attempt ends and every activator is cleared.
        alliesToActivate.RemoveAll(o => o.iFuckedWithYou || o.GetAbility<ChildAbility>() != null);
        var female = alliesToActivate.RandomItem();

        if (female == null || home == null) {
            ClearActivators();
            return;
        }

        female.animal.transform.position = home.position;

        // The ability adds itself as an activator for the whole litter cycle; AllGrowUp and AllDie
        // clear the activators again.
        AddActivator(this);

        StartCoroutine(MakeChildCoroutine(female));
    }

    /// <summary>
    /// Always returns false. The Home is added as an activator only when some ally is active,
    /// unused and not a child, and this animal's own AgeAbility is at ages[2]. That age test reads
    /// this animal, so it gives the same answer for every member.
    /// </summary>
    public override bool CheckItem(GameObject item) {

        if (item.CompareTag("Home") && getAllysAbility.allies.Count > 0) {
            var haveAdult = false;
            foreach (var groupMember in getAllysAbility.allies)
            {
                var ally = groupMember.GetAbility<AllyAbility>();
                var child = groupMember.GetAbility<ChildAbility>();

                if (ally == null || ally.iFuckedWithYou || !ally.gameObject.activeSelf || child != null || ageAbility.currentAge != ageAbility.ages[2])
                    continue;

                haveAdult = true;
                break;
            }

            if (haveAdult) {
                if(particle != null)
                    particle.Play();
                Mission.Progress(TaskType.MoveFemaleToHome);
                AddActivator(item);
            }
        }

        return false;
    }

    public void Restart()
    {
        // Zeroes the three saved counts only; childsCount and both lists in memory keep their
        // values.
        PlayerPrefs.SetInt("alliesCount", 0);
        PlayerPrefs.SetInt("childsCount", 0);
        PlayerPrefs.SetInt("grownChildsCount", 0);
        PlayerPrefs.Save();
    }

    public override void UncheckItem(GameObject item) {
        base.UncheckItem(item);

        // Leaving a Home stops the particle and removes that Home as an activator.
        if (item != null && item.CompareTag("Home")) {
            if(particle != null)
                particle.Stop();
            RemoveActivator(item);
        }
    }

    IEnumerator MakeChildCoroutine(AllyAbility female) {

        // Turns toward the female, blocks movement and the button, sets the female to path toward
        // this animal and adds a deactivator to her ally ability. The effect camera is then shown,
        // with a particle that is destroyed after 5 seconds.
        animal.transform.LookAt(female.transform.position.XZ(animal.transform.position));
        moveAbility.AddDeactivator(this);
        button.gameObject.SetActive(false);
        female.GetAbility<PathFindAbility>().target = animal.transform;
        female.AddDeactivator(this);

        effectCamera.SetActive(true);
        Destroy(Instantiate(GamePrefabs.Instance.makeChildParticles, female.animal.transform.position, Quaternion.identity), 5);

        // The kinematic body holds the player still through the two-second wait and the
        // four-second black screen; velocity is zeroed before physics resumes.
        animal.rb.isKinematic = true;

        var time = Time.time + 2;
        while (time > Time.time)
            yield return 0;

        UIController.Instance.SetMainButtons(false);
        UIController.Instance.FadeTo(Color.black, 1);

        yield return new WaitForSeconds(4);

        UIController.Instance.FadeTo(new Color(0, 0, 0, 0), 1);
        UIController.Instance.SetMainButtons(true);
        animal.rb.velocity = Vector3.zero;
        animal.rb.isKinematic = false;

        rememberedFemale = female;
        // Integer Random.Range excludes its upper bound, and the loop runs childCount + 1 times.
        // With childsPerBirth 3, childCount is 1 or 2, so 2 or 3 children are made and childsCount
        // grows by the same amount.
        var childCount = Random.Range(1, this.childsPerBirth);
        for (int i = 0; i <= childCount; i++)
        {
            MakeChild(female);
        }
        childsCount += childCount + 1;
        PlayerPrefs.SetInt("childsCount", childsCount);

        // The female leaves the group and the saved ally count drops. She is then flagged so that
        // Act and CheckItem skip her, and made neutral.
        if (female != null) {
            getAllysAbility.allies.Remove(female);
            getAllysAbility.alliesCount--;
            PlayerPrefs.SetInt("alliesCount", getAllysAbility.alliesCount);
            PlayerPrefs.Save();

            female.iFuckedWithYou = true;
            female.MakeThisAllyNeutral();
        }

        moveAbility.RemoveDeactivator(this);
        childsTimerBar.gameObject.SetActive(true);
        Mission.Progress(TaskType.MakeAChild);

        // The bar shows the fraction left: for example, 50 of 200 seconds fills 0.25. Fed lowers
        // growingTime directly, so each feed with the default bonus cuts 10 seconds from the wait.
        growingTime = childGrowidgTime;
        while (growingTime > 0) {
            growingTime -= Time.deltaTime;
            childsTimerBar.fillAmount = growingTime / childGrowidgTime;
            yield return null;
        }
        AllGrowUp();

    }

    /// <summary>
    /// Pairs a grown child with the position recorded for it.
    /// </summary>
    public class GrownChild {
        public ChildAbility child;
        public Vector3 position;

        public GrownChild(ChildAbility _child, Vector3 _position) {
            child = _child;
            position = _position;
        }
    }

    /// <summary>
    /// Rebuilds grownChildsCount grown children from PlayerPrefs; each one is force-started,
    /// placed, recorded in grownChilds and grown.
    /// </summary>
    public void LoadGrownsChilds() {
        int grownChildsCount = PlayerPrefs.GetInt("grownChildsCount");

        for (int i = 0; i < grownChildsCount; i++)
        {
            // The saved position is not used; every grown child is placed two units right of and
            // one above the player.
            var loadPosition = Player.Instance.transform.position + (Vector3.up + Vector3.right * 2);
            var grownChild = MakeChild();
            // A grown child is no unborn one of the litter.
            childs.Remove(grownChild);
            grownChild.ForceStart();
            grownChild.animal.transform.position = loadPosition;
            GrownChild savedGrownChild = new GrownChild(grownChild, loadPosition);
            grownChilds.Add(savedGrownChild);
            grownChild.GrowUp();
        }
    }

    /// <summary>
    /// Records a newly grown child and adds one to grownChildsCount. It then rewrites every
    /// grownChild_ key with a position string and takes one off childsCount.
    /// </summary>
    public void AddGrownChild(ChildAbility grownChild) {

        int grownChildsCount = PlayerPrefs.GetInt("grownChildsCount");

        grownChilds.Add(new GrownChild(grownChild, grownChild.animal.transform.position));
        PlayerPrefs.SetInt("grownChildsCount", grownChildsCount + 1);
        for (int i = 0; i < grownChilds.Count; i++)
        {
            PlayerPrefs.SetString("grownChild_" + i, grownChilds[i].position.ToString());
        }
        childsCount--;
        PlayerPrefs.SetInt("childsCount", childsCount);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Drops the first entry for this child, saves the new count and rewrites the keys from index
    /// 0, so later positions shift down one index. Keys at or past the new count are left as they
    /// were.
    /// </summary>
    public void RemoveGrownChild(ChildAbility grownChild) {

        for (int i = 0; i < grownChilds.Count; i++)
        {
            if (grownChilds[i].child == grownChild) {
                grownChilds.RemoveAt(i);
                break;
            }
        }
        PlayerPrefs.SetInt("grownChildsCount", grownChilds.Count);
        for (int i = 0; i < grownChilds.Count; i++)
        {
            PlayerPrefs.SetString("grownChild_" + i, grownChilds[i].position.ToString());
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns null when the prefab has no ChildAbility; callers that use the result dereference it
    /// directly. The female given becomes the child's mother.
    /// </summary>
    ChildAbility MakeChild(AllyAbility female = null)
    {
        // Each child spawns 0.1 above this animal and gets this home and this parent; home is null
        // until Act has found one.
        var childView = Instantiate(GamePrefabs.Instance.childBot, animal.transform.position + (0.1f * Vector3.up), Quaternion.identity);
        var childAnimal = childView.GetComponent<Animal>();
        ChildAbility child = childAnimal.GetAbility<ChildAbility>();
        if (child != null)
        {
            childs.Add(child);
            child.home = home;
            child.parent = this;
            if (female != null)
                child.parentFemale = female.animal;
        }
        return child;
    }

    /// <summary>
    /// Takes feedTimeBonus seconds off the countdown; a value below zero ends the countdown loop on
    /// its next frame.
    /// </summary>
    public void Fed() {
        growingTime -= feedTimeBonus;
    }

    /// <summary>
    /// Only the first child in childs grows and is saved as grown. Every other child takes 100000
    /// damage and is destroyed with its map mark. The list is then emptied, the mission advances,
    /// the bar hides, the activators are cleared and 50 money is added.
    /// </summary>
    public void AllGrowUp() {
        bool first = false;
        foreach (var item in childs)
        {
            if (!first)
            {
                item.GrowUp();
                AddGrownChild(item);
                first = true;
                continue;
            }

            item.animal.GetAbility<Health>().ApplyDamage(100000, true, true);
            Destroy(item.animal.mapMark);
            Destroy(item.gameObject);
        }
        childs.Clear();

        Mission.Progress(TaskType.GrowAChild);

        childsTimerBar.gameObject.SetActive(false);

        ClearActivators();

        eslrqLhtkPv4284Nm5090X2391.GameManager.Instance.AddMoney(50);
    }

    /// <summary>
    /// Grows every child in the list at once. A child not already among grownChilds has its ally
    /// ability set to follow this animal and is added to the group.
    /// </summary>
    public void StartGrowUp() {
        foreach (var item in childs)
        {
            item.GrowUp();

            var ally = item.GetAbility<AllyAbility>();
            if (ally != null) {
                ally.ForceStart();
                if (!grownChilds.Exists(o => o.child == item))
                {
                    ally.SetAlly(animal);
                    getAllysAbility.allies.Add(ally);
                }
            }
        }
        childs.Clear();
        childsTimerBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// The first child's mother is taken out of the group and destroyed. Then every child still
    /// present is killed and destroyed, the saved count is zeroed, the missions are reset and the
    /// activators are cleared.
    /// </summary>
    public void AllDie() {
        if(childs.Count > 0 && childs[0] != null && childs[0].parentFemale != null)
        {
            getAllysAbility.allies.Remove(childs[0].parentFemale.GetAbility<AllyAbility>());
            Destroy(childs[0].parentFemale.gameObject);
        }
        foreach (var item in childs)
        {
            if (item != null) {
                item.animal.GetAbility<Health>().ApplyDamage(100000, true, true);
                Destroy(item.animal.mapMark);
                Destroy(item.gameObject);
            }
        }
        PlayerPrefs.SetInt("childsCount", 0);
        childs.Clear();
        eslrqLhtkPv4284Nm5090X2391.GameManager.Instance.ShowInfo("All your childs starved to death", 3);
        MissionManager.Instance.Reset();
        childsTimerBar.gameObject.SetActive(false);
        ClearActivators();
        PlayerPrefs.Save();
    }

}
