/*
 * What the hero's work on a button gives (a loot, a restock, an item to cook): executed when the work finishes, if
 * it can be.
 */
using System;

namespace ALSATO
{
    [Serializable]
    public abstract class ServiceResult
    {
        public abstract bool CanExecute();

        public abstract void Execute();
    }
}
