/*
 * Builds a UnityAction<T> for a type known only at runtime by closing the private generic subclass
 * over that type, creating it through reflection and calling its override, which forwards the
 * fixed message and the value's text to the shared callback.
 */
using System;

namespace ALSATO
{
    #region ActionHelper
    abstract class ActionHelper
    {
        protected abstract Delegate CreateActionImpl(string msg, Action<string, string> call);

        private class ActionHelperT<T> : ActionHelper
        {
            protected override Delegate CreateActionImpl(string msg, Action<string, string> call)
            {
                return new UnityEngine.Events.UnityAction<T>(
                    (obj) =>
                    {
                        // A null reference-type value makes this ToString call throw when the
                        // event fires, not when the action is built.
                        call(msg, obj.ToString());
                    }
                );
            }
        }
        public static Delegate CreateAction(Type type, string msg, Action<string, string> call)
        {
            var t = typeof(ActionHelperT<>).MakeGenericType(type);
            // The closed type derives from ActionHelper, so the cast holds and the abstract call
            // reaches the typed override.
            return ((ActionHelper)Activator.CreateInstance(t)).CreateActionImpl(msg, call);
        }
    }
    #endregion

}
