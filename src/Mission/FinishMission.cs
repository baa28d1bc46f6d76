/*
 * On Player entry, completes the mission or free-ride task that matches PlayerData.GameRegime; any
 * other regime does nothing.
 */
using UnityEngine;

public class FinishMission : MonoBehaviour {

	private void OnTriggerEnter(Collider other) {		
		if (other.tag =="Player") {
			switch (PlayerData.GameRegime) {
			case GameRegime.Mission:
				GameManager.instance.taskController.CompleteMission();
				break;

			case GameRegime.Free:
				GameManager.instance.freeRideTaskController.CompleteTask();
				break;
			}
		}
	}
}
