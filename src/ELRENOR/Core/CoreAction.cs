/*
 * Callback delegates taking no argument or one contravariant argument.
 */
namespace ELRENOR.Core
{
    public delegate void CoreAction();
    public delegate void CoreAction<in T0>(T0 arg0);
}
