/*
 * A serializable game event whose listeners receive a clicked RestockButton.
 */
using System;
using ELRENOR;

namespace ALSATO
{
    [Serializable]
    public class RestockClicked : GameEvent<RestockButton>
    {
    }
}
