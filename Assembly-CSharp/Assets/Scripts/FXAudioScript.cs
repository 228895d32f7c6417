/*
 * Fades its AudioSource in or out by rescheduling itself with Invoke, changing volume by 0.1 times
 * Time.deltaTime on each call. Fading in stops once volume reaches VolumeMax, and fading out
 * destroys the object once volume reaches VolumeMin.
 */
using UnityEngine;

public class FXAudioScript : MonoBehaviour
{
    public float VolumeMin;

    public float VolumeMax = 1f;

	public void BeginFadeIn()
	{
		FadeIn();
	}

	private void FadeIn()
    {
        GetComponent<AudioSource>().volume += .1f * Time.deltaTime;
        if (GetComponent<AudioSource>().volume < VolumeMax)
            Invoke("FadeIn", .1f);
    }

	public void BeginFadeOut()
	{
		FadeOut();
	}

	private void FadeOut()
    {
        GetComponent<AudioSource>().volume -= .1f * Time.deltaTime;

        if (GetComponent<AudioSource>().volume > VolumeMin)
            Invoke("FadeOut", .1f*Time.deltaTime);
        else
            Destroy(this.gameObject);

    }
}
