using UnityEngine;
using LitJson;


// tile in level, tile is the basic unit in the level map
public class Tile : MonoBehaviour {

    /// <summary>
    /// Plain data holder; the fields are set by other scripts.
    /// </summary>
    public int index;
    public int sector;
    public bool bHaveObject;
    public bool bIsFinal;

    // Constructor
    public Tile() { }
} // class
