/*
 * Gives one shared instance of T per closed type, created on first read of DEFAULT.
 */
namespace VLabInteractiveAbility
{
    /// <summary>
    /// 单例对象
    /// </summary>
    public class DefaultInstanceTemplate<T>
        where T : class
    {
        /// <summary>
        /// 单例对象
        /// </summary>
        public static T instance;

        /// <summary>
        /// 单例对象
        /// </summary>
        public static T DEFAULT
        {
            get
            {
                // Assigning the public instance field directly changes what DEFAULT returns.
                if (instance == null)
                {
                    // Activator needs a public parameterless constructor on T and throws
                    // otherwise.
                    instance = System.Activator.CreateInstance<T>();
                }

                return instance;
            }
        }
    }
}
