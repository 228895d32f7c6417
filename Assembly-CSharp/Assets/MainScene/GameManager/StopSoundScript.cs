/*
 * Toggles all game audio through the global AudioListener volume between 0 and 1 and swaps the
 * button sprite to match; switchSound true means sound is on.
 */
using UnityEngine;
using UnityEngine.UI;

public class StopSoundScript : MonoBehaviour
{
    private bool switchSound;

    public Sprite soundOn;
    public Sprite soundOff;

    public Image buttonImage;

    private void Start()
    {
        switchSound = true;
    }

    private void Update()
    {
    }

    public void StopSound()
    {
        if(switchSound){
            switchSound = false;
            buttonImage.sprite = soundOff;
            AudioListener.volume = 0;

        }else{
            switchSound = true;
            buttonImage.sprite = soundOn;
            AudioListener.volume = 1;
        }
    }
    

}
