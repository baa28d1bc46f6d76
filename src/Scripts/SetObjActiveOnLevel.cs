/*
 * On Start, activates the setActiveObj entry at index missionLevel and deactivates every object in
 * the matching setInactiveObj group. Both arrays need an entry for each mission level in use. Null
 * slots at that index are skipped.
 */
using System;
using UnityEngine;

public class SetObjActiveOnLevel : MonoBehaviour {

    [Serializable]
    public class InactiveObjects
    {
        public GameObject[] objects;
    }

	 public GameObject[] setActiveObj;
    public InactiveObjects[] setInactiveObj;
	// Use this for initialization
	void Start () {
		if(setActiveObj[PlayerData.missionLevel]!= null )
        {
            setActiveObj[PlayerData.missionLevel].SetActive(true);
        }
		if(setInactiveObj[PlayerData.missionLevel] != null)
        {
            foreach(GameObject go in setInactiveObj[PlayerData.missionLevel].objects)
            {
                go.SetActive(false);
            }
        }
	}
	
}
