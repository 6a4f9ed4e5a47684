/*
 * Holds the sprite a tile must show to belong here, and whether a tile already occupies the slot.
 */
using UnityEngine;

public class Chromatography_Slot : MonoBehaviour
{
    [HideInInspector]
    public Sprite correctTile;

    [HideInInspector]
    public bool taken;
}
