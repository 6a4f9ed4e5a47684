/*
 * What a character's state machine is told to do next: stateType names the state to enter (the state machine reads
 * it), subclasses carry the state's data.
 */
using System;

namespace ELRENOR
{
    public class BaseParam
    {
        public Type stateType;
    }
}
