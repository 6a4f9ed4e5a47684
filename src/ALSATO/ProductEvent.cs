/*
 * A serializable game event whose listeners receive the Product concerned.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class ProductEvent : GameEvent<Product>
    {
    }
}
