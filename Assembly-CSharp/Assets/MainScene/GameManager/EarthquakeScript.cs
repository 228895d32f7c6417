/*
 * Spawns a ground wave at each shock position and passes it a running shock count: 1 first, 2
 * next.
 */
using UnityEngine;

public class EarthquakeScript : MonoBehaviour
{
    public GameObject GroundWave;
    private int _shockNumber = 0;

    //called from SolManagerScript on each simple click
    public void Shock(Vector3 position)
    {
        _shockNumber++;
        GameObject wave = Instantiate(GroundWave, position, Quaternion.identity);
        wave.GetComponent<GroundWaveScript>().Shock(_shockNumber);
    }
}
