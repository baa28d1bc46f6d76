/*
 * In free mode, runs at most one task at a time for the TaskGivers found in the scene. A giver's
 * TaskCanBeStarted event calls StartTask. StartTask records the task and its giver, hides the
 * other givers, toggles the task's objects and pauses the game. When the task has a radius, it
 * also moves this object's sphere trigger to the task position and shows the arrow. Task
 * completion or a loss calls StopMission, which restores time and, one frame later, resets
 * objects, the giver and the current task. Init must run first, because it caches the references
 * and wires these events.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class FreeRideTaskController : MonoBehaviour
{
    /// <summary>
    /// CompleteTask invokes this directly, so Init must already have subscribed StopMission to it.
    /// </summary>
    public event Action TaskCompleted;
    public event Action TaskStarted;

    public TaskGiver CurrentTaskGiver { get; private set; }
    public Task CurrentTask { get; private set; }

    /// <summary>
    /// Holds every TaskGiver present when Init ran; givers created later are not tracked.
    /// </summary>
    TaskGiver[] taskGivers;

    Transform arrow;
    Vector3 eulerAngVector = new Vector3();
    TaskController taskController;

    public void Init()
    {
        // Outside free mode nothing is wired, so the controller does nothing.
        if (PlayerData.GameRegime != GameRegime.Free)
            return;

        // The givers and the TaskController are looked up once here. The arrow starts hidden until
        // a task with a radius begins.
        taskGivers = FindObjectsOfType<TaskGiver>();
        taskController = FindObjectOfType<TaskController>();
        arrow = taskController.arrow;
        arrow.gameObject.SetActive(false);

        if (taskController == null)
        {
            Debug.LogError("There is no \"TaskController\" in FreeRideTaskController Component");

        }
        if (taskGivers.Length == 0)
        {
            Debug.LogError("In free ride there is no one who gives tasks, add some \"TaskGiver\" components");
        }

        foreach (var tg in taskGivers)
        {
            // Each giver's trigger now leads to StartTask, which ignores it while a task is
            // running.
            tg.TaskCanBeStarted += StartTask;
        }

        TaskCompleted += StopMission;
        GameManager.instance.YouLose += StopMission;
    }

    public void StopMission()
    {
        // Restores normal speed only when time is nearly stopped. For example, a scale of 0
        // becomes 1, while 0.5 is kept.
        if (Time.timeScale < 0.1f)
        {
            Time.timeScale = 1f;
        }
        MIBEVO_Show.Instance.ShowNow();
        // Cleanup waits one frame in TurnOffTask, but the arrow is hidden right away.
        StartCoroutine(TurnOffTask());
        taskController.StopUseArrow();
        arrow.gameObject.SetActive(false);
    }

    public void CompleteTask()
    {
        TaskCompleted();
    }

    IEnumerator TurnOffTask()
    {
        yield return null;

        // Only when a task was running: this undoes the task's objects, resets its giver,
        // re-enables givers that match the player's car type and shows markers of unblocked
        // givers. The giver just finished stays blocked, so its marker stays hidden until its own
        // cooldown ends.
        if (CurrentTaskGiver != null && CurrentTaskGiver.task != null)
        {
            SetInactiveAfterSubtask(CurrentTask);
            CurrentTaskGiver.ResetTask();
            CarType playerCarType = PlayerData.instance.GetCurrentCar().type;
            foreach (var tg in taskGivers)
            {
                if (tg.task.carType == playerCarType)
                {
                    tg.gameObject.SetActive(true);
                }
                if (!tg.BlockMission)
                {
                    tg.activeMarker.SetActive(true);
                }
            }

        }

        // Clearing CurrentTask lets StartTask accept the next giver. The trigger moves back to the
        // world origin.
        CurrentTaskGiver = null;
        CurrentTask = null;
        transform.position = Vector3.zero;
    }

    void StartTask(TaskGiver taskGiver)
    {
        // While a task is active, new givers are ignored, so only one task runs at a time.
        if (CurrentTask != null)
            return;

        taskController.ResetTaskCounters();
        if (TaskStarted != null)
        {
            TaskStarted();
        }
        MIBEVO_Show.Instance.ShowNow();

        CurrentTask = taskGiver.task;
        SetObjects(CurrentTask);

        CurrentTaskGiver = taskGiver;
        // Blocks this giver so entering its trigger cannot restart the task. TaskGiver's reset
        // coroutine clears the block later.
        CurrentTaskGiver.BlockMission = true;
        if (CurrentTask.radius != 0)
        {
            taskController.UseArrow();
        }

        foreach (var tg in taskGivers)
        {
            tg.activeMarker.SetActive(false);
            if (tg != taskGiver)
            {
                tg.gameObject.SetActive(false);
            }
        }

        // A radius of 0 means the task has no target area, so the trigger and arrow are off.
        // Otherwise the sphere trigger is centred on the task position with that radius; for
        // example, a radius of 25 gives a 25-unit sphere.
        if (CurrentTask.radius == 0)
        {
            GetComponent<SphereCollider>().enabled = false;
            if (arrow != null)
            {
                arrow.gameObject.SetActive(false);
            }
        }
        else
        {
            GetComponent<SphereCollider>().enabled = true;
            arrow.gameObject.SetActive(true);
            if (CurrentTask.position != null)
            {
                transform.position = CurrentTask.position.position;
            }
            GetComponent<SphereCollider>().radius = CurrentTask.radius;

            Debug.Log(CurrentTask.radius);
        }

        // Pauses the game and shows the description, with literal "\n" sequences turned into line
        // breaks.
        GameManager.instance.Pause();
        GameManager.instance.textManager.ShowText(CurrentTask.description.Replace("\\n", "\n"));

        SetTaskTarget();
    }

    void SetTaskTarget()
    {
        // Sets the TaskController's ItemIncremented delegate to null. This drops every handler
        // subscribed so far, including ShopCargo's.
        taskController.ItemIncremented = null;
    }

    IEnumerator CrUpdateArrow()
    {
        while (CurrentTask.radius != 0)
        {
            arrow.LookAt(transform);
            eulerAngVector = arrow.eulerAngles;
            eulerAngVector.x = 60;
            arrow.eulerAngles = eulerAngVector;
            yield return null;
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.tag != "Player")
            return;

        // Entering the task area hides the arrow, since the player has reached the target.
        arrow.gameObject.SetActive(false);
    }

    void OnTriggerExit(Collider col)
    {
        if (col.tag != "Player")
            return;

        // On leaving the area, the arrow shows again only while a task is active. The check reads
        // the controller through GameManager.
        if(GameManager.instance.freeRideTaskController.CurrentTask == null)
        {
            arrow.gameObject.SetActive(false);
        }
        if(GameManager.instance.freeRideTaskController.CurrentTask != null)
        {
            arrow.gameObject.SetActive(true);
        }
        
        Debug.Log("Exit side task trigger");
    }

    void OnDrawGizmos()
    {
        if (CurrentTask == null)
            return;

        // In the editor, draws the current task's area as a translucent green sphere.
        Gizmos.color = new Color(0, 1, 0, 0.5F);
        Gizmos.DrawSphere(transform.position, CurrentTask.radius);

    }

    /// <summary>
    /// Applies the after-task lists, the inactive list first and then the active list, so an object
    /// in both lists ends up active.
    /// </summary>
    void SetInactiveAfterSubtask(Task task)
    {
        if (task == null)
        {
            return;
        }
        if (task.setObjectsInactiveAfterTask != null)
        {
            foreach (var item in task.setObjectsInactiveAfterTask.objects)
            {
                item.SetActive(false);
            }
        }
        if (task.setObjectsActiveAfterTask != null)
        {
            foreach (var item in task.setObjectsActiveAfterTask.objects)
            {
                item.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Applies the for-task lists, the active list first and then the inactive list, so an object
    /// in both lists ends up inactive.
    /// </summary>
    void SetObjects(Task task)
    {
        if (task.setObjectsActiveForTask != null)
        {
            foreach (var item in task.setObjectsActiveForTask.objects)
            {
                item.SetActive(true);
            }
        }
        if (task.setObjectsInactiveForTask != null)
        {
            foreach (var item in task.setObjectsInactiveForTask.objects)
            {
                item.SetActive(false);
            }
        }
    }

    public void SetNewTarget(Transform target)
    {
        // Moves the trigger sphere to the target's position and keeps its radius.
        transform.position = target.position;
    }
}
