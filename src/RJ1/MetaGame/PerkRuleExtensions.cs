/*
 * Picks a random god perk for a rule by filling one shared static list with the perks that rule
 * allows, then drawing from that list. SelectRandom widens the rule step by step: a god-specific
 * rule falls back to any unowned perk, then to any perk. Select reads whatever the last BuildList
 * left, so BuildList must run right before each Select.
 */
using System.Collections.Generic;
using UnityEngine;
using ELRENOR.Core;

namespace RJ1.MetaGame
{
    public static class PerkRuleExtensions
    {
        static List<GodPerk> availablePerks = new List<GodPerk>(12);

        public static bool IsSelectable( this PerkRule rule, GodPerk perk )
        {
            // Perks at level 3 or above are never selectable under any rule.
            if( perk.Level >= 3 ) return false;

            switch( rule )
            {
            case PerkRule.Random:
                return true;

            case PerkRule.AlreadyOwned:
                return perk.Level > 0;

            case PerkRule.NewOne:
                return perk.Level == 0;

            // Every value past NewOne is a god-specific rule: it matches only unowned perks whose
            // godName begins the enum value's name.
            default:
                // God<name>
                return (perk.Level == 0 && rule.ToString().StartsWith(perk.godName));
            }
        }
        /// <summary>
        /// Relies on enum order, so all god-specific rules must be declared after NewOne.
        /// </summary>
        public static bool IsSpecific( this PerkRule rule ){ return (rule > PerkRule.NewOne ); }
        public static GodPerk SelectRandom( this PerkRule rule, GodPerk[] perks )
        {
            BuildList( rule, perks );
            if( Select(out GodPerk selected) ) return selected;

            // couldn't find anything, try with more general rule.
            if( IsSpecific(rule) )
            {
                BuildList( PerkRule.NewOne, perks );
                if( Select(out selected) ) return selected;
            }

            BuildList( PerkRule.Random, perks );
            Select(out selected);

            // Null only when the array is empty or every perk is at level 3.
            return selected;
        }
        static bool Select( out GodPerk godPerk )
        {
            if( availablePerks.Count > 0 )
            {
                var perk = availablePerks.GetElementAtRandomIndex();
                Debug.Log
                (
                    string.Format( "Randomly Selected Perk: {0}", perk )
                );

                godPerk = perk;
                return true;
            }

            godPerk = null;
            return false;
        }

        static void BuildList( this PerkRule rule, GodPerk[] perks )
        {
            Debug.Log( "Select perk rule " + rule );

            availablePerks.Clear();
            foreach( var perk in perks )
            {
                // safety : should never be passed in 
                if( perk.Level >= 3 ) continue;

                if( rule.IsSelectable(perk) ) availablePerks.Add( perk );
            }
        }
    }
}
