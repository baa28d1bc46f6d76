/*
 * Runs an optional countdown for the current mission. At start it looks up PlayerData.missionLevel
 * in levels; a match shows the timer UI and counts down from the paired entry in time, once per
 * second. At zero TimeRunOut fires: the game ends unless the mission was completed, in which case
 * the timer hides itself.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class Timer : MonoBehaviour
{
    public Text timerText;
    public GameObject timerObj;
    public float residualTime=0f;
    public bool timerActive=false;
    public int[] levels;
    public float[] time;
    private bool missionComplete;

    public event Action TimeRunOut;

    // Use this for initialization
    void Start()
    {
        timerText.gameObject.SetActive(false); //turn off timertext at start
        timerObj.SetActive(false); //turn off timerbg at start
        timerActive = false; //timer off at start
        int index = -1;
        // levels and time are parallel arrays. If a level appears twice, the last match supplies
        // the index, and the handler is subscribed once per match.
        for (int i = 0; i < levels.Length; i++)
        {
            if(PlayerData.missionLevel == levels[i])
            {
                index = i;
                timerText.gameObject.SetActive(true);
                timerObj.SetActive(true);
                timerActive = true;
                TimeRunOut += OnTimeRunOut;
            }
        }
        if (index!=-1)
        {
            StartCountDown(time[index]);
        }

        GameManager.instance.taskController.MissionCompleted += PlayerCompletedMission;
    }

    private void PlayerCompletedMission()
    {
        missionComplete = true;
    }

    void OnTimeRunOut()
    {
        if (!missionComplete)
        {
            GameManager.instance.GameOver();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }        
        
    public void StartCountDown(float seconds)
    {
        residualTime = seconds;
        // Example: 95 seconds shows as 01:35; TimeSpan.Minutes drops whole hours.
        TimeSpan time = TimeSpan.FromSeconds(residualTime);       
        timerText.text = string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
        StartCoroutine (CountDown());
    }

    IEnumerator CountDown()
    {
        while (residualTime > 0)
        {
            yield return new WaitForSeconds(1f);
            
            residualTime -= 1;
            UpdateText();
        }
        TimeRunOut();
    }

    void UpdateText()
    {
        if (residualTime < 0) {residualTime = 0;}
        TimeSpan time = TimeSpan.FromSeconds(residualTime);
        timerText.text = string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
    }

    /// <summary>
    /// Extends the running countdown without redrawing; the display catches up on the next tick.
    /// </summary>
    public void AddTime(float amountOfTime)
    {
        residualTime += amountOfTime;
    }
    
}
