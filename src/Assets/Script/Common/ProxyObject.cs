/*
 * Loads a GameObject prefab from an asset bundle on demand, instantiates it under this object, and
 * holds back callers' work until loading ends. Asset() sends one bundle request through
 * AssetBundleManager, whose callback LoadAsync starts the asset load. The OnLoadFinished coroutine
 * polls that load, then instantiates the prefab and flushes the queued delegates and messages.
 * Calls made after loading run at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProxyObject : MonoBehaviour
{
	public delegate void AsyncMethodDel(GameObject obj);

	public UnityEngine.Object[] AssetBundleList;

	public string AssetPath = "http://192.168.1.123/assetbundles/";
	public string AssetBundleName = string.Empty;
	public string AssetName = string.Empty;

	public bool InstanceAtStart = true;

	private event AsyncMethodDel m_AsyncMethod;
	private Queue<message> _m_messageQueue = new Queue<message>();
	private GameObject _m_InstanceObj;
	private AssetBundleRequest m_AssetBundleRequest;
	private bool m_BundleRequested = false;

	private void _RunAsyncMethod()
	{
		// The delegate fires only if an instance was created, and the event is cleared either way,
		// so each subscriber runs at most once.
		if(m_AsyncMethod != null && _m_InstanceObj != null)
		{
			m_AsyncMethod(gameObject);
		}
		m_AsyncMethod = null;
	}	

	private void _RunAsyncMethodInQueue()
	{
		while(_m_messageQueue.Count > 0)
		{
			message Message = _m_messageQueue.Dequeue();
			gameObject.SendMessage(Message.MethodName,Message.Value);
		}
	}

	private string GetURL()
	{
		// With no server path, AssetPath is used as the whole URL; otherwise it is appended to the
		// server path.
		if(AssetBundleManager.ServerPath == string.Empty)
		{
			return AssetPath;
		}
		return AssetBundleManager.ServerPath + AssetPath;
	}

	public void AsyncMethod(AsyncMethodDel del)
	{
		this.m_AsyncMethod += del;
		// Until the load is done, the delegate waits in the event for OnLoadFinished.
		if((m_AssetBundleRequest != null) && (m_AssetBundleRequest.isDone))
		{
			_RunAsyncMethod();
		}
	}

	public void AsyncMethod(string methodName,object Value)
	{
		if((m_AssetBundleRequest != null) && (m_AssetBundleRequest.isDone))
		{
			gameObject.SendMessage(methodName,Value);
		}
		else
		{
			_m_messageQueue.Enqueue(new message(methodName,Value));
		}
	}

	public UnityEngine.GameObject Asset()
	{
		if(m_AssetBundleRequest == null)
		{
			// The flag stops repeated calls during the download from sending a second bundle
			// request; null comes back until the asset load is done.
			if(!m_BundleRequested)
			{
				m_BundleRequested = true;
				AssetBundleManager.Instance.GetAssetBundle(
					AssetBundleName,GetURL()).AsyncMethod(LoadAsync);
			}

			return null;
		}
		if(!m_AssetBundleRequest.isDone)
		{
			return null;
		}
		return _m_InstanceObj;
	}

	private void LoadAsync(WWW wwwobj)
	{
		// An empty AssetName falls back to the bundle name.
		if(AssetName == string.Empty)
		{
			AssetName = AssetBundleName;
		}
		m_AssetBundleRequest = wwwobj.assetBundle.LoadAsync(AssetName,
		                                                    typeof(GameObject));
		StartCoroutine(OnLoadFinished());
	}

	
	IEnumerator OnLoadFinished()
	{
		while(!m_AssetBundleRequest.isDone)
		{
			yield return null;
		}
		if(InstanceAtStart)
		{
			_m_InstanceObj = (GameObject)Instantiate(m_AssetBundleRequest.asset);
			_m_InstanceObj.transform.parent = gameObject.transform;
		}
		_RunAsyncMethod();
		_RunAsyncMethodInQueue();
	}
		
	// Use this for initialization
	void Start () {
		// This default must be set before Asset() builds the request.
		if(AssetBundleName == string.Empty)
		{
			AssetBundleName = gameObject.name;
		}
		if(InstanceAtStart)
		{
			this.Asset();
		}
	}
	
	// Update is called once per frame
	void Update () {
	}

	private class message
	{
		private string _methodName; 
		private object _value;

		public message(string methodName,object Value)
		{
			_methodName = methodName;
			_value = Value;
		}

		public string MethodName{get{return _methodName;}}
		public object Value{get{return _value;}}
	}
}
