using System;

/// <summary>
/// One task of a mission: reach neededProgress of its type. When it is done the mission moves on.
/// </summary>
[Serializable]
public class Task
{
    public TaskType type;
    public int neededProgress;
    public int progress;

    public Task(TaskType type, int amount)
    {
        this.type = type;
        neededProgress = amount;
    }

    public void Activate()
    {
        ShowProgress();
    }

    public void ResetProgress()
    {
        progress = 0;
    }

    public bool SetProgress(TaskType type, int count)
    {
        if (type != this.type)
            return false;
        progress += count;
        ShowProgress();
        if (progress < neededProgress)
            return false;
        Mission.Instance.NextTask();
        return true;
    }

    void ShowProgress()
    {
        MissionManager.Instance.SetProgress(type.ToString(), progress + "/" + neededProgress);
    }
}
