/*
 * Collects log messages from any caller into a shared queue and writes them, with a timestamp, to
 * a text file under the user's application data folder. The static methods only enqueue, taking a
 * lock on the queue. The singleton instance opens the file when first needed, drains the queue in
 * Update and flushes once per drain. The file is emptied the first time it opens in a session and
 * again after ClearLog. Engine log events reach the same queue through a handler added in Awake.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;

public class Log : MonoSingleton<Log> 
{
	private const string warning  = " WARNING: ";
	private const string error    = " !ERROR! ";
	private const string exception= " EXCEPTION!: ";
	/// <summary>
	/// Marker put in front of quiet messages. Update removes it again before the line is written.
	/// </summary>
	private const string quiet    = "_quietly_";

	static bool isEnginetToBeQuiet = true;

	private StreamWriter file;

	/// <summary>
	/// Makes sure the file is emptied only on its first opening in a session; later openings append
	/// to it.
	/// </summary>
	private bool wasOpenedInThisSesion = false;

	private string filePath
	{
		get 
		{
			return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)+"/TorbeLio/DCSDebugLog.txt";
		}
	}
	
	public static void Debug(string message, params object[] stringFormatParams)
	{
		Debug(string.Format(message, stringFormatParams), false);
	}
	
	public static void Debug(string message)
	{
		Debug(message, false);
	}
	
	public static void Debug(string message, bool isToBeQuiet)
	{
		if (string.IsNullOrEmpty(message))
		{
			UnityEngine.Debug.LogWarning("trying to log empty or null message");
			return;
		}
		
		// Quiet messages carry the marker at the very start, before their text.
		AddNewPendingLog((isToBeQuiet ? quiet : "")+ message);
	}

	public static void Warning(string msg)
	{
		if (string.IsNullOrEmpty(msg))
		{
			UnityEngine.Debug.LogWarning("trying to log null or empty warning");
			return;
		}

		AddNewPendingLog(warning + msg);
	}
	
	public static void Warning(string msg, bool isToBeQuiet)
	{
		Warning(quiet + msg);
	}
	
	public static void Warning(string msg, params object[] stringFormatParams)
	{
		Warning(string.Format(msg, stringFormatParams));
	}
	
	public static void Error(string msg, bool isToBeQuiet)
	{
		Error(quiet + msg);
	}
	
	public static void Error(string msg)
	{
		if (string.IsNullOrEmpty(msg))
		{
			UnityEngine.Debug.LogWarning("trying to add null or empty error message");
			return;
		}

		AddNewPendingLog(error + msg);
	}
	
	public static void Error(string msg, params object[] stringFormatParams)
	{
		Error(string.Format(msg, stringFormatParams));
	}
	
	public static void Error(Exception e)
	{
		if (e == null || string.IsNullOrEmpty(e.Message))
		{
			UnityEngine.Debug.LogWarning("trying to log null exception");
			return;
		}

		AddNewPendingLog(exception + e.Message);
	}
	
	public static void ClearLog()
	{
		isToBeCleared = true;
	}
			
	private static volatile Queue<string> logsPending = new Queue<string>();
	
	/// <summary>
	/// Set by ClearLog from any caller and consumed by the next Update, which reopens the file
	/// emptied.
	/// </summary>
	private static volatile bool isToBeCleared = false;
	
	/// <summary>
	/// The queue is locked while a message is added, as Update locks it while draining.
	/// </summary>
	private static void AddNewPendingLog(string msg)
	{
		lock (logsPending)
			logsPending.Enqueue(msg);
	}
	
	private void OpenFile(bool isToBeClean = false)
	{
		if (file == null)
		{
			UnityEngine.Debug.Log("openinig log file: " + filePath);
			Directory.CreateDirectory(Path.GetDirectoryName(filePath));

			// Emptying the file with a blank write and then opening it in append mode lets fresh
			// and continued files share one opening path.
			if (isToBeClean || !wasOpenedInThisSesion)
			{
				File.WriteAllText(filePath, "");
				wasOpenedInThisSesion = true;
			}

			file = new StreamWriter(filePath, true);
		}
	}

	private void CloseFile() 
	{ 
		if (file != null)
		{
			file.Flush();
			file.Close();
			file = null;
		}
	}
	
	private void Awake()
	{
		// Uses its own static instance to keep the first Log object. Any later copy destroys its
		// game object, so the engine handler is added only once.
		if (instance == null)
		{
			instance = this;
			
			base.Awake();

			UnityEngine.Object.DontDestroyOnLoad(gameObject);

			EngineLog.onLogAdded += OnEngineLogEvent;
		}
		else
		{
			UnityEngine.Object.Destroy(gameObject);
		}
	}
	
	private void Update()
	{
		if (isToBeCleared)
		{
			CloseFile();
			OpenFile(true);
			
			isToBeCleared = false;
			
			// This notice goes through the queue, so the drain in this same Update writes it as
			// the first line of the cleared file.
			Debug("clearing log file");
		}
		
		if (logsPending.Count > 0)
		{
			if (file == null)
			{
				OpenFile();
			}
			
			while (logsPending.Count > 0)
			{
				// Only this loop removes messages, so the count checked above still holds here.
				string message;
				lock (logsPending)
					message = logsPending.Dequeue();
				
				if (string.IsNullOrEmpty(message))
				{
					message = "empty string in logger queue";
				}
				
				if (message.Contains(quiet))
				{
					message = message.Replace(quiet, "");
				}

				// Time is UTC with an unpadded hour, for example "9:05:03 WARNING: text".
				string logLine = DateTime.UtcNow.ToString("H:mm:ss") + " " + message + "\r\n";
				
				file.WriteLine(logLine);
			}
			
			file.Flush();
		}
	}
	
	private void OnDestroy()
	{
		CloseFile();
		
		EngineLog.Kill();
	}

	static Log instance = null;

	/// <summary>
	/// Prefixes engine messages and maps Info to Debug, Warning to Warning and Error to Error; any
	/// other level is dropped. Info and Warning pass the engine quiet setting, while Error does
	/// not.
	/// </summary>
	static void OnEngineLogEvent(string message, EngineLog.LogLevel importance)
	{
		message = "[Engine] " + message;

		if(importance == EngineLog.LogLevel.Info)
			Debug(message, isEnginetToBeQuiet);
		else if(importance == EngineLog.LogLevel.Warning)
			Warning(message, isEnginetToBeQuiet);
		else if(importance == EngineLog.LogLevel.Error)
			Error(message);
	}
}
