/*
 * One cheat found by the cheat manager: its static method and attribute. Label is the result of the method that the
 * attribute's CustomMenuDisplay names (a text, or a value shown after the cheat's name), else the cheat's name.
 */
using System.Reflection;

namespace ELRENOR
{
    public class CheatInfo
    {
        public readonly MethodInfo method;
        public readonly CheatFunctionAttribute attribute;

        public CheatInfo(MethodInfo method, CheatFunctionAttribute attribute)
        {
            this.method = method;
            this.attribute = attribute;
        }

        public string Name => method.Name;

        public CheatCategory Category => attribute.category;

        public ParameterInfo[] Parameters => method.GetParameters();

        public string Label
        {
            get
            {
                if (string.IsNullOrEmpty(attribute.CustomMenuDisplay))
                {
                    return Name;
                }
                MethodInfo display = method.DeclaringType.GetMethod(attribute.CustomMenuDisplay,
                    BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, new System.Type[0], null);
                object value = display == null ? null : display.Invoke(null, null);
                return value as string ?? Name + " : " + value;
            }
        }
    }
}
