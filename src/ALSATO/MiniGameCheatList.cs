/*
 * ScriptableObject holding a list of mini games; every time an instance is enabled it stores
 * itself in the static Instance, so the most recently enabled one is the one used.
 */
using UnityEngine;
using ELRENOR;
using TMPro;

namespace ALSATO
{
    public class MiniGameCheatList : ScriptableObject
    {
        public MiniGame[] games;
        public static MiniGameCheatList Instance;
        void OnEnable()
        {
            Instance = this;
        }
    }
}
