/*
 * Layers ambient sounds by cloning configured AudioSources and fading them in FixedUpdate.
 * ComplexAudioSource pairs a source with its fade speed and its volume ceiling. Start queues the
 * nature and calm-town layers. FirstStrike swaps the calm town for panic and scream layers, and
 * SendAmbulance and SendWilhelm add one-off layers. Layers move between the toFadeIn and toFadeOut
 * lists, and ResetVariables destroys a tracked clone once its volume is 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//Représente un son à gérer par l'ambiance manager
[Serializable]
public class ComplexAudioSource
{
    public AudioSource Audio;

    //Définit la vitesse à laquelle seront effectués les fadeIn/FadeOut 
    public float VitesseTransition = 0.3f;

    //Définit le volume maximum que pourra atteindre le son
    public float VolumeMax = 0.05f;

    public ComplexAudioSource(AudioSource audio)
    {
        Audio = audio;
    }

    public ComplexAudioSource(AudioSource audio, float vitesseTransition, float volumeMax)
    {
        this.Audio = audio;
        this.VitesseTransition = vitesseTransition;
        this.VolumeMax = volumeMax;
    }
}

public class AmbianceManagerScript : MonoBehaviour
{
    public ComplexAudioSource AmbulanceAudio;
    public ComplexAudioSource PlaneAudio;
    public ComplexAudioSource NatureAudio;
    public ComplexAudioSource ScreamAudio;
    public ComplexAudioSource TownCalmAudio;
    public ComplexAudioSource TownPanicAudio;
    public ComplexAudioSource TownScreamAudio;

    /// <summary>
    /// Sites pour lesquels on souhaite jouer de la nature.
    /// </summary>
    private ComplexAudioSource _nature;

    /// <summary>
    /// Sites pour lesquels on souhaite jouer l'ambulance.
    /// </summary>
    private ComplexAudioSource _ambulance;

    /// <summary>
    /// Sites pour lesquels on souhaite jouer les Wilhems.
    /// </summary>
    private ComplexAudioSource _wilhelm;

    private ComplexAudioSource _bruitAmbiant;

    //Liste des sons que l'on souhaite fadein
    private List<ComplexAudioSource> toFadeIn;

    //Liste des sons que l'on souhaite fadeout.
    private List<ComplexAudioSource> toFadeOut;

    // Use this for initialization
    void Start()
    {
        toFadeIn = new List<ComplexAudioSource>();
        toFadeOut = new List<ComplexAudioSource>();

        // Each layer plays from a clone of the configured source, so destroying the clone later
        // leaves the configured source untouched.
        _nature = new ComplexAudioSource(Instantiate(NatureAudio.Audio), NatureAudio.VitesseTransition, NatureAudio.VolumeMax);
        _bruitAmbiant = new ComplexAudioSource(Instantiate(TownCalmAudio.Audio), TownCalmAudio.VitesseTransition, TownCalmAudio.VolumeMax);

        toFadeIn.Add(_nature);
        toFadeIn.Add(_bruitAmbiant);
    }

    private void FixedUpdate()
    {
        if (toFadeIn != null && toFadeIn.Count > 0)
        {
            // In FixedUpdate, Time.deltaTime is the fixed step. With speed 0.3 and a 0.02 s step,
            // volume rises 0.006 per step, so from 0 a ceiling of 0.05 is passed after 9 steps
            // (0.054). FadeIn only changes sources that are playing.
            toFadeIn.ForEach(x => x.Audio.FadeIn(x.VitesseTransition, x.VolumeMax));
            // A layer leaves the fade-in list once its volume reaches its own ceiling.
            toFadeIn.RemoveAll(x => x.Audio.volume >= x.VolumeMax);
        }

        if (toFadeOut != null && toFadeOut.Count > 0)
        {
            // Entries whose AudioSource has been destroyed are skipped in this pass.
            toFadeOut.Where(x => x.Audio != null).ToList().ForEach(x => x.Audio.FadeOut(x.VitesseTransition));
            toFadeOut.RemoveAll(x => x.Audio.volume == 0);
        }

        // Runs after both passes, so a source just queued at volume 0 has already had one fade-in
        // step before this zero check could destroy it.
        ResetVariables();
    }


    public void FirstStrike()
    {
        Debug.Log("<Test");
       // Removing the calm layer from fade-in before queuing its fade-out keeps it from being
       // raised and lowered in the same step.
       toFadeIn.Remove(_bruitAmbiant);
       toFadeOut.Add(_bruitAmbiant);
       // These panic and scream clones are held only by toFadeIn, so ResetVariables never destroys
       // them.
       toFadeIn.Add(new ComplexAudioSource(Instantiate(TownPanicAudio.Audio), TownPanicAudio.VitesseTransition, TownPanicAudio.VolumeMax));
        toFadeIn.Add(new ComplexAudioSource(Instantiate(TownScreamAudio.Audio), TownScreamAudio.VitesseTransition, TownScreamAudio.VolumeMax));


    }

    public void SendAmbulance()
    {
        // Only one ambulance plays at a time. ResetVariables clears _ambulance after StopAmbulance
        // has faded it to 0, and that reopens this branch.
        if (_ambulance == null)
        {
            _ambulance = new ComplexAudioSource(Instantiate(AmbulanceAudio.Audio), AmbulanceAudio.VitesseTransition, AmbulanceAudio.VolumeMax);
            toFadeIn.Add(_ambulance);

            // Unity calls StopAmbulance by name after 10 seconds.
            Invoke("StopAmbulance", 10);
        }
    }

    public void StopAmbulance()
    {
        toFadeIn.Remove(_ambulance);
        toFadeOut.Add(_ambulance);
    }

    public void SendWilhelm()
    {
        // A new scream is created when none exists, when its source has been destroyed, or when
        // the previous one has stopped playing. The old reference is simply replaced.
        if (_wilhelm == null || _wilhelm.Audio == null || _wilhelm.Audio.isPlaying == false)
        {
            _wilhelm = new ComplexAudioSource(Instantiate(ScreamAudio.Audio), ScreamAudio.VitesseTransition, ScreamAudio.VolumeMax);
            toFadeIn.Add(_wilhelm);
        }
    }


    private void ResetVariables()
    {
        // Volume 0 marks the end of a fade-out. The clone's GameObject is destroyed and the field
        // cleared, which lets SendAmbulance and SendWilhelm create fresh ones.
        if (_nature != null && _nature.Audio != null && _nature.Audio.volume <= 0)
        {
            Destroy(_nature.Audio.gameObject);
            _nature = null;
        }

        if (_ambulance != null && _ambulance.Audio != null && _ambulance.Audio.volume <= 0)
        {
            Destroy(_ambulance.Audio.gameObject);
            _ambulance = null;
        }

        if (_wilhelm != null && _wilhelm.Audio != null && _wilhelm.Audio.volume <= 0)
        {
            Destroy(_wilhelm.Audio.gameObject);
            _wilhelm = null;
        }

        if (_bruitAmbiant != null && _bruitAmbiant.Audio != null && _bruitAmbiant.Audio.volume <= 0)
        {
            Destroy(_bruitAmbiant.Audio.gameObject);
            _bruitAmbiant = null;
        }
    }
}
