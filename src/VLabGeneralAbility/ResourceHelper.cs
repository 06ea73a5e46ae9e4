using UnityEngine;

namespace VLabGeneralAbility
{
    public static class ResourceHelper
    {
        /// <summary>
        /// Asset at path under Resources, or null when there is none.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            return Resources.Load<T>(path);
        }

        public static Shader LoadShader(string name)
        {
            return Shader.Find(name);
        }
    }
}
