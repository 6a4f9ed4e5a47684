/*
 * Smell-skills preset: GetASetup returns one of the setup names at random, and the flavour field
 * shows in the inspector only when fixedFlavour is ticked.
 */
using UnityEngine;
using UnityEngine.UI;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine.Serialization;

namespace ALSATO.MiniGames.SmellSkills
{
    public class SmellSkillsMinigamePreset : MiniGamePreset
    {
        public enum Flavour { Flavour1, Flavour2, Flavour3, Flavour4, Flavour5, Flavour6, Flavour7, Flavour8 }

        public string[] setups;

        public bool fixedFlavour = false;
        [ConditionalHide("fixedFlavour")]
        public Flavour flavour;

        public string GetASetup()
        {
            return setups.GetElementAtRandomIndex();
        }
    }
}
