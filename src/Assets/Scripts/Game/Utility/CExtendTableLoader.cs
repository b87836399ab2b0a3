/*
 * Table loader that routes every parsed row to a caller-supplied delegate, falling back to the
 * base entry's row handling when none is set. The loader hands out one shared entry for all keys.
 * Text can come from a URL, a Resources path, an asset bundle table or a TextAsset, and each of
 * these routes ends in ParseText.
 */
using System;

namespace Game.UtilityExtension
{
    /// <summary>
    /// 使用委托方法回调解析
    /// <para>参考：GUtTableLoader 的说明</para>
    /// </summary>
    public class CExtendTableEntry : GUtTableEntry
    {
        public delegate void ParseFunction(String[] sRow);
        public ParseFunction OnParseEntry = null;

        /// 重载处理每一行数据的方法
        public override void _Update(String[] sRow)
        {
            if (null != OnParseEntry)
            {
                OnParseEntry(sRow);
            }
            else
            {
                base._Update(sRow);
            }
        }
    }

    /// <summary>
    /// 重载实现自己的 FileEntry
    /// </summary>
    public class CExtendTableLoader : GUtTableLoader
    {
        private CExtendTableEntry FileEntryBase;

        public CExtendTableLoader()
            : base()
        {
            FileEntryBase = new CExtendTableEntry();
        }

        /// <summary>
        /// Returns the same shared entry whatever the key, so every row reaches the one
        /// OnParseEntry delegate.
        /// </summary>
        protected override GUtTableEntry _MakeEntry( int iKey )
        {
            return FileEntryBase;
        }

        // 设置委托方法
        public CExtendTableEntry.ParseFunction EntryParseFunction
        {
            get
            {
                return FileEntryBase.OnParseEntry;
            }
            set
            {
                FileEntryBase.OnParseEntry = value;
            }
        }

        /// 重载 WWW加载，使用委托方法回调
        public bool LoadFromWWW(String url)
        {
            if (String.IsNullOrEmpty(url))
            {
                return(false);
            }
            // Returns true as soon as the request is started, not when data has arrived; parsing
            // happens later in _LoadFromWWWCB, when the helper object is destroyed.
            CWWWAssist _a = CWWWAssist.CreateWWWAssist(url, _LoadFromWWWCB);
            return(true);
        }
        protected virtual void _LoadFromWWWCB(CWWWAssist sender)
        {
            // An invalid helper means no request was made because the URL was empty; ParseText
            // still runs, with null.
            if ( !sender.IsValid )
            {
                ParseText( null );
                return;
            }

            // GetTextFromBytes returns null for a failed request, so errors also reach ParseText
            // as null.
            ParseText(sender.GetTextFromBytes());
        }

        /// 重载 LoadFromFile
        public bool LoadFromResource(String sFilePath)
        {
            if (String.IsNullOrEmpty(sFilePath))
            {
                return (false);
            }

            UnityEngine.TextAsset FileAsset = (UnityEngine.TextAsset)
                UnityEngine.Resources.Load(sFilePath, typeof(UnityEngine.TextAsset));
            if (null == FileAsset)
            {
                UnityEngine.Debug.LogWarning("File not found: " + sFilePath);
                return (false);
            }

            return LoadFromAsset(FileAsset);
        }

        public bool LoadFromAssetBundle(string tableName)
        {
            // Looks up the table under the Table/ prefix, so tableName "Item" loads "Table/Item";
            // a null result makes LoadFromAsset return false.
            UnityEngine.TextAsset FileAsset = Assets.Load<UnityEngine.TextAsset>("Table/" + tableName);
            return LoadFromAsset(FileAsset);
        }

        public bool LoadFromAsset(UnityEngine.TextAsset FileAsset)
        {
            if(null == FileAsset)
            {
                return false;
            }

            return (ParseText(FileAsset.text));
        }

    } // end of CExtendTableLoader
} // end of Game.UtilityExtension
