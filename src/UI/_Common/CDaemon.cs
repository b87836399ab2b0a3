/*
 * Lazily creates one T component per type on a shared, persistent "#Daemon" GameObject, which is
 * found or created on first access to Instance. Disabling, destroying or application quit clears
 * the instance and sets isQuitting for that type, after which Instance logs an exception and
 * returns null.
 */
using System;
using UnityEngine;

public abstract class CDaemon<T>
	: MonoBehaviour
	where T : MonoBehaviour
{
	public static bool isQuitting { get; private set; }

	static T m_Instance = null;

	// Only allow subClass to create instance
	protected CDaemon() { }

	public static T Create()
	{
		return Instance;
	}

	public static T Instance
	{
		get
		{
			if (isQuitting) {
				Debug.LogException(new Exception(string.Format(
					"It is invalid to create '{0}' on application quit.",
					typeof(T).Name)
					));
			}
			// Create a daemon if need
			else if (m_Instance == null) {
				GameObject go = GameObject.Find("#Daemon");
				if (go == null) {
					go = new GameObject("#Daemon");
				}
	            DontDestroyOnLoad(go);
				m_Instance = go.AddComponent<T>();
			}
			return m_Instance;
		}
	}

	protected static void Quit()
	{
		m_Instance = null;
		isQuitting = true;
	}

	protected void OnDisable()
	{
		Quit();
	}

	protected void OnDestroy()
	{
		Quit();
	}

	protected void OnApplicationQuit()
	{
		Quit();
	}
}
