// Stand-in for the AttrTools helper that picks one of two values by a bool.
namespace AttrTools
{
    public static class BooleanExtensions
    {
        /// <summary>
        /// whenTrue if the value is true, else whenFalse.
        /// </summary>
        public static T Condition<T>(this bool value, T whenTrue, T whenFalse) { return value ? whenTrue : whenFalse; }
    }
}
