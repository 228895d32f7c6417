/*
 * On mouse release, casts a ray from the camera through the cursor against layer 8 within 500
 * units. It then spawns the Earthquake prefab when no current instance exists.
 */
using UnityEngine;

public class FloorManagerScript : MonoBehaviour
{
    public Camera camera;
    public GameObject Earthquake;
    private GameObject _currentEarthquake;

    public void OnMouseUp()
    {
        LayerMask mask = 1 << 8;

        RaycastHit hit;
        Ray r = camera.ScreenPointToRay(Input.mousePosition);

        if (Physics.Raycast(r, out hit, 500, mask))
        {
        }
        if (_currentEarthquake == null)
        {
            _currentEarthquake = Instantiate(Earthquake);
        }
    }

}
