/*
 * Drives the main menu, showing one canvas from GameCanvas at a time through NextScene. The player
 * profile (name, score and an existence flag) is kept in PlayerPrefs. Up to 100 scores are fetched
 * from Connector at start and feed both the best-score line and the high-score list. StartGame
 * plays a clip and loads MainScene only after the clip finishes. GameText entries 0, 1 and 2 show
 * the best score, the profile summary and the name.
 */
using DataAccess;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using AlmeVel.Core;
using System;

public class MenuManager : MonoBehaviour {

	public List<GameObject> GameCanvas = new List<GameObject>();
	public List<Text> GameText = new List<Text>();
	public GameObject backProfilButton;
	public InputField profilInputField;
    public List<Score> bestScores;

    private bool switchSound;

	private int currentWindows;
	private int newProfilDetected;

	public GameObject warningNamePanel;
	public GameObject warningDataPanel;
	public GameObject contentScroll;
	public int offSet;
	public GameObject windowsScore;
	public AudioSource _audio;
	public AudioClip _audioClip;

	// Use this for initialization
	void Start () {
        switchSound = true;
		StartMenu ();
	}
	//Start Menu
	void StartMenu(){
		// profilExisting reads 0 when it is unset, so a player with no saved profile goes to
		// canvas 1 to create one. ApplyChanes later stores 1.
		newProfilDetected = PlayerPrefs.GetInt ("profilExisting");
		if (newProfilDetected<1) {
			NextScene (1);
		} else {
			GetCurrentprofil ();
		}

        Debug.Log("Entrée");

        // A failing fetch leaves bestScores as it was and writes a connection error into the
        // best-score text instead of stopping the menu.
        try
        {
            bestScores = Connector.GetScores(100).ToList();
            Debug.Log("Appel OK");
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
            GameText[0].text = "Erreur de connection";
        }

        Debug.Log("Appel passé");

        // This guard matters because MaxBy throws on an empty sequence.
        if (bestScores != null && bestScores.Count > 0)
        {
            //Display best score overall.
            Score actualBestScore = bestScores.MaxBy(x => x.Value);
            GameText[0].text = actualBestScore.Name + " : " + actualBestScore.Value;
        }
    }
	//Get Existing User
	void GetCurrentprofil(){
		int currentScore = PlayerPrefs.GetInt ("currentScore");
		string currentName = PlayerPrefs.GetString ("currentName");
		SetTextProfil ();
		NextScene (0);
	}
	//Create New User data
	public void CreateNewProfil(){
		if (profilInputField.text != string.Empty) {
			// Typing a different name while a profile exists opens the warning panel. From there,
			// undoChanges cancels, and ApplyChanes overwrites the profile and resets its score to
			// 0.
			if (profilInputField.text != PlayerPrefs.GetString ("currentName") && newProfilDetected > 0) {
				WarningSavePanel (true);
			} else {
				ApplyChanes ();
			}
		} else {
			WarningNoNamePanel (true);
		}
	}
	//Back to Menu
	public void BackToMenu(){
		NextScene (0);
	}
	//On NO  name input
	void WarningNoNamePanel(bool value){
		warningNamePanel.SetActive (value);
	}
	//on data effacements
	void WarningSavePanel(bool value){
		warningDataPanel.SetActive (value);
	}
	//On new data confirm
	public void ApplyChanes(){
		PlayerPrefs.SetInt ("currentScore", 0);
		PlayerPrefs.SetString ("currentName", profilInputField.text);
		newProfilDetected = 1;
		PlayerPrefs.SetInt ("profilExisting", newProfilDetected);
		SetTextProfil ();
		NextScene (0);
	}
	//On change abort
	public void undoChanges(){
		profilInputField.text = string.Empty;
		WarningSavePanel (false);
	}
	//Clear No name Warning
	public void NoNameWArningClear(){
		WarningNoNamePanel (false);
	}
	//Set profil text
	void SetTextProfil(){
		string currentName = PlayerPrefs.GetString ("currentName");
		string currentScore = PlayerPrefs.GetInt ("currentScore").ToString ();
		GameText [2].text = currentName;
		GameText [1].text = currentName + " : " + currentScore;
	}
	//Change to profil Menu
	public void ProfilWindow(){
		NextScene (1);
	}
	//Main Scene Manager
	private void NextScene(int next){
		// Hides whichever canvas is current before showing the new one. currentWindows starts at
		// 0, so the first call hides canvas 0.
		GameCanvas [currentWindows].SetActive (false);
		switch (next) {
		case 0:
			GameCanvas [next].SetActive (true);
			break;
		case 1:
			// The back button is hidden for a first-time player, who has no profile to return to.
			if (newProfilDetected < 1) {
				backProfilButton.SetActive (false);
			} else {
				backProfilButton.SetActive (true);
			}
			GameCanvas [next].SetActive (true);
			break;
		// Case 2 loads MainScene instead of showing a canvas, yet currentWindows is still set to 2
		// below.
		case 2:
			SceneManager.LoadScene ("MainScene");
			break;
		case 3:
			GameCanvas [next].SetActive (true);
			break;
		}
		currentWindows = next;
	}
	//Level Manager
	public void StartGame(){
		StartCoroutine( playSound(_audioClip));
	}

	IEnumerator playSound(AudioClip sound) 
	{
		_audio.clip = sound;
		_audio.Play();

		// Waits frame by frame until the clip stops, so the sound is heard in full before the
		// scene changes.
		while( _audio.isPlaying )
		{
			yield return null;
		}
		NextScene(2);
	}

    //Quit the game
    public void QuitGame(){
		Application.Quit ();
	}
    //Best score manager
    public void ShowHightScore()
    {
        SetPanelHighScore();
        NextScene(3);
    }

    private void SetPanelHighScore()
    {
        int scoreMax = 0;
        int panelHeight = 0;
        // Caps the list at 20 rows.
        if (bestScores.Count > 20)
        {
            scoreMax = 20;
        }
        else
        {
            scoreMax = bestScores.Count;
        }
        // Rows are 200 units tall with offSet between them. For example, 20 rows and offSet 10
        // give 20*200 + 19*10 = 4190, and the content is then moved to -2095.
        panelHeight = (scoreMax * 200) + (scoreMax - 1) * offSet;
        contentScroll.GetComponent<RectTransform>().sizeDelta = new Vector2(0, panelHeight);
        contentScroll.GetComponent<RectTransform>().localPosition = new Vector3(0, -panelHeight / 2, 0);

        for (int i = 0; i < scoreMax; i++){
            GameObject tScore = Instantiate(windowsScore);
            tScore.transform.SetParent(contentScroll.transform);
            tScore.transform.localScale = Vector3.one;
            tScore.GetComponent<RectTransform>().offsetMax = Vector3.zero;
            tScore.GetComponent<RectTransform>().offsetMin = Vector3.zero;
            tScore.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 200);
            // The centre of row i sits 100 below that row's top. With offSet 10, row 0 is at -100
            // and row 1 at -310.
            int offSetPos = -i * 200 - 100 - offSet * i;
            tScore.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, offSetPos, 0);
            // The Text children are read in order as rank, name and value, so the prefab must list
            // them in that order.
            tScore.GetComponentsInChildren<Text>()[0].text = (i + 1).ToString();
            tScore.GetComponentsInChildren<Text>()[1].text = bestScores[i].Name;
            tScore.GetComponentsInChildren<Text>()[2].text = bestScores[i].Value.ToString();
        }
    }
    
}
