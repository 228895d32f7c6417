/*
 * Spawns a crushing effect and its sound at the bottom of this object, found by subtracting half
 * its local Y scale from its position.
 */
using UnityEngine;

public class CrushingScript : MonoBehaviour
{
    public GameObject CrushingVFX;
    public AudioSource CrushingAudio;

//called from DestructibleScript
    public void StartCrushing() { 
        Vector3 fxPos = new Vector3(transform.position.x, transform.position.y - transform.localScale.y / 2f, transform.position.z);
        Instantiate(CrushingVFX, fxPos, Quaternion.identity);
        Instantiate(CrushingAudio, fxPos, Quaternion.identity);
    }
}
