/*
 * Marks a field, property, class or struct so it is hidden or disabled in the inspector based on a
 * bool field of the same object. PropertyIsVisible finds the named field by reflection on the
 * owner's runtime type and returns its value. HideInInspector chooses between hiding and disabling
 * for whatever reads it.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace ELRENOR
{
	/// <summary>
	/// Unity attribute to hide a field in the inspector depending on other field conditions
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class | AttributeTargets.Struct, Inherited = true, AllowMultiple = false)]
	public class ConditionalHideAttribute : PropertyAttribute
	{
        //The name of the bool field that will be in control
        public string ConditionalSourceField = "";
        //TRUE = Hide in inspector / FALSE = Disable in inspector 
        public bool HideInInspector = false;

        public ConditionalHideAttribute(string conditionalSourceField)
        {
            this.ConditionalSourceField = conditionalSourceField;
            this.HideInInspector = false;
        }

        public ConditionalHideAttribute(string conditionalSourceField, bool hideInInspector)
        {
            this.ConditionalSourceField = conditionalSourceField;
            this.HideInInspector = hideInInspector;
        }

        public bool PropertyIsVisible (object owner)
        {
        	BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
        	// Instance flags find only instance fields, not static ones or properties; private
        	// fields declared in a base class are also not found.
        	FieldInfo field = owner.GetType().GetField(ConditionalSourceField, flags);
			// A missing field counts as visible; a field that is not a bool makes the cast throw
			// InvalidCastException.
			return field == null || (bool)field.GetValue(owner);
        }
	}
}
