// Stand-in for UnityEngine.Application: the loaded scene, scene loading, platform facts, URLs.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_bDone;
        public bool isDone { get { return m_bDone; } }
        /// <summary>
        /// Progress is only ever 0 or 1 in this stub; Unity's progress also passes through the
        /// values in between.
        /// </summary>
        public float progress { get { return m_bDone ? 1f : 0f; } }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        internal static LogCallback s_LogCallback;
        internal static string s_sLoadedLevelName = "";

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isWebPlayer { get { return false; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        // What the player reads: a quit request.
        public static bool quitRequested { get; private set; }

        public static string loadedLevelName { get { return s_sLoadedLevelName; } }
        public static bool CanStreamedLevelBeLoaded(string levelName) { return Runtime.Scenes.ContainsKey(levelName); }
        public static void LoadLevel(string name) { Runtime.RequestScene(name); }
        public static AsyncOperation LoadLevelAsync(string name)
        {
            var op = new AsyncOperation();
            if (Runtime.RequestScene(name)) Runtime.s_PendingLoad = op; else op.m_bDone = true;
            return op;
        }

        public static void RegisterLogCallback(LogCallback handler) { s_LogCallback = handler; }
        public static void ExternalEval(string script) { Debug.Log("ExternalEval: " + script); }
        /// <summary>
        /// ExternalEval and OpenURL only log in this stub, whereas Unity runs the script in the
        /// page or opens the URL.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        /// <summary>
        /// Only raises the flag here; Unity's Quit closes the player.
        /// </summary>
        public static void Quit() { quitRequested = true; }
    }
}

namespace UnityEngine
{
    // Stand-in for UnityEngine.AndroidJNI: there is no Java VM to attach to here.
    public static class AndroidJNI
    {
        public static int AttachCurrentThread() { return 0; }
    }
}
