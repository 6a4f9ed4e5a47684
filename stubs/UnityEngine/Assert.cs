// Stand-in for UnityEngine.Assertions.Assert: a failed check logs an assertion, as the engine does by default.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null) => Debug.Assert(condition, "Assertion failure. Value was False\nExpected: True\n" + message);
        public static void IsNotNull(object value, string message = null) => Debug.Assert(value != null && !value.Equals(null), "Assertion failure. Value was Null\nExpected: Value was not Null\n" + message);
    }
}
