/*
 * Applies an icon ID to the sprite or texture widget on this GameObject, and removes this loader
 * component once the icon is applied. Setting UIIconID starts the work: a UISprite gets the ID as
 * its sprite name at once, while a UITexture loads "Texture/<id>" asynchronously behind a waiting
 * indicator. If that load returns nothing, a reconnect prompt pauses asset loading and retries the
 * same file when dismissed. When a load ends, state records the outcome, OnIconLoaded fires, and
 * the component destroys itself, so each instance handles one load.
 */
using System;
using UnityEngine;

/// <summary>
/// 从服务器下载动态地图，载入到内存
/// </summary>
public class UIIconTextureLoader : MonoBehaviour
{
    /// <summary>
    /// None is also the state after a sprite is set or a texture is applied; the other values name
    /// how a texture load ended or that it is still running.
    /// </summary>
    public enum DownloadState
    {
        None,
        Downloading,
        NoWidget,
        NoTexture
    }
    public DownloadState state
    {
        get; 
        private set;
    }

    public Action<UIIconTextureLoader> OnIconLoaded;

    [SerializeField]
    private String m_UIIconID;
    public String UIIconID
    {
        set { _LoadIcon(value); }
        get { return m_UIIconID; }
    }

    public UISprite UIIconSprite
    {
        get
        {
            return UIIconWidget as UISprite;
        }
    }
    public UITexture UIIconTexture
    {
        get
        {
            return UIIconWidget as UITexture;
        }
    }
    /// <summary>
    /// If neither widget type exists, a UITexture is added, so reading this property (or
    /// UIIconTexture) can change the GameObject.
    /// </summary>
    public UIWidget UIIconWidget
    {
        get
        {
            UIWidget widget = gameObject.GetComponent<UISprite>();
            if(widget == null)
            {
                widget = gameObject.GetComponent<UITexture>();
            }
            if (widget == null)
            {
                widget = gameObject.AddComponent<UITexture>();
            }
            return widget;
        }
    }
    [SerializeField]
    private bool m_bGrayScaled = false;
    public bool GrayScaled
    {
        get
        {
            return m_bGrayScaled;
        }
        set
        {
            // The flag is stored before the widget check, so on a sprite widget it is kept but no
            // material changes.
            string shaderName = (m_bGrayScaled = value) ? "NGUICustom/GrayScale" : "Unlit/Transparent Colored";
            Material material = null;

            UITexture widget = UIIconTexture;
            if (widget == null)
            {
                return;
            }
            // A new material is built whenever the shader differs; otherwise the current one is
            // copied, so the widget never shares its previous material object.
            if (null == widget.material || widget.material.shader.name != shaderName)
            {
                material = new Material(Shader.Find(shaderName));
            }
            else
            {
                material = new Material(widget.material);
            }

            widget.material = material;
            widget.mainTexture = widget.mainTexture;
        }
    }
    [SerializeField]
    private GameObject uiWaiting; //waiting UI for loading icon
    
    //--------------------------------------------------------------------------------
    void OnDestroy()
    {
        ShowWaiting(false);
        MRelease.ClearAllObjectPoint(this);
    }

    //--------------------------------------------------------------------------------
    public void ShowWaiting(bool value)
    {
        // The liveness checks let this run during teardown; the waiting UI is not created once the
        // app is quitting.
        if (value && this && gameObject && transform)
        {
            if (uiWaiting == null && !CDaemon<GameApp>.isQuitting )
            {
                uiWaiting = CDaemon<GameApp>.Instance.UIWaiting(transform, "Loading", 12);
            }
        }
        else
        {
            if (uiWaiting)
            {
                GameObject.Destroy(uiWaiting);
                uiWaiting = null;
            }
        }
    }

    void _LoadIcon(String iconID)
    {
        m_UIIconID = iconID;

        // The state is set before branching, so the empty-ID texture path still passes through
        // Downloading before ending as NoTexture.
        state = DownloadState.Downloading;

        if (UIIconTexture)
        {
            if (string.IsNullOrEmpty(m_UIIconID))
            {
                _OnTextureDownloaded(null);
            }
            else
            {
                _LoadTexture(m_UIIconID);
            }
        }
        else if (UIIconSprite)
        {
            UIIconSprite.spriteName = m_UIIconID;
            UIIconSprite.enabled = !string.IsNullOrEmpty(m_UIIconID);
            state = DownloadState.None;

            if (null != OnIconLoaded)
            {
                OnIconLoaded(this);
            }

            // Only this loader component is removed; the sprite and its assigned name stay.
            DestroyImmediate(this);
        }
    }

    void _LoadTexture(string fileName)
    {
        ShowWaiting(true);

        UITexture widget = UIIconTexture;
        if (widget)
        {
            widget.cachedTransform.localScale = Vector3.one;
            widget.mainTexture = null;
            // Materials here are created per load, so the old one is destroyed before clearing
            // rather than left behind.
            Destroy(widget.material);
            widget.material = null;
        }
        
        Assets.LoadAsync<Texture>("Texture/" + fileName, (texture) =>
            {
                if (texture != null)
                {
                    _OnTextureDownloaded(texture);
                }
                else if (!CDaemon<GameApp>.isQuitting)
                {
                    // Each failed load shows a new prompt and retries with the same file name,
                    // repeating until a texture arrives or the app quits.
                    Assets.Pause(CDaemon<GameApp>.Instance.UIReconnect(() =>
                    {
                        Assets.Pause(false);
                        _LoadTexture(fileName);
                    }));
                }
            });
    }

    // 从服务器下载完成后的回调
    void _OnTextureDownloaded(Texture downloadedTexture)
    {
        // The load can finish after this component was destroyed; Unity's null comparison catches
        // that case.
        if (this == null || gameObject == null)
        {
            return;
        }

        UITexture widget = UIIconTexture;
        // With the widget getter above, this is null only when a UISprite is present.
        if (widget == null)
        {
            state = DownloadState.NoWidget;
            if (null != OnIconLoaded)
            {
                OnIconLoaded(this);
            }
            DestroyImmediate(this);
            return;
        }

        Material material = null;
        string shaderName = GrayScaled ? "NGUICustom/GrayScale" : "Unlit/Transparent Colored";

        if (null == widget.material || widget.material.shader.name != shaderName)
        {
            material = new Material(Shader.Find(shaderName));
        }
        else
        {
            material = new Material(widget.material);
        }

        if(downloadedTexture)
        {
            state = DownloadState.None;
            widget.material = material;
            widget.mainTexture = downloadedTexture;
            // On success the widget is resized to the texture's pixel size; the failure branch
            // instead resets the scale to one.
            widget.MakePixelPerfect();
            ShowWaiting(false);
        }
        else
        {
            state = DownloadState.NoTexture;
            widget.cachedTransform.localScale = Vector3.one;
            widget.mainTexture = null;
            Destroy(widget.material);
            widget.material = null;
        }

        if (null != OnIconLoaded)
        {
            OnIconLoaded(this);
        }
        // The callback runs before destruction, so handlers can still read state and UIIconID.
        DestroyImmediate(this);
    }
} // end of UIIconTextureLoader
