/*
 * Fades the attached AudioSource by 0.1 every 0.1 s: in until it reaches volumeMax, or out until
 * 0, at which point the object destroys itself.
 */
using UnityEngine;

public class WindAudioScript : MonoBehaviour {

    public float volumeMax = 1;

    public void BeginFadeIn()
    {

        print("coucou");
        FadeIn();
    }

    void FadeIn()
    {
        // From volume 0 this reaches 1 after ten steps, about one second.
        GetComponent<AudioSource>().volume += 0.1f;
        if (GetComponent<AudioSource>().volume < volumeMax)
        {
            Invoke("FadeIn", 0.1f);
        }
    }


    public void BeginFadeOut()
    {
        print("coucou");
        FadeOut();
    }

    void FadeOut()
    {
        GetComponent<AudioSource>().volume -= 0.1f;

        if (GetComponent<AudioSource>().volume > 0)
        {
            Invoke("FadeOut", 0.1f);

        }
        else
        {
            // Ending the fade-out destroys the whole audio object, which WindWaveScript has
            // already detached.
            Destroy(this.gameObject);
        }
    }
}
