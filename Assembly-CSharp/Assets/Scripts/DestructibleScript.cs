using UnityEngine;
using UnityEngine.AI;

public class DestructibleScript : MonoBehaviour {

    public int HP;
    public int destructionScore;
    public int EarthDamge;
    public int FirePointPerSecond;

    // Use this for initialization
    void Start()
    {
        _scoreManagerScript = GameObject.Find("ScoreManager").GetComponent<ScoreManagerScript>();
    }
	
    /// <summary>
    /// Example of force value : 1000
    /// </summary>
    public float minimalForce;

    public ScoreManagerScript _scoreManagerScript;

    public bool isOnFire;
    public GameObject FireFX;
    public float fireTime;
    public bool _isBuilding;
    public Mesh destoryedBuilding;
    public bool canBeLit;
    public bool shouldHaveNavMesh;
    public bool getNavMesh;

    void OnTriggerEnter(Collider other)
    {
        switch (other.tag)
        {
            //if destructible get ground from the Floor 
            case "Ground":
                // Quake damage is the wave's force times EarthDamge, so the Ground collider must
                // carry a GroundWaveScript.
                Damage(other.gameObject.GetComponent<GroundWaveScript>().force * EarthDamge);
                break;
            
            //if destructible get LIT (fire)
            case "Fire":
                if (canBeLit)
                {
                    StartFire();
                }
                break;
            default:
                break;
        }
    }

    void OnCollisionEnter(Collision other)
    {
        
        //if bulding get LIT (fire)
        if (other.collider.tag == "Destructible")
        {
            // Fire spreads by contact with a burning destructible, even when canBeLit is false.
            if (other.gameObject.GetComponent<DestructibleScript>().isOnFire){
                StartFire();
            }
//if Destructible should have a navMesh and get the one from another destructible
            if (other.collider.gameObject.GetComponent<DestructibleScript>().shouldHaveNavMesh){
                // Touching a destructible flagged shouldHaveNavMesh stops and disables this agent
                // once; clearing getNavMesh keeps it from repeating.
                if (shouldHaveNavMesh && getNavMesh){
                    GetComponent<NavMeshAgent>().Stop();
                    GetComponent<NavMeshAgent>().enabled = false;
                    getNavMesh = false;
                }
            }
        }

        //if destructible crushed
        float _otherForce = Mathf.Abs(other.impulse.x) + Mathf.Abs(other.impulse.y) + Mathf.Abs(other.impulse.z);
        if (_otherForce > minimalForce) {
            Damage((int) Mathf.Ceil(_otherForce));
        }
    }

    /// <summary>
    /// Score never exceeds the HP left. With HP 30 and a hit of 50, HP ends at -20 and the score is
    /// 30 plus destructionScore.
    /// </summary>
    void Damage(int _dmg)
    {
        //remove damage from destructable HP
        HP -= _dmg;

        if (HP <= 0) {
            //get back if destructable if destroyed
            _scoreManagerScript.ScoreUp(HP + _dmg);

            //Get score if destroyed
            _scoreManagerScript.ScoreUp(destructionScore);
            Destroyed();
        }
        else
        {
            //get points if not destroyedyet
            _scoreManagerScript.ScoreUp(_dmg);
        }
    }

    void Destroyed()
    {
        CrushingScript _cScript = GetComponent<CrushingScript>();
        if (_cScript != null) {
            _cScript.StartCrushing();
        }

        // Buildings stay as a ruined mesh with the collider and gravity off, so they take no more
        // hits.
        if (!_isBuilding){
            Destroy(gameObject);
        }
        else{
            GetComponent<MeshFilter>().mesh = destoryedBuilding;
            GetComponent<Collider>().enabled = false;
            GetComponent<Rigidbody>().useGravity = false;
        }
    }

    void StartFire()
    {
        // FireScore starts only on first ignition; relighting restarts the EndFire timer, so a
        // fire that keeps being relit never stops scoring.
        if (!isOnFire){
            //get score for first time
            FireScore();
        }
        //end previous fire
        CancelInvoke("EndFire");

        isOnFire = true;
        FireFX.SetActive(true);

        //end fire after firetime
        Invoke("EndFire", fireTime);
    }

    /// <summary>
    /// Reschedules itself each second until EndFire cancels it.
    /// </summary>
    void FireScore(){
        _scoreManagerScript.ScoreUp(FirePointPerSecond);
        Invoke("FireScore", 1f);
    }

    void EndFire()
    {
        CancelInvoke("FireScore");
        isOnFire = false;
        FireFX.SetActive(false);
    }

}
