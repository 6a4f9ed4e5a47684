/*
 * An outfit a customer model can wear.
 */
using System;

namespace ALSATO
{
    [Serializable]
    public class CustomerOutfit
    {
        public Outfit outfit;
    }
}
