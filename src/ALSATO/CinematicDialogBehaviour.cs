/*
 * The timeline behaviour of a cinematic dialog line; a character keeps the one its balloon comes from.
 */
using System;
using UnityEngine.Playables;

namespace ALSATO
{
    [Serializable]
    public class CinematicDialogBehaviour : PlayableBehaviour
    {
    }
}
