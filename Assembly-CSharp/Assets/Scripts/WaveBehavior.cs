using UnityEngine;

public class WaveBehavior : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Exposed to the inspector only; nothing here reads these values.
    /// </summary>
    public float heightScale ;
    public float scale;
    void FixedUpdate()
    {

    }
}
