// A plain stand-in for the Unity engine: the namespaces the scripts name beside UnityEngine.
namespace UnityEngine.Serialization
{
    // A namespace holds no name across assemblies without a type in it; Movement.cs uses nothing from here.
    internal static class Placeholder
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene is loaded at the end of the frame.</summary>
        public static void LoadSceneAsync(string sceneName) => Host.pending = sceneName;
    }
}
