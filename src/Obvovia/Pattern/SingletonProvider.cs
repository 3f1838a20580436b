/*
 * Hands out one shared instance of T per type argument, created on the first read of Instance.
 */
namespace Obvovia.Pattern
{
    public sealed class SingletonProvider<T> where T : new()
    {
        private SingletonProvider() { }

        #region Nested class for single instance
        private class Nested
        {
            /// <summary>
            /// An explicit static constructor delays creation until Nested is first touched.
            /// </summary>
            static Nested() { }
            internal static readonly T instance = new T();
        }
        #endregion

        public static T Instance
        {
            get { return Nested.instance; }
        }
    }
}
