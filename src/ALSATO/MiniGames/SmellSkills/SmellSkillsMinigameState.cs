/*
 * Empty abstract base for smell skills animator states, typed to SmellSkillsMinigameWindow.
 */
using UnityEngine;

namespace ALSATO.MiniGames.SmellSkills
{
    public abstract class SmellSkillsMinigameState : BaseMinigameState<SmellSkillsMinigameWindow>
    {
    }
}
