// Stand-in for the Unity player: starts the game server stand-in on localhost, loads the first
// scene of the scene list and runs frames; each input line goes to the game's own console
// (CommandLine.Execute), except the player's own words: wait N, press <caption or key>, type <field> <text>,
// tap <object>, drag <from> <to>, screen. An object may be named in quotes when its name holds spaces, and
// with #n for the n-th of that name (see Find); a sendmessage naming one so is sent as the console would send it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        // The stand-in server's address; the player points the game's web service at it before the
        // first scene, so no run ever calls the remote addresses the game names.
        public const string ServerURL = "http://localhost:8080/";

        // "new": the account has no player yet, so the game begins with creating one.
        public static int Main(string[] args)
        {
            var server = new GameServer.Server(ServerURL, null, !args.Contains("new"));
            server.Start();
            try
            {
                Start();
                var lines = new BlockingCollection<string>();
                new Thread(() => { string l; while ((l = Console.In.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
                bool bInteractive = !Console.IsInputRedirected;
                while (!Application.quitRequested)
                {
                    if (lines.TryTake(out string line, bInteractive ? (int)(Runtime.FrameTime * 1000) : Timeout.Infinite)) Console.Write(Command(line));
                    else if (lines.IsCompleted) break;
                    else if (bInteractive) Runtime.Step();
                }
            }
            finally { server.Stop(); }
            return 0;
        }

        public static void Start()
        {
            WebService.CWebService.CommandHandler(new[] { "setweburl", ServerURL });
            Application.LoadLevel(Runtime.FirstScene);
            Runtime.Step();
        }

        // Typing reaches the game once its console (DebugMain, made by InitialPage) is up.
        static void WaitForConsole()
        {
            for (int i = 0; i < 600 && UnityEngine.Object.FindObjectOfType<DebugMain>() == null && !Application.quitRequested; i++) Frame();
        }
        // A frame waits for the engine's requests and gives other threads (the game's HttpWebRequest
        // replies) the moment a real frame would give them.
        static void Frame() { WWW.WaitForRequests(5000); Thread.Sleep(1); Runtime.Step(); }

        // Runs one input line and returns what it prints besides the game's own log.
        public static string Command(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            switch (words[0].ToLowerInvariant())
            {
                case "": return "";
                case "wait":
                    int frames = words.Length > 1 && int.TryParse(words[1], out int n) ? n : 1;
                    for (int i = 0; i < frames && !Application.quitRequested; i++) Frame();
                    return "";
                case "press":
                    IMGUIState.Press(words.Length > 1 ? words[1] : "");
                    Frame();
                    return "";
                case "type":
                    string[] field = words.Length > 1 ? words[1].Split(new[] { ' ' }, 2) : new string[0];
                    if (field.Length == 0 || !int.TryParse(field[0], out int number)) return "Usage: type <field number> <text>\n";
                    IMGUIState.Type(number, field.Length > 1 ? field[1] : "");
                    Frame();
                    return "";
                case "tap":
                    GameObject tapped = Find(words.Length > 1 ? words[1].Trim('"') : "");
                    TouchState.Tap(tapped == null ? null : tapped.GetComponents<Collider>().FirstOrDefault());
                    Frame();
                    TouchState.Tap(null);
                    return "";
                case "screen": return Screen();
                case "drag":
                    string[] ends = Words(words.Length > 1 ? words[1] : "");
                    if (ends.Length == 2 && Find(ends[0]) != null && Find(ends[1]) != null)
                        UICamera.Drag(Find(ends[0]), Find(ends[1]));
                    Frame();
                    return "";
                default:
                    WaitForConsole();
                    string[] command = Words(line);
                    if (command.Length >= 3 && command[0].ToLowerInvariant() == "sendmessage" && (line.Contains('"') || command[1].Contains('#')))
                    {
                        GameObject target = Find(command[1]);
                        if (target != null) target.SendMessage(command[2], command.Skip(3).FirstOrDefault());
                        else Debug.Log(string.Format("GameObjectName \"{0}\" not found", command[1]));
                    }
                    else CommandLine.Execute(line);
                    Frame();
                    return "";
            }
        }

        // The words of a line, split on spaces; a quoted word keeps its spaces ("Slot 1/Hire").
        static string[] Words(string line)
        {
            return line.Trim().Split('"').SelectMany((part, i) => i % 2 == 1 ? new[] { part } : part.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToArray();
        }

        // An object by name or path, as GameObject.Find takes it; "name#n" is the n-th active object of that name
        // or path in the order screen lists them (m_ItemPrefab(Clone)#2).
        static GameObject Find(string word)
        {
            int hash = word.LastIndexOf('#');
            if (hash < 0 || !int.TryParse(word.Substring(hash + 1), out int n)) return GameObject.Find(word);
            string path = "/" + word.Substring(0, hash).TrimStart('/');
            return Listed().Where(t => word.StartsWith("/") ? t.path == path : t.path.EndsWith(path)).Select(t => t.go).ElementAtOrDefault(n - 1);
        }
        static IEnumerable<(string path, GameObject go)> Listed()
        {
            var shown = new List<(string, GameObject)>();
            void Walk(Transform t, string path)
            {
                shown.Add((path + "/" + t.name, t.gameObject));
                foreach (Transform child in t) if (child.gameObject.activeSelf) Walk(child, path + "/" + t.name);
            }
            foreach (GameObject root in Runtime.Roots().Where(r => r.activeInHierarchy)) Walk(root.transform, "");
            return shown;
        }

        // The text stand-in for a look at the screen: the active objects under each root with what they show.
        public static string Screen()
        {
            var sb = new StringBuilder("== scene " + Application.loadedLevelName + "\n");
            foreach (GameObject root in Runtime.Roots().Where(r => r.activeInHierarchy)) Describe(root.transform, 0, sb);
            sb.Append("== IMGUI\n");
            foreach (string item in IMGUIState.LastPass)
            {
                string[] lines = item.Split('\n');   // a long text area shows its last lines
                sb.Append("  ").Append(lines.Length > 6 ? "..." + string.Join("\n", lines.Skip(lines.Length - 6)) : item).Append('\n');
            }
            return sb.ToString();
        }
        static void Describe(Transform t, int depth, StringBuilder sb)
        {
            var shown = new StringBuilder();
            UILabel label = t.gameObject.GetComponents<UILabel>().FirstOrDefault();
            if (label != null && !string.IsNullOrEmpty(label.text)) shown.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
            UISprite sprite = t.gameObject.GetComponents<UISprite>().FirstOrDefault();
            if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName)) shown.Append(" [sprite ").Append(sprite.spriteName).Append(']');
            UITexture texture = t.gameObject.GetComponents<UITexture>().FirstOrDefault();
            if (texture != null && texture.mainTexture != null && texture.mainTexture.name.Length > 0) shown.Append(" [texture ").Append(texture.mainTexture.name).Append(']');
            UIInput input = t.gameObject.GetComponents<UIInput>().FirstOrDefault();
            if (input != null) shown.Append(" [input ").Append(input.text).Append(']');
            sb.Append(' ', 2 * depth).Append(t.name).Append(shown).Append('\n');
            foreach (Transform child in t) if (child.gameObject.activeSelf) Describe(child, depth + 1, sb);
        }
    }
}
