/*
 * A bonus that a shop upgrade gives when the upgrade is applied; each kind of bonus says in Apply what it gives.
 */
using UnityEngine;

namespace ALSATO.Bonus
{
    public abstract class Bonus : ScriptableObject
    {
        public abstract void Apply();
    }
}
