/*
 * Owns the Mission objects placed as its children and tracks which one is active. Awake reads
 * mission mode and currentLevel from PlayerPrefs, shows only that child, and hooks its
 * CompleteCurrentTask to GameEvents.OnWinLevel. NextMission and SetMission move that hook whenever
 * the current mission changes, and OnDestroy removes it. While the player's AgeAbility is active,
 * Update switches to the mission whose index matches the selected age. SetProgress writes mission
 * text and fades the on-screen label, and CheckEvent tells listeners the active task's type.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class MissionManager : MonoBehaviour {
	
	private static MissionManager instance;
	public static MissionManager Instance {
		get {
			if (instance == null)
				instance = FindObjectOfType<MissionManager>();
			return instance;
		}
	}

    public TaskType[] availableTasks;
    public UnityAction<TaskType> CurrentMissionTaskEvent;

    public Mission currentMission;
	public int currentLevel;
	[HideInInspector]
	public Mission[] levels;
    public Text missionName;
    public Text pauseMissionName;
    public Text anountKilledText;
    public GameObject arrow;

    public bool missionMode;
    private AgeAbility ageAbility;

    void Awake () {
        // Any stored value other than 1, including a missing key, means free play.
        missionMode = PlayerPrefs.GetInt("MissionsMode") == 1;
        if (!missionMode) {
            pauseMissionName.text = "Free play";
        }

        levels = GetComponentsInChildren<Mission> ();
		// levelMax records how many missions exist. currentLevel is used as stored and must be
		// below that count to index levels.
		PlayerPrefs.SetInt ("levelMax", levels.Length);
		currentLevel = PlayerPrefs.GetInt("currentLevel");
		for (int i = 0; i < levels.Length; i++) {
			levels [i].gameObject.SetActive (i == currentLevel);
		}
		currentMission = levels [currentLevel];

        // This subscription is moved by NextMission and SetMission, so only the current mission
        // completes a task on a win.
        GameEvents.OnWinLevel += currentMission.CompleteCurrentTask;
    }

    void OnEnable() { }

    void Start() {
        ageAbility = Player.Instance.GetAbility<AgeAbility>();
    }

    void Update() {
        // Age selection drives the mission: selecting age 2 while on level 0 calls SetMission(2,
        // true) once, after which currentLevel matches.
        if (ageAbility != null && ageAbility.active && currentLevel != ageAbility.selected) {
            SetMission(ageAbility.selected, true);
        }
	}

    public void Restart() {
        if (!missionMode) return;
        Mission.Instance.Restart();
    }

	public void Reset() {
        if (!missionMode) return;
        // Clears progress of every task except the first; NextTask then moves from 0 to index 1,
        // saves it and activates it.
        for (int i = 1; i < Mission.Instance.tasks.Count; i++) {
            Mission.Instance.tasks[i].ResetProgress();
        }
        Mission.Instance.currentTask = 0;
        Mission.Instance.NextTask();
    }


    Coroutine missionInfoFadeCoroutine;
    public void SetProgress(string _missionName, string _progress) {
        if (!missionMode) return;
        missionName.text = _missionName;
        pauseMissionName.text = _missionName + "\n" + _progress;
        // Restarting the fade keeps the label fully visible for 3 seconds after the latest update.
        if (missionInfoFadeCoroutine != null) StopCoroutine(missionInfoFadeCoroutine);
        missionInfoFadeCoroutine = StartCoroutine(MissionInfoFadeCoroutine());        
    }

    System.Collections.IEnumerator MissionInfoFadeCoroutine() {
        var color = Color.white;
        missionName.color = color;
        yield return new WaitForSeconds(3);
        // The 3-second wait runs in scaled time, but the fade itself uses real time, so alpha
        // drops from 1 to 0 over one unscaled second.
        var t = Time.realtimeSinceStartup;
        while (t + 1 > Time.realtimeSinceStartup) {
            color.a = t + 1 - Time.realtimeSinceStartup;
            missionName.color = color;
            yield return null;
        }
        color.a = 0;
        missionName.color = color;
    }

    public void NextMission() {
		// The next level comes from PlayerPrefs and wraps to 0 past the last mission; with 4
		// missions, level 3 goes to 0.
		int lev = PlayerPrefs.GetInt("currentLevel") + 1;
		if (lev >= levels.Length) {
			lev = 0;
		}
        GameEvents.OnWinLevel -= currentMission.CompleteCurrentTask;
        currentMission.gameObject.SetActive(false);
		levels [lev].gameObject.SetActive(true);
        currentMission = levels[lev];
        GameEvents.OnWinLevel += currentMission.CompleteCurrentTask;
        PlayerPrefs.SetInt("currentLevel",lev);
        CheckEvent();
    }

    public void CheckEvent() {
        if (CurrentMissionTaskEvent != null) {
            // Reads the task at currentTask, so that index must be within the current mission's
            // task list.
            CurrentMissionTaskEvent(currentMission.tasks[currentMission.currentTask].type);
        }
    }
    /// <summary>
    /// Indices past the end fall back to 0; as in NextMission the OnWinLevel handler moves along.
    /// </summary>
    public void SetMission(int index, bool isAgeChanged = false){
		if (index >= levels.Length) {
			index = 0;
		}
        GameEvents.OnWinLevel -= currentMission.CompleteCurrentTask;
		currentMission.gameObject.SetActive(false);
		levels [index].gameObject.SetActive(true);
		currentMission = levels [index];
        GameEvents.OnWinLevel += currentMission.CompleteCurrentTask;
        currentLevel = index;
        // An age change restarts the new mission: tasks after the first lose progress and task 0
        // is activated, without saving the index.
        if (isAgeChanged) {
            for (int i = 1; i < Mission.Instance.tasks.Count; i++) {
                Mission.Instance.tasks[i].ResetProgress();
            }
            Mission.Instance.currentTask = 0;
            Mission.Instance.tasks[0].Activate();
        }
		PlayerPrefs.SetInt("currentLevel",index);
        CheckEvent();
    }

    public void OnDestroy()
    {
        // Unhooks whichever mission is current when the manager is destroyed.
        GameEvents.OnWinLevel -= currentMission.CompleteCurrentTask;
    }
}
