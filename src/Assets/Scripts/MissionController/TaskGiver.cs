/*
 * A trigger point that offers a Task when the player drives into it in free mode. Start can pick a
 * random task. It then hides the giver unless the mode is free and the task's car type matches the
 * player's car, and records the poses of the task's active-for-task objects. Entering the trigger
 * raises TaskCanBeStarted unless the giver is blocked. ResetTask restores those poses and, after
 * 300 seconds, unblocks the giver, may pick a new random task and shows the marker again.
 */
using System;
using System.Collections;
using UnityEngine;

public class TaskGiver : MonoBehaviour
{
    public Task task;
    public GameObject activeMarker;

    [Tooltip("Миссии будут рандомно выбираться из массива этого компонента")]
    public bool chooseRandomly;
    public Task[] randomMissionContainer;

    public event Action<TaskGiver> TaskCanBeStarted;

    public bool BlockMission { get; set; }

    Vector3[] initialObjectPositions;
    Quaternion[] initialObjectQuaternions;

    void Start()
    {
        GetRandomMissionIfNeeded();

        BlockMission = false;

        if (PlayerData.GameRegime != GameRegime.Free ||
            PlayerData.instance.GetCurrentCar().type != task.carType)
        {
            gameObject.SetActive(false);
        }
        else
        {
            // The pose arrays are sized from setObjectsActiveForTask, so that list must be set on
            // the task.
            initialObjectPositions = new Vector3[task.setObjectsActiveForTask.objects.Length];
            initialObjectQuaternions = new Quaternion[task.setObjectsActiveForTask.objects.Length];
            if (initialObjectPositions != null && initialObjectPositions.Length > 0)
            {
                for (int i = 0; i < initialObjectPositions.Length; i++)
                {
                    initialObjectPositions[i] = task.setObjectsActiveForTask.objects[i].transform.position;
                    initialObjectQuaternions[i] = task.setObjectsActiveForTask.objects[i].transform.rotation;
                }
            }
        }

        activeMarker.SetActive(true);
    }

    void GetRandomMissionIfNeeded()
    {
        if (chooseRandomly)
        {
            // Integer Range excludes the upper bound, so the index runs from 0 to Length-1. An
            // empty container leaves index 0 with nothing to point at.
            int i = UnityEngine.Random.Range(0, randomMissionContainer.Length);
            task = randomMissionContainer[i];
        }
    }

    void OnTriggerEnter(Collider col)
    {
        // BlockMission prevents re-entry while this giver's task runs and during the cooldown
        // after it.
        if (col.tag == "Player" && !BlockMission)
        {
            if (TaskCanBeStarted != null)
            {
                TaskCanBeStarted(this);
            }
            activeMarker.SetActive(false);
        }
    }

    public void ResetTask()
    {
        StartCoroutine(SetBlockOff());

        if (initialObjectPositions != null && initialObjectPositions.Length > 0)
        {
            // This loops over the task's current object list, so that list must be as long as the
            // cached arrays.
            for (int i = 0; i < task.setObjectsActiveForTask.objects.Length; i++)
            {
                task.setObjectsActiveForTask.objects[i].transform.position = initialObjectPositions[i];
                task.setObjectsActiveForTask.objects[i].transform.rotation = initialObjectQuaternions[i];
            }
        }
    }

    IEnumerator SetBlockOff()
    {
        // The cooldown lasts 300 seconds of scaled time, so it does not advance while the game is
        // paused.
        yield return new WaitForSeconds(300f);
        BlockMission = false;
        GetRandomMissionIfNeeded();
        // A newly picked random task needs its own starting poses cached.
        if (chooseRandomly)
        {
            initialObjectPositions = Array.ConvertAll(task.setObjectsActiveForTask.objects, o => o.transform.position);
            initialObjectQuaternions = Array.ConvertAll(task.setObjectsActiveForTask.objects, o => o.transform.rotation);
        }
        activeMarker.SetActive(true);
    }
}
