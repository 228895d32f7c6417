using UnityEngine;

public class Gridgenerator : MonoBehaviour
{
    public int X;
    public int Y;

    public GameObject cube;
    // Start is called before the first frame update
    void Start()
    {
        CreateGrid();
    }

    private void CreateGrid() {

        for (int x = 0; x < X; x++)
        {
            for (int y = 0; y < Y; y++)
            {
                // Cells sit one unit apart, offset by -50, so X = 100 spans x from -50 to 49.
                GameObject obj = Instantiate(cube, new Vector3(x - 50, 0, y - 50), Quaternion.identity);
                obj.transform.parent = transform ;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
