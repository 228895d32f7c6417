/*
 * Runs a timed round in which the gesture overrides from ClickManager spawn attacks at the ground
 * point under the cursor. A single click shocks one shared earthquake. Repeated double clicks grow
 * a fire wave and blow it up on the numberOfClickFireWave-th click. A held click drags a wind wave
 * until release. Playgame starts a once-per-second countdown; when it ends, scoring stops and the
 * damage panel shows, and quitting or restarting saves a better score locally and possibly to the
 * server.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;
using DataAccess;
using System;
using AlmeVel.Core;

public class SolManagerScript : ClickManager
{
    public Camera camera;
    public GameObject WaveSol;
    public GameObject WaveFeu;
    public GameObject WaveVent;
    public GameObject AmbianceManager;
    public GameObject MusicManager;


    /// <summary>
    /// Every gesture handler checks this flag, so input does nothing before TruePlay and after the
    /// countdown ends.
    /// </summary>
    public bool _isGameOn = false;
    public int maxTime = 60;
    private int timeLeft;
    public Text timeText;

    //groundWaveVariable
    public float timeBetweenGroundWave;
    private Vector3 _groundWavePosition = Vector3.zero;

    //WindWaveVariable
    private GameObject _actualWindWave;
    //FireWaveVariable
    public int numberOfClickFireWave;
    /// <summary>
    /// These two fields are reset by StopGroundWave.
    /// </summary>
    private bool _isMakingGroundWave = false;
    private int _groundWaveNumber = 0;
    public GameObject _actualFireWave;
    public bool _isMakingFireWave = false;
    public int _fireWaveNumber = 0;
    public bool _fireWaveCD = false;

    public GameObject Earthquake;
    private GameObject _currentEarthquake;
    /// <summary>
    /// Lets AmbianceManager's FirstStrike run only once, on whichever attack comes first.
    /// </summary>
    private bool isFirstClick = true;
    private Vector3 _clickLocation;

    public AudioSource MusiqueDouce;
    public AudioSource Jackpot;

    public ScoreManagerScript _scoreScript;

    //apres le jeu

    public GameObject endGamePanel;
    public GameObject pauseGamePanel;
    public GameObject startGamePanel;
    public Text endScoreTextUI;


    private void Start()
    {
        _isGameOn = false;
        startGamePanel.SetActive(true);
        timeLeft = maxTime;


    }
    private void FixedUpdate()
    {
        if (_actualWindWave != null)
        {
            // The wind wave follows the cursor's ground hit on each physics step; if the ray
            // misses, it stays where it was.
            if (_actualWindWave.tag == "Wind")
            {
                LayerMask layerMask = 256; //ground layer
                RaycastHit hit;
                Ray ray = camera.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out hit, 500, layerMask))
                {
                    var position = hit.point;
                    _actualWindWave.transform.position = position;
                }
            }
            
        }

        

        
        
    }
    public override void SimpleClick()
    {
        if (_isGameOn)
        {
            LayerMask layerMask = 256; //ground layer
            RaycastHit hit;
            Ray ray = camera.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit, 500, layerMask))
            {
                // On a miss _clickLocation keeps the previous click's point, which is Vector3.zero
                // before any hit.
                _clickLocation = hit.point;
            }
            // A single earthquake instance is created lazily and reused for every click.
            if(_currentEarthquake == null)
            {
                _currentEarthquake = Instantiate(Earthquake);
            }
            _currentEarthquake.GetComponent<EarthquakeScript>().Shock(_clickLocation);

            if(AmbianceManager != null && isFirstClick)
            {
                isFirstClick = false;
                AmbianceManager.GetComponent<AmbianceManagerScript>().FirstStrike();
            }
        }
    }

    void StopGroundWave()
    {
        _groundWaveNumber = 0;
        _isMakingGroundWave = false;
    }


    //FIRE WAVE

    public override void DoubleClick()
    {
        if (_isGameOn && !_fireWaveCD)
        {
            // Another double click within timeBetweenGroundWave cancels the pending StopFireWave,
            // so the same fire wave keeps growing.
            CancelInvoke("StopFireWave");
            Vector3 position = Vector3.zero;
            if (!_isMakingFireWave)
            {
            
                LayerMask layerMask = 256; //ground layer
                RaycastHit hit;
                Ray ray = camera.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out hit, 500, layerMask))
                {
                    position = hit.point;
                }
                _isMakingFireWave = true;
                _actualFireWave = Instantiate(WaveFeu, position, Quaternion.identity);
            }
            
            _fireWaveNumber++;

            var _fireWaveScript = _actualFireWave.GetComponent<FireWaveScript>();
            //grow up the Fire
            _fireWaveScript.GrowsUp(_fireWaveNumber);

            // Example: with numberOfClickFireWave 3, clicks 1 and 2 grow the wave and each
            // schedules its cancellation, and click 3 blows it up.
            if (_fireWaveNumber < numberOfClickFireWave)
            {
                Invoke("StopFireWave", timeBetweenGroundWave);
            }
            else
            {
                _fireWaveScript.BlowsUp();
                _actualFireWave.SendMessage("PrepareToDelete", SendMessageOptions.DontRequireReceiver);
                // _actualFireWave is cleared so StopFireWave is not aimed at the released wave;
                // the 0.1 s cooldown then resets the counter and lets a new wave start.
                _fireWaveCD = true;
                _actualFireWave = null;
                Invoke("EndFireWaveCD", 0.1f);

            }
            base.DoubleClick();
            if (AmbianceManager != null && isFirstClick)
            {
                isFirstClick = false;
                AmbianceManager.GetComponent<AmbianceManagerScript>().FirstStrike();
            }
        }
    }

    void StopFireWave()
    {
        // Stop makes the wave begin its own fade-out before the object is destroyed here.
        _actualFireWave.SendMessage("Stop", SendMessageOptions.DontRequireReceiver);
        _fireWaveNumber = 0;
        _isMakingFireWave = false;
        Destroy(_actualFireWave);
    }
    void EndFireWaveCD()
    {
        _fireWaveCD = false;
        _fireWaveNumber = 0;
        _isMakingFireWave = false;
    }

    //WIND WAVE
    public override void ContinuousClickStart()
    {
        if (_isGameOn) {
            LayerMask layerMask = 256; //ground layer
            RaycastHit hit;
            Vector3 position = Vector3.zero;
            Ray ray = camera.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit, 500, layerMask))
            {
                position = hit.point;
            }
            _actualWindWave = Instantiate(WaveVent, position, Quaternion.identity);
            base.ContinuousClickStart();
            if (AmbianceManager != null && isFirstClick)
            {
                isFirstClick = false;
                AmbianceManager.GetComponent<AmbianceManagerScript>().FirstStrike();
            }
        }
    }

    public override void ContinuousClickStop()
    {
        if (_actualWindWave != null)
        {
            // PrepareDestroy detaches the wind audio before the wave is destroyed, so the sound
            // can fade out on its own.
            _actualWindWave.GetComponent<WindWaveScript>().PrepareDestroy();
            Destroy(_actualWindWave);
        }
        base.ContinuousClickStop();
    }
    public void Playgame()
    {
        // The game starts 0.5 s after the button, while scoring and hiding the panel happen at
        // once.
        Invoke("TruePlay", 0.5f);
        _scoreScript.canScore = true;
        startGamePanel.SetActive(false);
    }
    void TruePlay()
    {
        _isGameOn = true;
        TimeUpdate();
    }
    void TimeUpdate()
    {
        // The count drops before display, so maxTime 60 first shows 59; values below 10 get a
        // leading zero, e.g. "00 : 05".
        timeLeft--;
        if(timeLeft < 10)
        {
            timeText.text = "00 : 0" + timeLeft;
        }
        else
        {
            timeText.text = "00 : " + timeLeft;
        }
        if (timeLeft <= 0)
        {
            _isGameOn = false;
            _scoreScript.canScore = false;
            EndingWindow();
        }
        else{
            // Invoke runs on scaled time, so Time.timeScale 0 from SetPause also halts this
            // countdown.
            Invoke("TimeUpdate", 1f);
        }
    }
    public void PauseGame()
    {
        SetPause(true);
    }
    void SetPause(bool value)
    {
        pauseGamePanel.SetActive(value);

        if (!value)
        {
            Time.timeScale = 1;
        }
        else
        {
            Time.timeScale = 0;
        }

    }
    public void UnPauseGame()
    {
        SetPause(false);
    }
    public void QuitGame()
    {
        SetPause(false);
        // Saving happens on quit only when the round is not running, i.e. it has ended or never
        // started.
        if (!_isGameOn)
        {
            SaveData();
            EndPanelShow(false);
        }
        LoadMenuScene();
    }
    void LoadMenuScene()
    {
        SceneManager.LoadScene("MenuScene");
    }
    void EndingWindow()
    {
        EndPanelShow(true);
        MusicManager.GetComponent<MusiqueManagerScript>().Stop();
        Jackpot.Play();
        // The soft music starts once the jackpot clip's length has passed.
        Invoke("playMusiqueDouce", Jackpot.clip.length);
        endScoreTextUI.text = "Vous avez causé " + _scoreScript.actualScore + " $ de dégâts!";


    }
    void playMusiqueDouce()
    {
        MusiqueDouce.Play();

    }
    void EndPanelShow(bool value)
    {
        endGamePanel.SetActive(value);

    }
    public void restartGame()
    {
        SaveData();
        EndPanelShow(false);
        SetPause(false);
        SceneManager.LoadScene("MainScene");
    }

    //BDD

    void SaveData()
    {
        // GetInt returns 0 for a missing key, so any positive first score is saved locally before
        // the server is checked.
        if (PlayerPrefs.GetInt("currentScore") < _scoreScript.actualScore)
        {
            PlayerPrefs.SetInt("currentScore", _scoreScript.actualScore);
            List<Score> scores = null;
            try
            {
                // If fetching throws, scores stays null and nothing is sent to the server.
                scores = Connector.GetScores(100).ToList();
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }

            if (scores != null)
            {
                // Submits when the fetched list has fewer than 100 entries, or when the score
                // beats its lowest value.
                if (scores.Count < 100 || scores.MinBy(x => x.Value).Value < _scoreScript.actualScore)
                {
                    AddDataToServer();
                }
            }
        }
    }
    void AddDataToServer()
    {
        try
        {
            Connector.AddScore(PlayerPrefs.GetString("currentName"), _scoreScript.actualScore);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }
}
