/*
 * Holds one mission's ordered tasks and the index of the active task, saved in PlayerPrefs under a
 * key built from the object's name. In mission mode, Start restores that index, generates random
 * tasks when the index runs past the list, and activates the task. Progress routes game events to
 * the active task. NextTask and SetTask move forward; past the last task they either hand over to
 * MissionManager's next mission (launchNext) or append a generated task. Instance returns
 * MissionManager's current mission.
 */
using UnityEngine;
using System.Collections.Generic;

public class Mission : MonoBehaviour {

    static Mission instance;
    public static Mission Instance {
        get {
            return MissionManager.Instance.currentMission;
        }
    }

    public bool generate;
    public bool launchNext;
	public List<Task> tasks;
	public int currentTask;
	public int winReward;

    private GamePrefabs gamePrefabs;

	/// <summary>
	/// Returns false outside mission mode or when every task is done. Otherwise it returns what the
	/// active task's SetProgress returns for this type and count.
	/// </summary>
	public static bool Progress(TaskType progressType, int count = 1){
        if (MissionManager.Instance == null || !MissionManager.Instance.missionMode)
            return false;
        return Instance.currentTask < Instance.tasks.Count && Instance.tasks[Instance.currentTask].SetProgress(progressType, count);
	}

    void Start() {
        if (MissionManager.Instance.missionMode) {
            gamePrefabs = GamePrefabs.Instance;
            if (generate) {
                Generate();
            }
            // Progress goes on from the saved task.
            currentTask = PlayerPrefs.GetInt("Mission_" + name + "_progress", 0);
            if (currentTask >= tasks.Count) {
                // Past the saved tasks: one in five times, when a second task exists, it restarts
                // at index 1; otherwise tasks are generated up to the saved index.
                if (tasks.Count > 1 && Random.value < 0.2f) {
                    currentTask = 1;
                    PlayerPrefs.SetInt("Mission_" + name + "_progress", 1);
                } else {
                    // For example, a saved index of 5 with 3 tasks generates three tasks, making
                    // index 5 the last one.
                    while (currentTask >= tasks.Count) {
                        Generate();
                    }
                }
            }
            tasks[currentTask].Activate();
        }
    }

    public void Restart()
    {
        PlayerPrefs.SetInt("Mission_" + name + "_progress", 0);
    }

    void Generate() {
		// Task strength is the integer part of the square root of the saved difficulty (default
		// 1); difficulty 10 gives 3.
		int diff = PlayerPrefs.GetInt("difficulty", 1);
		TaskType lastTask = TaskType.None;
		TaskType newTask = TaskType.None;
		// Draws repeatedly until the random pick is not None.
		while (newTask == TaskType.None || newTask == lastTask) {
			newTask = MissionManager.Instance.availableTasks.RandomItem();
		}
		tasks.Add (new Task (newTask, (int)Mathf.Sqrt(diff)));
		lastTask = newTask;
	}

	public void NextTask(){
		currentTask++;
		SetTask();
	}

	public void SetTask(){
		// The index is saved before the range check. On a launchNext overflow, the past-end index
		// is stored first and then overwritten with 0.
		PlayerPrefs.SetInt("Mission_" + name + "_progress", currentTask);
        if (currentTask>=tasks.Count){
			if (launchNext) {
				PlayerPrefs.SetInt ("Mission_" + name + "_progress", 0);
				MissionManager.Instance.NextMission ();
				return;
			} else {
				Debug.LogError ("Generate new task");
				Generate ();
				// The newly generated task becomes the active one.
				currentTask = tasks.Count - 1;
			}
		}

        tasks[currentTask].Activate();
        MissionManager.Instance.CheckEvent();
    }

    public void CompleteCurrentTask() {
        // Completing means reporting the task's full neededProgress for its own type through
        // Progress.
        Task current = tasks[currentTask];
        if (MissionManager.Instance.missionMode && current != null) {
            Progress(current.type, current.neededProgress);
        }
    }
}
