// Stand-in for the game's web service at the address CWebService calls "Local": an HttpListener that takes
// each POST <action> with its form field byte_data, decodes it the way CWebService.EncryptPostData encodes
// it (hex, header XOR, body XOR from the index in bytes 0-1, md5 of the body in bytes 2-17) and answers
// with the JSON the action computes from the state. Login hands out a session (cookie and TOKEN header).
// A GET under news/ is a picture the news names: a blank one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public class Server
    {
        // CWebService.m_httpEncryptHeader and m_httpEncryptBody
        static readonly byte[] s_HeaderKey = new byte[4];
        static readonly byte[] s_BodyKey = new byte[16];
        const int HeaderSize = 18;

        static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        readonly HttpListener m_Listener = new HttpListener();
        readonly Actions m_Actions;
        readonly object m_Lock = new object();
        readonly string m_Path;
        Thread m_Thread;

        public State State { get; }
        public Tables Tables { get; }

        // prefix: e.g. "http://localhost:8080/"; tablesFolder: the game's Resources/Table folder (found
        // above the working folder when not given); withPlayer: false starts with an account that has no
        // player yet (the create-character page).
        public Server(string prefix, string tablesFolder = null, bool withPlayer = true)
        {
            Tables = new Tables(tablesFolder ?? Tables.FindFolder());
            State = State.Seed(Tables, withPlayer);
            m_Actions = new Actions(State, Tables);
            m_Listener.Prefixes.Add(prefix);
            m_Path = new Uri(prefix.Replace("*", "localhost").Replace("+", "localhost")).AbsolutePath;
        }

        public void Start()
        {
            m_Listener.Start();
            m_Thread = new Thread(Listen) { IsBackground = true, Name = "GameServer" };
            m_Thread.Start();
        }

        public void Stop()
        {
            if (!m_Listener.IsListening) return;
            m_Listener.Stop();
            m_Listener.Close();
            m_Thread?.Join(2000);
        }

        void Listen()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext context;
                try { context = m_Listener.GetContext(); }
                catch (Exception) { break; }   // stopped
                try { Answer(context); }
                catch (Exception e) { Console.WriteLine("[GameServer] " + e); }
            }
        }

        void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            if (path.StartsWith(m_Path + "news/"))
            {
                // The pictures the news (bulletin/news) names: blank ones.
                context.Response.StatusCode = 200;
                context.Response.Close();
                return;
            }
            string action = (path.StartsWith(m_Path) ? path.Substring(m_Path.Length) : path).Trim('/');
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();

            string reply;
            string session = null;
            string json = null;
            try
            {
                string data = FormField(body, request.ContentType, "byte_data");
                json = data == null ? "{}" : DecodePostData(data);
                lock (m_Lock)
                {
                    string token = request.Cookies["session"]?.Value ?? request.Headers["game_token"];
                    JsonNode node = m_Actions.Run(action, json, token);
                    reply = node == null ? "null" : node.ToJsonString(s_Json);
                    session = State.Session;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("[GameServer] " + action + " failed: " + e.Message);
                reply = new JsonObject { ["errorcode"] = Actions.ErrorCode, ["error"] = e.Message }.ToJsonString(s_Json);
            }

            HttpListenerResponse response = context.Response;
            response.StatusCode = 200;
            response.ContentType = "application/json; charset=utf-8";
            response.Headers["Date"] = DateTime.UtcNow.ToString("r");
            if (action.StartsWith("login/") && session != null)
            {
                response.Headers["TOKEN"] = session;
                response.AppendCookie(new Cookie("session", session, "/"));
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
        }

        // A field of a posted form, url-encoded or multipart; null when absent.
        static string FormField(string body, string contentType, string name)
        {
            if (contentType != null && contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                int b = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
                if (b < 0) return null;
                string boundary = "--" + contentType.Substring(b + 9).Trim('"');
                foreach (string part in body.Split(boundary))
                {
                    int head = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                    if (head < 0 || part.IndexOf("name=\"" + name + "\"", 0, head, StringComparison.Ordinal) < 0) continue;
                    return part.Substring(head + 4).TrimEnd('\r', '\n');
                }
                return null;
            }
            foreach (string pair in body.Split('&'))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                if (Uri.UnescapeDataString(key.Replace('+', ' ')) == name)
                    return eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            return null;
        }

        // The reverse of CWebService.EncryptPostData.
        public static string DecodePostData(string hex)
        {
            if (hex.Length % 2 != 0) throw new FormatException("byte_data is not hex");
            byte[] data = Convert.FromHexString(hex);
            if (data.Length < HeaderSize) throw new FormatException("byte_data is too short");

            Xor(data, 0, HeaderSize, s_HeaderKey, 0);
            int index = data[0] | (data[1] << 8);
            byte[] md5 = MD5.HashData(new ReadOnlySpan<byte>(data, HeaderSize, data.Length - HeaderSize));
            for (int i = 0; i < 16; i++)
                if (md5[i] != data[2 + i]) throw new FormatException("byte_data fails its md5 check");
            Xor(data, HeaderSize, data.Length, s_BodyKey, index % s_BodyKey.Length);
            return Encoding.UTF8.GetString(data, HeaderSize, data.Length - HeaderSize);
        }

        static void Xor(byte[] data, int start, int end, byte[] key, int index)
        {
            for (int i = start; i < end; i++)
            {
                data[i] ^= key[index];
                if (++index >= key.Length) index = 0;
            }
        }
    }
}
