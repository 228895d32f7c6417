/*
 * Adds points only while canScore is set. Each gain shows DollarFX for dollarTime seconds and
 * pulses the animator's scoreUp flag for 0.1 s. Repeated gains cancel and restart the dollar
 * timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreManagerScript : MonoBehaviour
{
    public int actualScore;
    public GameObject musiqueManager;
    public GameObject DollarFX;

    public Text scoreText;

    private bool isChaos;

    public Animator scoreAnimator;

	public bool canScore;
    public float dollarTime = 1f;

    public void ScoreUp(int _nmb)
    {
		if (canScore) {
            CancelInvoke("EndDollar");
            DollarFX.SetActive(true);
            Invoke("EndDollar", dollarTime);
            
            scoreAnimator.SetBool("scoreUp", true);
            Invoke("EndScoreAnim", 0.1f);
            

			// The check uses the score before this gain is added. Chaos music is therefore
			// requested once, on the first gain after the total exceeds 1000.
			if (musiqueManager != null && actualScore > 1000 && !isChaos) {
				isChaos = true;
				musiqueManager.SendMessage ("StartChaos", SendMessageOptions.DontRequireReceiver);
			}

			actualScore += _nmb;
			scoreText.text = "Score = " + actualScore;
		}
    }

    void EndScoreAnim()
    {
        scoreAnimator.SetBool("scoreUp", false);
    }

    void EndDollar()
    {
        DollarFX.SetActive(false);
    }
}
