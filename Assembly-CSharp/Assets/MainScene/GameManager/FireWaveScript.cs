/*
 * Builds up a fire blast over repeated calls and then releases it to push buildings away. Each
 * GrowsUp spawns a rising particle effect and starts the looping audio, or raises its pitch.
 * BlowsUp swaps to the ding audio, spawns two more effects and enables _collider, so OnTriggerStay
 * can push rigidbodies tagged Building. PrepareToDelete then fades the audio, disables the
 * collider after 0.1 s and, after lifetime seconds, destroys every spawned object and this one.
 */
using System.Collections.Generic;
using UnityEngine;

public class FireWaveScript : MonoBehaviour
{
    /// <summary>
    /// Every spawned audio and effect object is added here so DeleteMe can destroy it; they are
    /// instantiated at world positions without a parent.
    /// </summary>
    private List<GameObject> FireWaveVFXs = new List<GameObject>();
    public float lifetime;
    public float puissance;
    public float pousseeVerticale;

    public GameObject FireWaveVFX;
    public AudioSource FireWaveAudio;
    public GameObject FireDingVFX;
    public AudioSource FireDingAudio;
    public GameObject SmokeVFX;
    private GameObject _currentFireWaveVFX;
    private AudioSource _currentFireWaveAudio;
    private GameObject _currentFireDingVFX;
    private AudioSource _currentFireDingAudio;
    private GameObject _currentSmokeVFX;
    private float _maxDistance;
    private bool stopAudio;

    public Collider _collider;

    private void Start()
    {
        // Renderer.material returns this renderer's own material instance, so setting alpha to 0
        // changes only this object.
        Material mat = GetComponent<Renderer>().material;
        mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, 0);
    }
    private void FixedUpdate()
    {
        // Once PrepareToDelete sets stopAudio, the fade-in stops being reapplied every physics
        // step, so it does not fight BeginFadeOut.
        if(_currentFireWaveAudio != null && !stopAudio)
        {
            _currentFireWaveAudio.FadeIn(0.1f,1);
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.tag == "Building")
        {
            // Half the x scale is the radius at which the push falls to zero; it is recomputed on
            // every stay call.
            _maxDistance = GetComponent<Collider>().transform.localScale.x / 2;
            RepousseObjet(other);
        }
    }

    public void PrepareToDelete()
    {
        stopAudio = true;
        BeginFadeOut();
        // The collider goes off after 0.1 s, and the spawned objects are destroyed after lifetime,
        // so the pushing ends well before the visuals do.
        Invoke("StopCollider", 0.1f);
        Invoke("DeleteMe", lifetime);
    }

    void StopCollider()
    {
        GetComponent<Collider>().enabled = false;
    }

    void DeleteMe()
    {
        FireWaveVFXs.ForEach(x => Destroy(x));
        Destroy(this.gameObject);
    }

    void BeginFadeOut()
    {
        // Cancelling first leaves only one pending fade-out chain if this is entered again.
        CancelInvoke("BeginFadeOut");
        if(_currentFireWaveAudio != null)
        _currentFireWaveAudio.FadeOut(_currentFireWaveAudio.volume/10, 0);
        if (_currentFireDingAudio != null)
        _currentFireDingAudio.FadeOut(_currentFireDingAudio.volume / 10, 0);
        // Repeats every 0.1 s until the wave audio reaches volume 0.
        if (_currentFireWaveAudio.volume != 0)
        {
            Invoke("BeginFadeOut", 0.1f);
        }
    }

    void RepousseObjet(Collider other)
    {
        Rigidbody actualRB = other.gameObject.GetComponent<Rigidbody>();
        Vector3 distance = actualRB.transform.position - transform.position;
        float hDistance = Tools.Hypothenuse(distance.x, distance.z);
        // Example: puissance 10 at half the radius gives t 0.5, so the factor is 5. Mathf.Lerp
        // clamps t, so at or beyond the radius the factor is 0. The force is still the whole
        // offset vector times that factor.
        hDistance /= _maxDistance;
        float puissanceFinale = Mathf.Lerp(puissance, 0, hDistance);
        actualRB.AddForce(distance * (puissanceFinale));
    }

    public void GrowsUp(int size)
    {
        if(_currentFireWaveAudio == null)
        {
            _currentFireWaveAudio = Instantiate(FireWaveAudio, transform.position, Quaternion.identity);
            FireWaveVFXs.Add(_currentFireWaveAudio.gameObject);
        }
        // The first call starts the audio at volume 0 for FixedUpdate to fade in; later calls
        // raise the pitch by 0.1 while it is below 1.
        if (!_currentFireWaveAudio.isPlaying)
        {
            _currentFireWaveAudio.volume = 0;
            _currentFireWaveAudio.Play();
        }
        else
        {
            if(_currentFireWaveAudio.pitch < 1)
            _currentFireWaveAudio.pitch += 0.1f;
        }
        _currentFireWaveVFX = Instantiate(FireWaveVFX, transform.position, Quaternion.identity);
        // Each growth effect is lifted 1.5 units and turned 90 degrees about x.
        _currentFireWaveVFX.transform.position += new Vector3(0, 1.5f, 0);
        _currentFireWaveVFX.transform.Rotate(new Vector3(90, 0, 0));
        FireWaveVFXs.Add(_currentFireWaveVFX);
        _currentFireWaveVFX.GetComponent<ParticleSystem>().Play();



    }
    public void BlowsUp()
    {
        if (_currentFireDingAudio == null)
        {
            _currentFireDingAudio = Instantiate(FireDingAudio, transform.position, Quaternion.identity);
            FireWaveVFXs.Add(_currentFireDingAudio.gameObject);
        }

        // GrowsUp must have run first, because this uses the wave audio it created.
        _currentFireWaveAudio.Stop();
        _currentFireDingAudio.Play();

        _currentFireDingVFX = Instantiate(FireWaveVFX, transform.position, Quaternion.identity);
        FireWaveVFXs.Add(_currentFireDingVFX);
        _currentFireDingVFX.GetComponent<ParticleSystem>().Play();

        _currentSmokeVFX = Instantiate(FireDingVFX, transform.position, Quaternion.identity);
        FireWaveVFXs.Add(_currentSmokeVFX);

        _currentSmokeVFX.GetComponent<ParticleSystem>().Play();

        // The push only applies from this point on, because before BlowsUp the collider is off.
        _collider.enabled = true;
    }
    public void Stop()
    {
        // SolManagerScript reaches this by SendMessage under the name Stop.
        PrepareToDelete();
    }
}
