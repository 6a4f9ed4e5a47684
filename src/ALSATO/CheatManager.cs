/*
 * The developer cheat menu; Show says whether it is displayed. Cheats are the static methods marked [CheatFunction]
 * in the game's code, found by reflection; Run calls one by name with its arguments, which the game's call builder
 * (the most derived ALSATOCallBuilder) turns into the types the method takes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ELRENOR;

namespace ALSATO
{
    public class CheatManager : AutoSingleton<CheatManager>
    {
        public bool Show;

        static List<CheatInfo> cheats;
        static Type builderType;

        public static List<CheatInfo> Cheats
        {
            get
            {
                if (cheats == null)
                {
                    const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    Type[] types = typeof(CheatManager).Assembly.GetTypes();
                    cheats = (from type in types
                              from method in type.GetMethods(flags)
                              let attribute = method.GetCustomAttribute<CheatFunctionAttribute>()
                              where attribute != null
                              select new CheatInfo(method, attribute)).ToList();
                    builderType = types.Where(t => typeof(ALSATOCallBuilder).IsAssignableFrom(t))
                        .OrderByDescending(t => Depth(t)).First();
                }
                return cheats;
            }
        }

        static int Depth(Type type) => type.BaseType == null ? 0 : 1 + Depth(type.BaseType);

        public static CheatInfo Find(string name) => Cheats.Find(c => c.Name == name);

        public static object Run(string name, params object[] args)
        {
            CheatInfo cheat = Find(name);
            if (cheat == null)
            {
                throw new ArgumentException("No cheat named " + name);
            }
            var builder = (ALSATOCallBuilder)Activator.CreateInstance(builderType, cheat);
            object result = builder.Call(args);
            if (cheat.attribute.closeMenu)
            {
                Instance.Show = false;
            }
            return result;
        }
    }
}
