/*
 * Repeatedly grows this object uniformly from scale 1.1 toward 20 by 0.1 per physics step and
 * starts over at 1, and plays particles on whatever enters its trigger.
 */
using UnityEngine;

public class CubeBehavior : MonoBehaviour
{
    float tmp = 1;

    void Start() { 
    }

    void FixedUpdate()
    {
        tmp += 0.1f;
        if (tmp < 20)
        {
            Scale(tmp);

        }else {
            // On the reset step the scale is left unchanged; it resumes from 1.1 on the next step.
            tmp = 1;
        }
    }

    void Scale(float value)
    {
        this.transform.localScale = new Vector3(value, value, value);
    }

    void OnTriggerEnter(Collider collider)
    {
        // The entering collider needs at least two ParticleSystems among its children, and the
        // first two found are played.
        collider.GetComponentsInChildren<ParticleSystem>()[0].Play();
        collider.GetComponentsInChildren<ParticleSystem>()[1].Play();
        print("douze");
    }
}
