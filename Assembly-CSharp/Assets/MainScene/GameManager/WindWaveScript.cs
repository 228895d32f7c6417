/*
 * Wind area that starts its audio fading in and pushes rigidbodies tagged Destructible away from
 * its center, with strength falling to zero at half its x scale. Before the first push it turns
 * off a target's NavMeshAgent so physics can move it. PrepareDestroy hands the audio off to fade
 * out on its own.
 */
using UnityEngine;

public class WindWaveScript : MonoBehaviour
{
    public GameObject WindVFX;
    public GameObject SmokeWaveVFX;
    public GameObject SmokeWaveVFX2;
    public GameObject WindAudio;

    private float _maxDistance;
    public float puissance = 5f;

    private void Start()
    {
        WindAudio.SendMessage("BeginFadeIn", SendMessageOptions.DontRequireReceiver);
    }
    private void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Destructible")
        {
            // The radius is set only on entry, so OnTriggerStay uses the value from the most
            // recent entering object.
            _maxDistance = GetComponent<Collider>().transform.localScale.x / 2;
            RepousseObjet(other);
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if(other.tag == "Destructible")
        {
            RepousseObjet(other);
        }
    }

    void RepousseObjet(Collider other)
    {
        
        // The getNavMesh flag is cleared, so the agent is stopped and disabled only on the first
        // push.
        if (other.GetComponent<DestructibleScript>().getNavMesh)
        {
            other.GetComponent<UnityEngine.AI.NavMeshAgent>().Stop();
            other.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
            other.GetComponent<DestructibleScript>().getNavMesh = false;
        }
        
        Rigidbody actualRB = other.gameObject.GetComponent<Rigidbody>();
        Vector3 distance = actualRB.transform.position - transform.position;
        float hDistance = Tools.Hypothenuse(distance.x, distance.z);
        hDistance /= _maxDistance;
        // Example: puissance 5 at half the radius gives a factor of 2.5; Mathf.Lerp clamps t, so
        // beyond the radius the factor is 0.
        float puissanceFinale = Mathf.Lerp(puissance, 0, hDistance);
        actualRB.AddForce(distance * (puissanceFinale));


    }

    public void PrepareDestroy()
    {
        // Detaching first keeps the audio alive when the wave is destroyed, so it can finish its
        // fade-out.
        WindAudio.transform.parent = null;
        WindAudio.SendMessage("BeginFadeOut", SendMessageOptions.DontRequireReceiver);

    }
    
}
