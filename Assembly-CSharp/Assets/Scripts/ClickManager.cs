using UnityEngine;

public abstract class ClickManager : MonoBehaviour
{
    /// <summary>
    /// Time of the last click.
    /// </summary>
    private float _lastClick;

    /// <summary>
    /// Define if the user is in a continuous click on the object.
    /// </summary>
    private bool _isContinuousClicking;

    /// <summary>
    /// Define the speed of the double click.
    /// </summary>
    public float doubleClickSpeed = 0.25f;

    /// <summary>
    /// Called on mouse down.
    /// </summary>
    public void OnMouseDown()
    {
        // Continuous click starts only if the button is held past the double-click window plus 0.1
        // s (0.35 s with the default 0.25); mouse up cancels it.
        Invoke("ContinuousClickStart", doubleClickSpeed + 0.1f);
    }

    /// <summary>
    /// Called on mouse up.
    /// </summary>
    public void OnMouseUp()
    {
        // Remove the actual continuous click check.
        CancelInvoke("ContinuousClickStart");

        // A press that has become a continuous click ends on release and counts as neither a
        // simple nor a double click.
        if (_isContinuousClicking)
        {
            // End the continuous click.
            ContinuousClickStop();

            return;
        }

        // Wait doubleClickSpeed + 0.1f, the execute.
        Invoke("SimpleClick", doubleClickSpeed + 0.1f);

        // A _lastClick of 0 means no earlier click is recorded.
        if (_lastClick == 0f)
        {
            _lastClick = Time.time;
        }
        else
        {
            // Get the time between the previous and the actual click.
            float durationBetweenClick = Time.time - _lastClick;

            // A second release within doubleClickSpeed cancels the pending simple click, so only
            // DoubleClick runs for the pair.
            if (durationBetweenClick <= doubleClickSpeed)
            {
                // Remove the simple click.
                CancelInvoke("SimpleClick");

                DoubleClick();
            }
            else
            {
                _lastClick = Time.time; 
            }
        }
    }

    /// <summary>
    /// Called when double click.
    /// </summary>
    public virtual void DoubleClick()
    {
    }

    /// <summary>
    /// Called when simple click.
    /// </summary>
    public virtual void SimpleClick()
    {
    }

    /// <summary>
    /// Called when the continuous click start.
    /// </summary>
    public virtual void ContinuousClickStart()
    {
        _isContinuousClicking = true;
    }

    /// <summary>
    /// Called when the continuous click stop.
    /// </summary>
    public virtual void ContinuousClickStop()
    {
        _isContinuousClicking = false;
    }
}
