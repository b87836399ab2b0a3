/*
 * Keeps one WWW download per asset bundle name in a static dictionary shared by all instances. The
 * first request for a name starts a coroutine that fetches URL plus name plus ".unity3d" through
 * the WWW cache. On success, the finish handlers and the queued async method run; a failed
 * download is removed so a later request starts it again. Awake makes the last awakened component
 * the static Instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AssetBundleManager : MonoBehaviour
{
	private static AssetBundleManager _m_instance;

	public static Dictionary<string,WWWUnit> WWWDictionary = new Dictionary<string, WWWUnit>();

	public static Dictionary<string,int> VersionTable = new Dictionary<string, int>(); 

	public static AssetBundleManager Instance { get { return _m_instance;}}
	public static string ServerPath = string.Empty;
	/// <summary>
	/// StartCoroutine runs the coroutine up to its first yield at once, so the entry exists before
	/// the lookup below.
	/// </summary>
	public WWWUnit GetAssetBundle(string bundleName,string URL)
	{
		if(!WWWDictionary.ContainsKey(bundleName))
		{
			StartCoroutine(_DownLoadAssetBundle(bundleName,URL));
		}
		return WWWDictionary[bundleName];
	}
	public class WWWUnit
	{
		public delegate void OnFinishedDel(WWW wwwobj);
		public delegate void AsyncMethodDel(WWW wwwobj);

		private event OnFinishedDel m_OnFinished;
		private event AsyncMethodDel m_AsyncMethod;

		public WWW www;
		public WWWUnit(WWW wwwobj)
		{
			www = wwwobj;
		}
		public void OnFinished()
		{
			if(m_OnFinished != null)
			{
				m_OnFinished(www);
			}
		}
		public void AddFinishedDel(OnFinishedDel del)
		{
			this.m_OnFinished += del;
		}
		public void ClearFinishedDel()
		{
			this.m_OnFinished = null;
		}
		public void RunAsyncMethod()
		{
			if(m_AsyncMethod != null)
			{
				m_AsyncMethod(www);
			}
			m_AsyncMethod = null;
		}
		/// <summary>
		/// The queued method runs once: right away if the download is already done, otherwise when
		/// it finishes successfully.
		/// </summary>
		public void AsyncMethod(AsyncMethodDel del)
		{
			this.m_AsyncMethod += del;
			if(www.isDone)
			{
				RunAsyncMethod();
			}
		}
	}

	private IEnumerator _DownLoadAssetBundle(string bundleName,string URL)
	{
		WWWDictionary.Add(bundleName,new WWWUnit(WWW.LoadFromCacheOrDownload(URL + bundleName + ".unity3d", 1)));

		yield return WWWDictionary[bundleName].www;
		if(WWWDictionary[bundleName].www.error != null)
		{
			OnDownLoadError(bundleName);	
		}
		else
		{
			WWWDictionary[bundleName].OnFinished();
			WWWDictionary[bundleName].RunAsyncMethod();
		}
		
	}
	void Awake()
	{
		_m_instance = this;
	}

	void OnDownLoadError(string bundleName)
	{
		WWWDictionary.Remove(bundleName);
	}


	// Use this for initialization
	void Start () {
	
	}


}
