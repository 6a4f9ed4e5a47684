/*
 * A serializable game event whose payload is an IngredientButton.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class IngredientClicked : GameEvent<IngredientButton>
    {
    }
}
