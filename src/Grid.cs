/*
 * Trains a four-unit Hopfield network on two patterns and stores its recall of the first pattern
 * after each training step in inspector fields. It also lays out an 8 by 8 grid of cells cloned
 * from the object's first child.
 */
using UnityEngine;
using pritatia;
using pritatia.HopfieldNetwork;

public class Grid : MonoBehaviour {

    public GameObject gridCell;
    GameObject firstCell;
    GameObject[,] cellArray = new GameObject[8,8];  // I want 8x8
    float cellScale = 1.25f;


    HopfieldNetwork hn;
    bool[] b1 = new bool[] { false, true, false, true };
    bool[] b2 = new bool[] { true, false, true, false };
    bool[] b3 = new bool[] { false, false, true, true };

    public float[] test1;
    public float[] test2;
    public float[] test3;

	// Use this for initialization
	void Start () {

        hn = new HopfieldNetwork(4);
        hn.TrainNetwork(b1);
        // test2 is the recall of b1 after learning b1 alone; test3 is the recall of b1 after b3's
        // weights have been added on top.
        test2 = BipolarUtils.BipolarToFloat(hn.PresentPattern(b1));
        hn.TrainNetwork(b3);
        test3 = BipolarUtils.BipolarToFloat(hn.PresentPattern(b1));
        BuildGrid();       
	}

    /// <summary>
    /// Fills rows top to bottom. Cell [0,0] is the object's first child; each later cell in a row
    /// sits cellScale to the right of its left neighbour, and each row starts under the previous
    /// row's first cell. E.g. with the first child at y = 2, row 1 sits at y = 0.75.
    /// </summary>
    void BuildGrid()
    {
        firstCell = transform.GetChild(0).gameObject;
        cellArray[0, 0] = firstCell;

        float startPos = firstCell.transform.position.y;

        for(int y = 0; y < cellArray.GetLength(0); y++)
        {
            for(int x = 0; x < cellArray.GetLength(1); x++)
            {
                // Skip 0, 0 since it already has a grid cell
                if(cellArray[y,x] != null)
                {
                    continue;
                }

                Vector3 pos;
                pos = new Vector3();

                // Only reached when y is 1 or more, since [0,0] is already filled, so the y - 1
                // lookup stays in range.
                if(x == 0)
                {
                    pos = cellArray[y - 1,x].transform.position;
                    pos.x = cellArray[y-1, x].transform.position.x;
                    pos.y = startPos;
                }
                else
                {
                    pos = cellArray[y, x-1].transform.position;
                    pos.x += cellScale;
                    pos.y = startPos;
                }

                GameObject gc = Instantiate(gridCell, pos, firstCell.transform.rotation) as GameObject;
                gc.transform.parent = transform;
                cellArray[y, x] = gc;
            }

            // Each row moves down by one cell size.
            startPos -= cellScale;
        }
    }
	// Update is called once per frame
	void Update () {
	
	}
}
