/*
 * Steers a NavMeshAgent between targets copied from the TargetConteneurScript list. It picks a
 * random target at start and a new random one each time it enters a trigger tagged Target.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

public class PeopleScript : MonoBehaviour
{
	public NavMeshAgent agent;
	public Transform target;
	public Transform oldTarget;
    public TargetConteneurScript _targetConteneurScript;
	public List<Transform> targetList = new List<Transform>();

	// Use this for initialization
	void Start ()
    {
        for (int i = 0; i < _targetConteneurScript.targetList.Count; i++)
        {
            // Writes into existing slots, so targetList must already hold at least as many entries
            // as the container's list.
            targetList[i] = _targetConteneurScript.targetList[i];
        }

        target = targetList[Random.Range(0, targetList.Count)];
        oldTarget = target;
        agent = GetComponent<NavMeshAgent>();

        agent.destination = target.position;
	}


	void OnTriggerEnter (Collider other){
		if (other.tag == "Target") {
			// Redraws until the pick differs from the previous target.
			do {
				target = targetList [Random.Range (0, targetList.Count)];
			} while (target == oldTarget);
			oldTarget = target;
			if (GetComponent<NavMeshAgent>().enabled == true) {
				agent.destination = target.position;
			}
		}
	}

}
