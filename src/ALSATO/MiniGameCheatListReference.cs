/*
 * Scene component that holds a reference to a MiniGameCheatList asset.
 */
using UnityEngine;

namespace ALSATO
{
    public class MiniGameCheatListReference : MonoBehaviour
    {
        public MiniGameCheatList miniGameList;
    }
}
