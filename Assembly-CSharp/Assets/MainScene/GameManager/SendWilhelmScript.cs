/*
 * Sends at most one Wilhelm scream: a rigidbody hit by a wind trigger stays blasted for
 * screamFrequency seconds, and if it then collides with the parent of an object tagged
 * WilhelmTrigger, the ambiance manager gets SendWilhelm.
 */
using System.Linq;
using UnityEngine;

public class SendWilhelmScript : MonoBehaviour
{
    public GameObject AmbianceManager;
    /// <summary>
    /// Because it is static, one scream by any instance blocks every other instance; only its
    /// initializer sets it to false.
    /// </summary>
    public static bool HasScreamedAlready = false;
    public bool HasBeenBlasted = false;
    public float screamFrequency = 2f;

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "Wind" && AmbianceManager != null)
        {
            HasBeenBlasted = true;
            // Opens a window of screamFrequency seconds during which a collision can trigger the
            // scream.
            Invoke("CancelScream", screamFrequency);
            
        }
        
    }

    private void OnCollisionEnter(Collision other)
    {
        // The object it hits must be the parent of a WilhelmTrigger-tagged object, not the tagged
        // object itself.
        if(GameObject.FindGameObjectsWithTag("WilhelmTrigger").Any(x => x.transform.parent.gameObject == other.gameObject) 
           && AmbianceManager != null && HasBeenBlasted && !HasScreamedAlready)
        {
            AmbianceManager.SendMessage("SendWilhelm", SendMessageOptions.DontRequireReceiver);
            HasBeenBlasted = false;
            HasScreamedAlready = true;
        }
    }

    void CancelScream()
    {
        HasBeenBlasted = false;
    }
}
