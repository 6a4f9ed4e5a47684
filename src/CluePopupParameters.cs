/*
 * Cinematic popup parameters that add the clue a CluePopup displays.
 */
using UnityEngine;

public class CluePopupParameters : CinePopupParameters
{
    public Clue clueToUnlock;
}
