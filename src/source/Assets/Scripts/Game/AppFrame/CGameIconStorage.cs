/*
 * Process-wide singleton that downloads icon textures by name, merges concurrent requests for the
 * same icon and keeps finished textures in a size-limited in-memory cache. LoadIconTexture answers
 * from the cache at once, or adds the callback to the pending request, or starts a CWWWAssist
 * download and records which icon it serves. When the helper is destroyed, its callback finds the
 * icon through that record, caches any texture, runs every queued callback and drops the pending
 * entry. Both maps must stay in step, because a helper not found in the assist map is ignored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 保存 Icon 的贴图
public class CGameIconStorage
{
    /// <summary>
    /// Pairs an icon name with the multicast delegate of all callers waiting for it.
    /// </summary>
    class CallbackStorage
    {
        String m_sKey;
        OnTextureLoadedCallback m_CallBack;

        public CallbackStorage()
        {
            this.m_sKey = null;
            this.m_CallBack = null;
        }

        ~CallbackStorage()
        {
            this.m_sKey = null;
            this.m_CallBack = null;
        }

        public String Key
        {
            set { this.m_sKey = value; }
            get { return this.m_sKey; }
        }
        public OnTextureLoadedCallback CallBack
        {
            set { this.m_CallBack = value; }
            get { return this.m_CallBack; }
        }
    }

    /// <summary>
    /// 回调委托
    /// </summary>
    /// <param name="texture"></param>
    public delegate void OnTextureLoadedCallback(Texture texture);
    private readonly static CGameIconStorage m_Instance = new CGameIconStorage();
    
    /// <summary>
    /// Icons with a download in flight; a key present here means later requests only queue their
    /// callback.
    /// </summary>
    Dictionary<String, CallbackStorage> m_IconNameToCallbackStorage;
    /// <summary>
    /// Maps each running helper back to its icon name, since the helper's callback receives only
    /// the helper itself.
    /// </summary>
    Dictionary<CWWWAssist, String> m_AssistToStorageKey;

	int cachedCount;
	int cachedSize;
    readonly Dictionary<String, Texture> m_mapCachedTexture = new Dictionary<String, Texture>();
	/// <summary>
	/// Cache budget of 100 MiB, that is 104,857,600 bytes of estimated texture memory.
	/// </summary>
	int cachedLimit = 100 * 1024 * 1024;

	CGameIconStorage()
    {
        this.m_IconNameToCallbackStorage = new Dictionary<String, CallbackStorage>();
        this.m_AssistToStorageKey = new Dictionary<CWWWAssist, String>();
       
        _LoadTextureFromDevice();
    }

    ~CGameIconStorage()
    {
        foreach ( String key in this.m_IconNameToCallbackStorage.Keys )
        {
            this.m_IconNameToCallbackStorage[key] = null;
        }

        foreach (CWWWAssist key in this.m_AssistToStorageKey.Keys)
        {
            this.m_AssistToStorageKey[key] = null;
        }

        this.m_IconNameToCallbackStorage.Clear();
        this.m_IconNameToCallbackStorage = null;
        
        this.m_AssistToStorageKey.Clear();
        this.m_AssistToStorageKey = null;
    }

    void _LoadTextureFromDevice()
    {
    }

    public static CGameIconStorage Instance
    {
        get { return m_Instance; }
    }

    public bool LoadIconTexture(String IconName, OnTextureLoadedCallback callback )
    {
        if (callback == null)
        {
            Debug.LogError( "CGameIconStorage.LoadWWWUITexture: callback can't be null" );
            return(false);
        }

        if (this.m_mapCachedTexture.ContainsKey( IconName ))
        {
            // A cache hit calls back synchronously, before this method returns.
            callback( this.m_mapCachedTexture[IconName] );
        }
        else if (this.m_IconNameToCallbackStorage.ContainsKey( IconName ))
        {
            // 添加到队列中
            this.m_IconNameToCallbackStorage[IconName].CallBack += callback;
        }
        else
        {
            CallbackStorage cbs = new CallbackStorage();
            cbs.Key = IconName;
            cbs.CallBack += callback;
            this.m_IconNameToCallbackStorage.Add( IconName, cbs );

            // GamePaths.Icon is a format string into which the icon name is inserted.
            CWWWAssist assist = CWWWAssist.CreateWWWAssist(string.Format(GamePaths.Icon, IconName), _ServerDownloadCallBack);
            this.m_AssistToStorageKey.Add( assist, cbs.Key );
        }

        return(true);
    }

    // 从设备读取成功后的回调
    void _DeviceLoadCallback( CWWWAssist result )
    {
        if (result == null)
        {
            return;
        }

        if ( !this.m_AssistToStorageKey.ContainsKey( result ) )
        {
            return;
        }

        String key = this.m_AssistToStorageKey[result];
        this.m_AssistToStorageKey.Remove( result );

        if ( !this.m_IconNameToCallbackStorage.ContainsKey( key ) )
        {
            return;
        }

        CallbackStorage storage = this.m_IconNameToCallbackStorage[key];

        Texture texture = result.WWWTexture;

        if (texture != null)
        {
            if(storage.CallBack != null)
            {
                storage.CallBack( texture );
            }
            
            this.m_IconNameToCallbackStorage.Remove( key );
            storage = null;
        }
        else
        {
            // A missing texture falls back to a server download that reuses the same storage, so
            // the queued callbacks are kept.
            CWWWAssist assist = CWWWAssist.CreateWWWAssist(string.Format(GamePaths.Icon, key), _ServerDownloadCallBack);
            this.m_AssistToStorageKey.Add( assist, storage.Key );
        }
    }

    // 从服务器读取完成后的回调
    void _ServerDownloadCallBack( CWWWAssist result )
    {
        if ( result == null )
        {
            return;
        }

        if ( !this.m_AssistToStorageKey.ContainsKey( result ) )
        {
            return;
        }

        String key = this.m_AssistToStorageKey[result];
        this.m_AssistToStorageKey.Remove( result );

        if ( !this.m_IconNameToCallbackStorage.ContainsKey( key ) )
        {
            return;
        }

        CallbackStorage storage = this.m_IconNameToCallbackStorage[key];
        Texture texture = result.WWWTexture;

        if ( texture != null )
        {
            _SaveIconTexture( storage.Key, texture );
        }

        // Callbacks run even when the texture is null, so waiting callers learn of a failed
        // download; removing the entry afterwards lets a later request try again.
        if (storage.CallBack != null)
        {
			storage.CallBack( texture );
        }

        this.m_IconNameToCallbackStorage.Remove( key );
        storage = null;
    }

    // 保存数据包中的 ICON 资源
    void _SaveIconTexture(String IconName, Texture texture)
    {
        if (this.m_mapCachedTexture.ContainsKey( IconName ))
        {
			Texture oldTexture = m_mapCachedTexture[IconName];
            this.m_mapCachedTexture[IconName] = texture;
            // Replacing an icon swaps its size in the total without changing the count.
            cachedSize -= oldTexture.width * oldTexture.height * 4;
        }
        else
        {
            this.m_mapCachedTexture.Add( IconName, texture );
            ++cachedCount;
        }

		// Size is estimated at four bytes per pixel, so a 256x256 icon adds 262,144 bytes.
		cachedSize += texture.width * texture.height * 4;
        while (cachedSize > cachedLimit)
        {
            // Evicts the first other entry the dictionary enumerates. The break is required
            // because removing an entry during a foreach makes the enumerator's next step throw.
            // The outer loop repeats until the total fits.
            foreach (KeyValuePair<String, Texture> pair in m_mapCachedTexture)
            {
                if ( pair.Key != IconName )
                {
                    this.m_mapCachedTexture.Remove( pair.Key );
                    cachedSize -= pair.Value.width * pair.Value.height*4;
                    --cachedCount;
                    break;
                }
            }
        }

		Debug.Log("icon texture cached count: " + cachedCount + "\nicon texture cached size: " + cachedSize);
    }
} // end of CGameIconStorage
