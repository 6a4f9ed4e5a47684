/*
 * Gesture kinds are bit flags, so one value can combine several; for example, SingleSwipe |
 * GaugeTouch = 0x41.
 */
using System;

namespace ALSATO
{
    [Flags]
    public enum GestureType
    {
        SingleSwipe = 0x01,
        LoopSwipe = 0x02,
        SingleCircle = 0x04,
        LoopCircle = 0x08,
        GaugeSwipe = 0x10,
        GaugeCircle = 0x20,
        GaugeTouch = 0x40
    }
}
