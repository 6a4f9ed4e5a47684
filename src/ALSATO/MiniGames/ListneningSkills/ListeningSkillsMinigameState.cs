/*
 * Abstract animator-state base that ties listening-skills states to ListeningSkillsMinigameWindow.
 */
using UnityEngine;

namespace ALSATO.MiniGames.ListneningSkills
{
    public abstract class ListeningSkillsMinigameState : BaseMinigameState<ListeningSkillsMinigameWindow>
    {
    }
}
