/*
 * Plays calm music from a cloned AudioSource at start. StartChaos, reached by name through
 * SendMessage, stops that music and clones the chaos source instead.
 */
using UnityEngine;

public class MusiqueManagerScript : MonoBehaviour
{
    public AudioSource calmMusic;
    public AudioSource ChaosMusic;

    private AudioSource _currentMusique;

    // Use this for initialization
    void Start()
    {
        _currentMusique = Instantiate(calmMusic);
    }

    private void StartChaos()
    {
        _currentMusique.Stop();
        _currentMusique = Instantiate(ChaosMusic);
    }

public void Stop(){
	_currentMusique.Stop();
}
}
