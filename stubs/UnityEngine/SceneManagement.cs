// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes are builders the host registers by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string active = "";
        static string pending;

        public static void Register(string name, Action builder) => builders[name] = builder;

        // Done at the end of the frame, like Unity.
        public static void LoadScene(string sceneName)
        {
            if (!builders.ContainsKey(sceneName))
            {
                throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            }
            pending = sceneName;
        }

        /// <summary>
        /// Before any LoadScene, the name is empty here, while Unity reports the scene that opened
        /// first.
        /// </summary>
        public static Scene GetActiveScene() => new Scene { name = active };

        internal static void LoadPending()
        {
            if (pending != null)
            {
                active = pending;
                pending = null;
                Engine.Build(builders[active]);
            }
        }

        internal static void Reset()
        {
            active = "";
            pending = null;
        }
    }
}
