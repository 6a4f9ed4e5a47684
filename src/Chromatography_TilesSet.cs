/*
 * Asset holding two sprite arrays: tiles and resultTiles.
 */
using UnityEngine;

public class Chromatography_TilesSet : ScriptableObject
{
    public Sprite[] tiles;
    public Sprite[] resultTiles;
}
