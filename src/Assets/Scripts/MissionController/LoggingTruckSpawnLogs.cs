/*
 * In free mode, puts a trailer and its logs back to their starting local poses whenever a
 * free-ride task starts or completes. The logs are shown at task start and hidden at completion.
 * Start caches the poses before subscribing, so every reset has values to restore.
 */
using UnityEngine;

public class LoggingTruckSpawnLogs : MonoBehaviour
{
    public Transform trailer;
    public Transform[] loggingTruckLogs;

    Vector3 initialTrailerPosition;
    Quaternion initialTrailerRotation;
    /// <summary>
    /// These arrays are indexed in step with loggingTruckLogs and sized from it at cache time, so
    /// that array must keep its length afterwards.
    /// </summary>
    Vector3[] initialLogsPos;
    Quaternion[] initialLogsRot;

    void Start()
    {
        if (PlayerData.GameRegime != GameRegime.Free)
            return;

        CacheInitialValues();
        GameManager.instance.freeRideTaskController.TaskStarted += FreeRideTaskController_TurnOnLogs;
        // Only task completion hides the logs. A loss calls StopMission directly and does not
        // raise TaskCompleted.
        GameManager.instance.freeRideTaskController.TaskCompleted += FreeRideTaskController_TurnOffLogs;
    }

    void CacheInitialValues()
    {
        initialTrailerPosition = trailer.localPosition;
        initialTrailerRotation = trailer.localRotation;
        initialLogsPos = new Vector3[loggingTruckLogs.Length];
        initialLogsRot = new Quaternion[loggingTruckLogs.Length];
        for (int i = 0; i < loggingTruckLogs.Length; i++)
        {
            initialLogsPos[i] = loggingTruckLogs[i].localPosition;
            initialLogsRot[i] = loggingTruckLogs[i].localRotation;
        }
    }

    void FreeRideTaskController_TurnOffLogs()
    {
        SetInitialTransforms();
        foreach (var item in loggingTruckLogs)
        {
            item.gameObject.SetActive(false);
        }
    }

    void FreeRideTaskController_TurnOnLogs()
    {
        // Resets the poses before showing the logs, so logs moved in an earlier run start back in
        // place.
        SetInitialTransforms();
        foreach (var item in loggingTruckLogs)
        {
            item.gameObject.SetActive(true);
        }
    }

    void SetInitialTransforms()
    {
        trailer.localPosition = initialTrailerPosition;
        trailer.localRotation = initialTrailerRotation;
        for (int i = 0; i < loggingTruckLogs.Length; i++)
        {
            loggingTruckLogs[i].localPosition = initialLogsPos[i];
            loggingTruckLogs[i].localRotation = initialLogsRot[i];
        }
    }
}
