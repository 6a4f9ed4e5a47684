/*
 * Abstract asset describing a service customers request; subclasses supply the balloon sprite,
 * maximum mood gain and level availability, and equality matches concrete type plus asset name.
 */
using ELRENOR;
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace ALSATO
{
    [Serializable]
    public abstract class Service : ScriptableObject
    {
        public int quickServiceTime;

        [HideInInspector, SerializeField]
        public bool specialQuickService;

        /// <summary>
        /// Static, so one flag applies to every service at once.
        /// </summary>
        public static bool forbidQuickService { get; set; }

        public bool IsAutomatic;

        [Space(6), FormerlySerializedAs("customerTimedAnimation")]
        public TimedAnimation customerWorkAnimation;
        public TimedAnimation customerReceiveAnimation;

        public CustomerConstraint requiredConstraint;

        [Tooltip("SFX played when the Hero gives to the Customer their request.")]
        public SFX onDeliveredSFX;
        public SFX onCustomerStartWorkingSFX;

        public abstract Sprite GetBalloonSprite();
        public abstract int GetMaxMoodGain();

        public override string ToString()
		{
            return GetType().Name + " " + name;
        }

        // Warning this has to be checked when a new multi-requests service is introduced
        public abstract bool CanBeProvidedInLevel(CustomerLevel level);

        public static bool operator ==(Service s1, Service s2) {
            // Unity's bool test treats null and destroyed objects as false, so two missing
            // services are equal; different subclasses never match, and names compare
            // case-sensitively, so "Tea" differs from "tea".
            if(!s1){ return !s2; }
            if(!s2){ return false; }
            if(s1.GetType() != s2.GetType()){ return false; }

            return string.Compare(s1.name, s2.name, StringComparison.Ordinal) == 0;
        }

        public static bool operator !=(Service s1, Service s2) => !(s1 == s2);
    }
}
