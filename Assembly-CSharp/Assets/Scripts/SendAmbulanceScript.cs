/*
 * Asks the AmbianceManager object to send an ambulance whenever a collider tagged Fire enters this
 * trigger.
 */
using UnityEngine;

public class SendAmbulanceScript : MonoBehaviour {
	public GameObject AmbianceManager;

	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.tag == "Fire" && AmbianceManager != null)
		{
			AmbianceManager.SendMessage("SendAmbulance", SendMessageOptions.DontRequireReceiver);
		}
	}
}
