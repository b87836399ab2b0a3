/*
 * Provides an in-game console. Unity log messages are collected into a capped text buffer, which
 * OnGUI_Default draws in a scrolling box above a command field with history buttons. Entered text
 * goes to Execute, which splits it into space-separated tokens and offers them to each subscribed
 * handler until one returns true. Initialize runs lazily from both entry points. All state is
 * static, so every caller shares one log, one history and one input line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public class CommandLine
{
	/// <summary>
	/// Receives the space-split tokens, with token 0 as the command name. Returning true means the
	/// command was consumed, and no later handler sees it.
	/// </summary>
	public delegate bool CommandHandler(string[] command);
	private static bool initialized;
	public static event CommandHandler commandHandler;

	/// <summary>
	/// The initialized flag makes sure the log callback and the default handler are registered only
	/// once, even though both OnGUI_Default and Execute call this.
	/// </summary>
	private static void Initialize()
	{
		if (CommandLine.initialized)
		{
			return;
		}

		Application.RegisterLogCallback(new Application.LogCallback(CommandLine.LogHandler));
		CommandLine.commandHandler += new CommandLine.CommandHandler(CommandLine.DefaultCommandHandler);
		CommandLine.initialized = true;
	}

	/// <summary>
	/// Each log line is appended. Once the buffer reaches maxLogStringLength characters, it is
	/// emptied and only the newest line is kept: a line that pushes it to 16010 leaves just that
	/// line. Setting isScrollDirty makes the next GUI pass jump to the bottom.
	/// </summary>
	private static void LogHandler(string logString, string stackTrace, LogType logType)
	{
		if (CommandLine.logStringBuilder.AppendLine(logString).Length >= CommandLine.maxLogStringLength)
		{
			CommandLine.logStringBuilder.Length = 0;
			CommandLine.logStringBuilder.AppendLine(logString);
		}

		CommandLine.isScrollDirty = true;
	}
	private static int maxLogStringLength = 16000;

	private static int maxInputHistoryCount = 100;
	private static List<string> inputHistory = new List<string>();
	/// <summary>
	/// After each execute this points one past the newest entry. The arrow keys and buttons move it
	/// within 0..Count.
	/// </summary>
	private static int inputHistoryIndex = 0;
	private static StringBuilder logStringBuilder = new StringBuilder();

	private static bool isScrollDirty;


	private static Vector2 scrollPosition;
	private static string input = string.Empty;

	/// <summary>
	/// Only the first token is matched, and the match ignores case. Returning false for unknown
	/// names lets Execute report the command as not found.
	/// </summary>
	private static bool DefaultCommandHandler(string[] command)
	{
		switch (command[0].ToLower())
		{
			case "sendmessage":
				if (command.Length >= 3)
				{
					GameObject gameObject = GameObject.Find(command[1]);

					if (gameObject != null)
					{
						// Only the fourth token is passed as the message argument, or null when
						// there is none. Any further tokens are ignored.
						gameObject.SendMessage(command[2], command.Skip(3).FirstOrDefault());
					}
					else
					{
						Debug.Log(string.Format("GameObjectName \"{0}\" not found", command[1]));

					}
				}
				else
				{
					Debug.Log("Usage: SendMessage [gameObjectName] [methodName] [values...]");

				}

				return true;

			case "call":
				if (command.Length >= 3)
				{
					try
					{
						// The remaining tokens are passed as strings, so the target must be a
						// public static method whose parameters accept that many strings. An
						// unknown type or method, or arguments that don't match, throw, and only
						// the exception message is logged.
						Type.GetType(command[1]).GetMethod(command[2]).Invoke(null, command.Skip(3).Cast<object>().ToArray());

					}
					catch (Exception exception)
					{
						Debug.Log(exception.Message);

					}
				}
				else
				{
					Debug.Log("Usage: Call [namespace.className] [staticMethodName] [params...]");

				}

				return true;

			case "loadscene":
			case "goto":
				if (command.Length == 2)
				{
					if (Application.CanStreamedLevelBeLoaded(command[1]))
					{
						Debug.Log(string.Format("Trying to load the scene \"{0}\"...", command[1]));
						CDaemon<CommonData>.Instance.m_bLoadSceneFinished = true;
						CDaemon<CommonData>.Instance.LoadScene(command[1], true);

					}
					else
					{
						Debug.Log(string.Format("There is no scene named \"{0}\".", command[1]));

					}
				}
				else
				{
					Debug.Log("Usage: LoadScene [sceneName]");

				}

				return true;

			case "clear":
			case "cls":
				// Clears only the displayed log; the input history is kept.
				logStringBuilder.Length = 0;
				return true;

			case "quit":
			case "exit":
				Application.Quit();
				return true;
		}

		return false;
	}

	public static void OnGUI_Default()
	{
		CommandLine.Initialize();
		GUILayout.BeginVertical(GUI.skin.box, GUILayout.MaxWidth(Screen.width), GUILayout.MaxHeight(Screen.height / 2));
		// Setting depth near the minimum makes the console draw above other OnGUI content.
		GUI.depth = int.MinValue + 1;
		scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.MaxHeight(Screen.height));

		if (Application.isEditor == false && (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android))
		{
			GUILayout.Label(logStringBuilder.ToString(), GUI.skin.label);
		}
		else
		{
			GUILayout.TextArea(logStringBuilder.ToString(), GUI.skin.label);
		}

		if (isScrollDirty)
		{
			isScrollDirty = false;
			// Using the full text height as the scroll offset moves the view to the newest lines.
			// The width comes from the log control that was just laid out.
			scrollPosition.y = GUI.skin.label.CalcHeight(new GUIContent(logStringBuilder.ToString()), GUILayoutUtility.GetLastRect().width);
		}

		GUILayout.EndScrollView();
		GUILayout.BeginHorizontal();

		Color colorRestore = GUI.backgroundColor;
		GUI.backgroundColor = Color.white;

		bool historyPrevious = GUILayout.Button("<", GUILayout.Width(25));

		bool historyForward = GUILayout.Button(">", GUILayout.Width(25));

		GUI.SetNextControlName("CommandField");
		input = GUILayout.TextField(input);
		Rect commandFieldRect = GUILayoutUtility.GetLastRect();

		bool execute = GUILayout.Button("Execute", GUILayout.Width(100));
		GUI.backgroundColor = colorRestore;

		GUILayout.EndHorizontal();

		// While the field has focus, a KeyUp event replaces the three button results, so Return
		// executes and Up/Down walk the history. The placeholder is drawn only when the field is
		// unfocused and empty.
		if (GUI.GetNameOfFocusedControl() == "CommandField")
		{
			if (Event.current != null && Event.current.type == EventType.KeyUp)
			{
				execute = Event.current.keyCode == KeyCode.Return;
				historyPrevious = Event.current.keyCode == KeyCode.UpArrow;
				historyForward = Event.current.keyCode == KeyCode.DownArrow;
			}
		}
		else if (input == string.Empty)
		{
			Color colorBackup = GUI.color;
			// The sine of twice the elapsed time pulses the colour between white and gray about
			// every π seconds.
			GUI.color = Color.Lerp(Color.white, Color.gray, (Mathf.Sin(Time.realtimeSinceStartup * 2) + 1) / 2);
			GUI.Label(commandFieldRect, " Input command here...");
			GUI.color = colorBackup;
		}

		if (execute && input != string.Empty)
		{
			CommandLine.Execute(input);

			// Consecutive duplicates are stored only once, and past 100 entries the oldest is
			// dropped.
			if (CommandLine.inputHistory.Count == 0 || CommandLine.inputHistory[CommandLine.inputHistory.Count - 1] != input)
			{
				CommandLine.inputHistory.Add(input);

				if (CommandLine.inputHistory.Count > CommandLine.maxInputHistoryCount)
				{
					CommandLine.inputHistory.RemoveAt(0);
				}
			}

			CommandLine.inputHistoryIndex = CommandLine.inputHistory.Count;
			input = string.Empty;
		}
		else if (historyPrevious && CommandLine.inputHistory.Count > (CommandLine.inputHistoryIndex = Math.Max(0, --CommandLine.inputHistoryIndex)))
		{
			input = CommandLine.inputHistory[CommandLine.inputHistoryIndex];
		}
		else if (historyForward && CommandLine.inputHistory.Count > (CommandLine.inputHistoryIndex = Math.Min(CommandLine.inputHistory.Count, ++CommandLine.inputHistoryIndex)))
		{
			input = CommandLine.inputHistory[CommandLine.inputHistoryIndex];
		}

		GUILayout.EndVertical();
	}

	public static void Execute(string commandString)
	{
		CommandLine.Initialize();
		// Splitting on single spaces keeps the empty tokens that repeated spaces produce. Blank
		// input yields one empty token, which no built-in case matches.
		string[] command = commandString.Trim().Split(' ');
		bool handled = false;

		if (CommandLine.commandHandler != null)
		{
			// Handlers are tried in subscription order, and the first one returning true stops the
			// loop. If none returns true, the first token is logged as not found.
			foreach (CommandHandler handler in CommandLine.commandHandler.GetInvocationList())
			{
				if (handled = handler(command))
				{
					break;
				}
			}
		}

		if (handled == false)
		{
			Debug.Log(string.Format("Command \"{0}\" not found", command[0]));
		}
	}


}
