// Stand-in for UnityEngine's input, screen, device and platform types and the script attributes (the members the game calls).
using System;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Tab = 9, Return = 13, F = 102, UpArrow = 273, DownArrow = 274, F5 = 286, F9 = 290, F10 = 291, F11 = 292, F12 = 293 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    // The player's finger (its word "tap <object>"): the mouse button goes down on an object's
    // collider for one frame.
    public static class TouchState
    {
        internal static Collider s_Touched;
        public static void Tap(Collider collider) { s_Touched = collider; }
    }

    // No keyboard or touch screen here; the mouse button goes down only for the player's tap.
    public static class Input
    {
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static bool GetMouseButtonDown(int button) { return button == 0 && TouchState.s_Touched != null; }
        public static bool GetMouseButtonUp(int button) { return false; }
        // A key is pressed by the player's press with its name, for one frame.
        public static bool GetKey(KeyCode key) { return IMGUIState.IsPressed(key.ToString()); }
        public static bool GetKeyUp(KeyCode key) { return IMGUIState.IsPressed(key.ToString()); }
    }

    public static class Screen
    {
        public static int width { get { return 960; } }
        public static int height { get { return 640; } }
    }

    public static class SystemInfo
    {
        static string s_sDeviceID;

        // A stable identifier for this machine, as a device's would be.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_sDeviceID == null)
                {
                    using (var md5 = System.Security.Cryptography.MD5.Create())
                    {
                        byte[] hash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                        s_sDeviceID = BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                    }
                }
                return s_sDeviceID;
            }
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }
}
