/*
 * A serializable game event whose listeners receive a clicked ProductButton.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class ProductClicked : GameEvent<ProductButton>
    {
    }
}
