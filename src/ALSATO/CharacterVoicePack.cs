/*
 * The sounds a character's voice makes.
 */
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class CharacterVoicePack : ScriptableObject
    {
        public SFX sendCustomerToStation;
    }
}
