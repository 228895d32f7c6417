/*
 * Widens the object in x and z by speed on each physics step until its x scale reaches force times
 * sizeRatio (force 5, ratio 2 gives 10), then destroys it.
 */
using UnityEngine;

public class GroundWaveScript : MonoBehaviour
{
    private static int _number = 0;
    public int force;
    public float speed;
    public float sizeRatio = 2;

    private void FixedUpdate()
    {
        if (transform.localScale.x < force * sizeRatio)
        {
            transform.localScale += new Vector3(speed, 0, speed);

        }
        else
        {
            Destroy(this.gameObject);
        }
    }
    public void Shock(int number)
    {
        // Stores the number in a static field shared by all instances.
        _number = number;
    }

    
}
