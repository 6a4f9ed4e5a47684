/*
 * A luggage to search, handed by the cheat menu to a mini-game window that has a cheatLuggage field.
 */
using UnityEngine;

namespace ALSATO
{
    public class Luggage : ScriptableObject
    {
    }
}
