/*
 * Empty abstract base for object analysis animator states, typed to ObjectAnalyzeMinigameWindow as
 * BaseMinigameState's argument.
 */
using UnityEngine;

namespace ALSATO.MiniGames.Fingerprint
{
    public abstract class ObjectAnalyzeMinigameState : BaseMinigameState<ObjectAnalyzeMinigameWindow>
    {
    }
}
