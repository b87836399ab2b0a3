/*
 * Caches assets loaded from Unity's Resources by path, each with a level that UnloadAll uses to
 * release a range of them. Load and Load<T> go straight to _Load, while Initialize, Update,
 * InceptTasks and LoadAsync queue a Task on the shared static list. The AssetsLoader daemon then
 * calls _Step every frame. _Step works through the queue in order, loading up to LoadingLimit
 * paths in total per frame and reporting each asset or error, then progress, then finish. Every
 * listener callback runs through _Call, so an exception thrown by one is logged and the queue
 * keeps going.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 资源载入: 所有资源都在本地, 经由 Resources 载入并缓存 (以路径为 Key)
/// <para>InceptTasks 把一组路径排成任务, 每帧最多载入 LoadingLimit 个, 回报进度与每个载入的资源, 全部载完后 onFinish</para>
/// <para>任务由常驻的 Loader (CDaemon) 每帧推动; Pause(true) 时暂停</para>
/// <para>iLevel: 任务载入的资源的等级, UnloadAll(iLevel) 释放等级 &gt;= iLevel 的资源 (表格用 0, 换场景时释放 1 以上)</para>
/// </summary>
public static class Assets
{
    /// <summary>
    /// Any callback may be left null; _Step checks each one before calling it.
    /// </summary>
    public class Listener
    {
        public Action<float> onProgress;
        public Action onFinish;
        public Action<UnityEngine.Object> onLoaded;
        public Action<string> onError;
    }

    const int DefaultLoadingLimit = 4;
    const int DefaultLevel = 1;

    class CachedAsset
    {
        public UnityEngine.Object m_Asset;
        public int m_iLevel;
    }

    class Task
    {
        public List<string> m_lstPath;
        public Type m_Type;             // null: 不指定类型
        public int m_iLevel;
        public Listener m_Listener;
        /// <summary>
        /// Index of the next path to load, which is also the count of paths tried so far, failures
        /// included; progress is computed from it.
        /// </summary>
        public int m_iDone;
        /// <summary>
        /// Set by StopAllTasks, so a _Step that still holds this task (for example, when a callback
        /// stops all tasks) stops loading and reporting for it.
        /// </summary>
        public bool m_bStopped;
    }

    /// <summary>
    /// Keyed by the exact path string, so two spellings of one path are cached separately.
    /// </summary>
    static Dictionary<string, CachedAsset> s_mapCache = new Dictionary<string, CachedAsset>();
    static List<Task> s_lstTask = new List<Task>();
    static bool s_bPaused = false;

    /// 推动任务的常驻物件
    public static AssetsLoader Loader
    {
        get { return CDaemon<AssetsLoader>.Instance; }
    }

    public static void UseDefaultLoadingLimit()
    {
        Loader.LoadingLimit = DefaultLoadingLimit;
    }

    // ***********************************************************************

    /// 准备资源清单; 资源都在本地, 没有要取得的清单, 下一帧即完成
    public static void Initialize(Listener listener)
    {
        _AddTask(new List<string>(), null, DefaultLevel, listener);
    }

    /// 更新资源; 资源都在本地, 没有要更新的, 下一帧即完成
    public static void Update(Listener listener)
    {
        _AddTask(new List<string>(), null, DefaultLevel, listener);
    }

    public static void InceptTasks(List<string> lstPath, Listener listener)
    {
        InceptTasks(lstPath, DefaultLevel, listener);
    }

    public static void InceptTasks(List<string> lstPath, int iLevel, Listener listener)
    {
        // The list is copied, so later edits to the caller's list do not affect the task; a null
        // list becomes an empty task that reports progress 1 and finishes on the next step.
        _AddTask(new List<string>(lstPath ?? new List<string>()), null, iLevel, listener);
    }

    /// 在后续的帧载入一个资源, 载入失败时 callback(null)
    public static void LoadAsync<T>(string sPath, Action<T> callback) where T : UnityEngine.Object
    {
        Listener listener = new Listener();
        // onFinish calls back with null only when onLoaded never fired, so a missing asset gives a
        // logged warning followed by callback(null).
        bool bLoaded = false;
        listener.onLoaded = (UnityEngine.Object asset) =>
        {
            bLoaded = true;
            if (null != callback)
            {
                callback(asset as T);
            }
        };
        listener.onError = (string sError) =>
        {
            Debug.LogWarning(sError);
        };
        listener.onFinish = () =>
        {
            if (!bLoaded && null != callback)
            {
                callback(null);
            }
        };
        _AddTask(new List<string>() { sPath }, typeof(T), DefaultLevel, listener);
    }

    public static UnityEngine.Object Load(string sPath)
    {
        return _Load(sPath, null, DefaultLevel);
    }

    public static T Load<T>(string sPath) where T : UnityEngine.Object
    {
        return _Load(sPath, typeof(T), DefaultLevel) as T;
    }

    public static void Pause(bool bPause)
    {
        s_bPaused = bPause;
    }

    /// 取消所有未完成的任务 (不再回报)
    public static void StopAllTasks()
    {
        foreach (Task task in s_lstTask)
        {
            task.m_bStopped = true;
        }
        s_lstTask.Clear();
    }

    /// 释放等级 >= iLevel 的缓存资源
    public static void UnloadAll(int iLevel)
    {
        // Keys are collected first because removing from a Dictionary while enumerating it throws.
        List<string> lstRemove = new List<string>();
        foreach (KeyValuePair<string, CachedAsset> pair in s_mapCache)
        {
            if (pair.Value.m_iLevel >= iLevel)
            {
                lstRemove.Add(pair.Key);
            }
        }
        foreach (string sPath in lstRemove)
        {
            s_mapCache.Remove(sPath);
        }
        Resources.UnloadUnusedAssets();
    }

    /// 释放一个资源; bUnloadAllLoadedObjects 为 false 时只移出缓存 (仍在使用的保留)
    public static void Unload(UnityEngine.Object asset, bool bUnloadAllLoadedObjects)
    {
        if (asset == null)
        {
            return;
        }

        List<string> lstRemove = new List<string>();
        foreach (KeyValuePair<string, CachedAsset> pair in s_mapCache)
        {
            if (pair.Value.m_Asset == asset)
            {
                lstRemove.Add(pair.Key);
            }
        }
        foreach (string sPath in lstRemove)
        {
            s_mapCache.Remove(sPath);
        }

        // Unity does not allow Resources.UnloadAsset on GameObjects or Components, so those are
        // only dropped from the cache.
        if (bUnloadAllLoadedObjects && !(asset is GameObject) && !(asset is Component))
        {
            Resources.UnloadAsset(asset);
        }
    }

    public static void UnloadUnusedAssets()
    {
        Resources.UnloadUnusedAssets();
    }

    // ***********************************************************************

    static void _AddTask(List<string> lstPath, Type type, int iLevel, Listener listener)
    {
        Task task = new Task();
        task.m_lstPath = lstPath;
        task.m_Type = type;
        task.m_iLevel = iLevel;
        // An empty Listener replaces null, so _Step can read its fields without checking the
        // listener itself.
        task.m_Listener = listener ?? new Listener();
        s_lstTask.Add(task);

        // 确保有物件推动任务
        if (!CDaemon<AssetsLoader>.isQuitting)
        {
            // No loader is created while the application is quitting, so a task added then stays
            // queued.
            CDaemon<AssetsLoader>.Create();
        }
    }

    static UnityEngine.Object _Load(string sPath, Type type, int iLevel)
    {
        if (String.IsNullOrEmpty(sPath))
        {
            return null;
        }

        CachedAsset cached;
        if (s_mapCache.TryGetValue(sPath, out cached))
        {
            // A destroyed asset compares equal to null through Unity's operator, and an entry of
            // the wrong type fails the type test; both are evicted and loaded again. A cache hit
            // keeps the lower level: an asset cached at 1 and loaded again at 0 becomes 0 and
            // survives UnloadAll(1).
            if (cached.m_Asset != null && (null == type || type.IsInstanceOfType(cached.m_Asset)))
            {
                cached.m_iLevel = Math.Min(cached.m_iLevel, iLevel);
                return cached.m_Asset;
            }
            s_mapCache.Remove(sPath);
        }

        UnityEngine.Object asset = (null == type) ? Resources.Load(sPath) : Resources.Load(sPath, type);
        if (asset == null)
        {
            return null;
        }

        // 资源名称为档名
        string sName = sPath.Substring(sPath.LastIndexOf('/') + 1);
        // The name is the part after the last '/': "UI/Icons/sword" gives "sword"; a path with no
        // '/' gives the whole path, because LastIndexOf returns -1.
        if (asset.name != sName)
        {
            asset.name = sName;
        }

        cached = new CachedAsset();
        cached.m_Asset = asset;
        cached.m_iLevel = iLevel;
        s_mapCache[sPath] = cached;
        return asset;
    }

    /// 每帧由 Loader 调用: 依序处理任务, 共载入最多 iLimit 个资源
    static void _Step(int iLimit)
    {
        // The budget is at least 1, so even a limit of 0 makes progress, and it is shared by all
        // tasks handled in this frame.
        int iBudget = Math.Max(1, iLimit);
        while (!s_bPaused && s_lstTask.Count > 0)
        {
            Task task = s_lstTask[0];
            Listener listener = task.m_Listener;
            int iTotal = task.m_lstPath.Count;

            while (task.m_iDone < iTotal && iBudget > 0 && !s_bPaused && !task.m_bStopped)
            {
                string sPath = task.m_lstPath[task.m_iDone];
                // The counter moves before loading, so a missing asset counts as done and cannot
                // stall the task.
                ++task.m_iDone;
                --iBudget;

                UnityEngine.Object asset = _Load(sPath, task.m_Type, task.m_iLevel);
                if (asset == null)
                {
                    _Call(() => { if (null != listener.onError) listener.onError("Asset not found: " + sPath); });
                }
                else
                {
                    _Call(() => { if (null != listener.onLoaded) listener.onLoaded(asset); });
                }
            }

            // The task was stopped by a callback; no progress or finish is reported, and the outer
            // loop checks the queue again.
            if (task.m_bStopped)
            {
                continue;
            }

            // Example: 10 paths with a limit of 4 report 0.4, 0.8 and then 1.0 over three frames;
            // an empty task reports 1.
            float fProgress = (iTotal == 0) ? 1.0f : (float)task.m_iDone / iTotal;
            _Call(() => { if (null != listener.onProgress) listener.onProgress(fProgress); });

            // Checked again because the progress callback itself may stop tasks or pause loading.
            if (task.m_bStopped || task.m_iDone < iTotal || s_bPaused)
            {
                // 预算用完或暂停: 下一帧继续
                return;
            }

            // The task is removed by reference because callbacks may already have added tasks to
            // the list or removed them from it.
            s_lstTask.Remove(task);
            _Call(() => { if (null != listener.onFinish) listener.onFinish(); });

            // With budget left, the next task starts in this same frame, so several small or empty
            // tasks can finish together.
            if (iBudget <= 0)
            {
                return;
            }
        }
    }

    static void _Call(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// 常驻物件: 每帧推动任务
    public class AssetsLoader : CDaemon<AssetsLoader>
    {
        int m_iLoadingLimit = DefaultLoadingLimit;

        /// 每帧最多载入的资源数
        public int LoadingLimit
        {
            get { return m_iLoadingLimit; }
            // Values below 1 are raised to 1.
            set { m_iLoadingLimit = Math.Max(1, value); }
        }

        /// <summary>
        /// Unity calls this every frame while the daemon is active, which is what moves queued
        /// tasks forward.
        /// </summary>
        void Update()
        {
            _Step(m_iLoadingLimit);
        }
    }
}
