/*
 * Builds the call of one cheat: converts the given arguments to the types of the cheat's parameters and invokes it.
 * A text becomes a number, an enum value, or the loaded asset of that name; a plain holder class or struct (such as
 * ALSATOPlayerData.CheatLevelAndResult or MiniGameLaunchParams) is created around the first of its fields that takes
 * the argument.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using ELRENOR;
using UnityEngine;

namespace ALSATO
{
    public class ALSATOCallBuilder
    {
        protected readonly CheatInfo info;

        public ALSATOCallBuilder(CheatInfo info)
        {
            this.info = info;
        }

        public object Call(params object[] args)
        {
            ParameterInfo[] parameters = info.Parameters;
            if (args.Length != parameters.Length)
            {
                throw new ArgumentException("Cheat " + info.Name + " takes " + parameters.Length + " argument(s)");
            }
            object[] values = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                values[i] = args[i] == null ? null : Convert(args[i], parameters[i].ParameterType)
                    ?? throw new ArgumentException("Cheat " + info.Name + ": cannot make a " + parameters[i].ParameterType.Name + " of " + args[i]);
            }
            return info.method.Invoke(null, values);
        }

        /// <summary>
        /// The argument as the given type, or null when it cannot be made one.
        /// </summary>
        protected virtual object Convert(object arg, Type type)
        {
            if (type.IsInstanceOfType(arg))
            {
                return arg;
            }
            if (arg is string text)
            {
                if (type.IsEnum)
                {
                    return Enum.Parse(type, text, true);
                }
                if (typeof(UnityEngine.Object).IsAssignableFrom(type))
                {
                    return Resources.FindObjectsOfTypeAll(type).FirstOrDefault(o => o.name == text);
                }
            }
            if (type.IsPrimitive && arg is IConvertible)
            {
                try
                {
                    return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    return null;
                }
            }
            if (type.IsValueType || type.IsClass && type.GetConstructor(Type.EmptyTypes) != null)
            {
                foreach (FieldInfo field in type.GetFields())
                {
                    object value = Convert(arg, field.FieldType);
                    if (value != null)
                    {
                        object holder = Activator.CreateInstance(type);
                        field.SetValue(holder, value);
                        return holder;
                    }
                }
            }
            return null;
        }
    }
}
