/*
 * A kind of station: the services given there, the sprite of the balloon of a customer asking for it, and how a
 * customer's mood drops while it asks there (ms of level time before the drop, then to empty a heart). Perks and
 * upgrades change a station's own copy (same name), so two parameters are equal when their names are.
 */
using System;
using UnityEngine;

namespace ALSATO
{
    public class StationParameters : ScriptableObject
    {
        public Service[] services = new Service[0];
        public Sprite balloonSprite;
        public int beforeCustomerMoodDroppingDuration = 3000;
        public int customerMoodDroppingDuration = 10000;

        public static bool operator ==(StationParameters p1, StationParameters p2)
        {
            if (!p1)
            {
                return !p2;
            }
            return p2 && string.Equals(p1.name, p2.name, StringComparison.Ordinal);
        }

        public static bool operator !=(StationParameters p1, StationParameters p2) => !(p1 == p2);
    }
}
