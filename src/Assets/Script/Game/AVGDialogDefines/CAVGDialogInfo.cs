/*
 * Loads the AVG dialog text tables into memory and answers lookups on them. CDialogDataStorage is
 * one shared instance. Initialize loads five text tables in turn, giving the loader a parse
 * callback that receives rows as string arrays. Each _Parse method builds a CAVGDialogInfo,
 * CAVGDialogName or CAVGDialogConversation through its SerializeFrom and stores it by ID. Dialog
 * lines are grouped into one CAVGDialogInfoSequence per sequence ID, whose ToList returns them
 * ordered by DialogIndex. Separate lookups return a name or conversation text by ID, or load a
 * texture by file name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.AVGDialogDefines
{
    // Represents a info of avgdialog.
    public sealed class CAVGDialogInfo
    {
        public int DialogSequenceID = 0;

        public int DialogIndex = 0;

        public string DialogImageLName = string.Empty;

        public string DialogImageRName = string.Empty;

        public string DialogImageMName = string.Empty;

        public int DialoggerNameID = 0;

        public int DialogContextID = 0;

        public string DialogOGG = string.Empty;

        /// <summary>
        /// Fills the fields from one table row of at least eight columns: columns 0, 1, 5 and 6
        /// must parse as integers, and columns 2, 3, 4 and 7 are copied as text. A false return can
        /// leave earlier fields already overwritten, because each assignment happens before the
        /// next check; _ParseDialogInfo then drops the object.
        /// </summary>
        public bool SerializeFrom(string[] rows)
        {
            if (rows == null || rows.Length < 8)
                return false;

            if (!Int32.TryParse(rows[0], out DialogSequenceID))
                return false;

            if (!Int32.TryParse(rows[1], out DialogIndex))
                return false;

            DialogImageLName = rows[2];
            DialogImageRName = rows[3];
            DialogImageMName = rows[4];

            if (!Int32.TryParse(rows[5], out DialoggerNameID))
                return false;

            if (!Int32.TryParse(rows[6], out DialogContextID))
                return false;

            DialogOGG = rows[7];
            return true;
        }
    }

    // Represents a info sequence of avgdialog.
    public sealed class CAVGDialogInfoSequence
    {
        /// <summary>
        /// Stays -1 until set, and Add accepts only lines whose DialogSequenceID equals this value,
        /// so it must be set before any Add.
        /// </summary>
        public int DialogSequenceID = -1;
        
        /// <summary>
        /// Lines of this sequence keyed by DialogIndex.
        /// </summary>
        private Dictionary<int, CAVGDialogInfo> m_Data;

        public CAVGDialogInfoSequence()
        {
            m_Data = new Dictionary<int, CAVGDialogInfo>();
        }

        public void Add(CAVGDialogInfo info)
        {
            if (info == null || info.DialogSequenceID != this.DialogSequenceID)
                return;

            // On a duplicate DialogIndex the first line added is kept and later ones are ignored.
            if (!m_Data.ContainsKey(info.DialogIndex))
                m_Data.Add(info.DialogIndex, info);
        }

        /// <summary>
        /// Copies the stored lines into a new list sorted by ascending DialogIndex; for example,
        /// indexes added as 3, 1, 2 come back as 1, 2, 3. Changing the returned list does not
        /// change the sequence.
        /// </summary>
        public List<CAVGDialogInfo> ToList()
        {
            List<CAVGDialogInfo> list = new List<CAVGDialogInfo>();
            list.AddRange(m_Data.Values);
            list.Sort(_SortComparsion);
            return list;
        }

        public CAVGDialogInfo this[int IndexID]
        {
            get
            {
                CAVGDialogInfo info;
                // Returns null when no line has this index, since TryGetValue leaves the out value
                // at its default.
                m_Data.TryGetValue(IndexID, out info);
                return info;
            }
        }

        /// <summary>
        /// Orders null entries after non-null ones, and non-null ones by DialogIndex.
        /// </summary>
        private int _SortComparsion(CAVGDialogInfo infoL, CAVGDialogInfo infoR)
        {
            if (infoL == null)
            {
                if (infoR == null)
                    return 0;
                else
                    return 1;
            }
            else
            {
                if (infoR == null)
                    return -1;
                else
                    return infoL.DialogIndex.CompareTo(infoR.DialogIndex);
            }
        }
    }

    // Represents a name of avgdialog.
    public sealed class CAVGDialogName
    {
        public int ID = 0;
        public string Name = string.Empty;

        /// <summary>
        /// Needs at least two columns: column 0 must parse as an integer ID and column 1 is taken
        /// as the name.
        /// </summary>
        public bool SerializeFrom(string[] rows)
        {
            if (rows == null || rows.Length < 2)
                return false;

            if (!int.TryParse(rows[0], out ID))
                return false;

            Name = rows[1];

            return true;
        }
    }

    // Represents a conversation of avgdialog.
    public sealed class CAVGDialogConversation
    {
        public int ID = 0;
        public string Conversation = string.Empty;

        /// <summary>
        /// Same two-column layout as CAVGDialogName, with column 1 as the conversation text.
        /// </summary>
        public bool SerializeFrom(string[] rows)
        {
            if (rows == null || rows.Length < 2)
                return false;

            if (!Int32.TryParse(rows[0], out ID))
                return false;

            Conversation = rows[1];

            return true;
        }
    }


    public sealed class CDialogTableEntry : Game.UtilityExtension.CExtendTableEntry { }

    public sealed class CDialogTableLoader : Game.UtilityExtension.CExtendTableLoader { }

    public sealed class CDialogDataStorage
    {
        /// <summary>
        /// Created once when the class is first used; Instance returns it.
        /// </summary>
        private static readonly CDialogDataStorage instance = new CDialogDataStorage();
        /// <summary>
        /// True only after all five tables have loaded.
        /// </summary>
        private bool m_bInitialize = false;
        private string m_sImageFolder = "ScenePageData/AVGDialogger/Images/";

        // DialogSequenceID/AVGDialogInfoSequence
        private Dictionary<int, CAVGDialogInfoSequence> m_DialogInfoSequences;
        private Dictionary<int, CAVGDialogName> m_DialogName;
        private Dictionary<int, CAVGDialogConversation> m_DialogConversation;

        private CDialogDataStorage()
        {
            m_DialogInfoSequences = new Dictionary<int, CAVGDialogInfoSequence>();
            m_DialogName          = new Dictionary<int, CAVGDialogName>();
            m_DialogConversation  = new Dictionary<int, CAVGDialogConversation>();
        }

        public bool Initialize()
        {
            // Once a load succeeds, later calls return true without reloading. After a failure the
            // next call starts again from the first table, and entries already stored stay because
            // every store keeps the first entry per key.
            if (!m_bInitialize)
            {
                m_bInitialize = true;
                // The && chain stops at the first table that cannot be loaded and leaves the flag
                // false. Each _Teach table is loaded before its counterpart, so where both hold
                // the same key, the _Teach entry is the one kept.
                m_bInitialize = m_bInitialize && _LoadTable("QuestEvent_Teach", _ParseDialogInfo);
                m_bInitialize = m_bInitialize && _LoadTable("ConversationID_Teach", _ParseDialogConversation);
                
                m_bInitialize = m_bInitialize && _LoadTable("QuestEvent", _ParseDialogInfo);
                m_bInitialize = m_bInitialize && _LoadTable("NameID", _ParseDialogName);
                m_bInitialize = m_bInitialize && _LoadTable("ConversationID", _ParseDialogConversation);
            }
            return m_bInitialize;
        }

        public Texture LoadDialogImage(string imageName)
        {
            if (string.IsNullOrEmpty(imageName)) return null;
            // The path is the image folder plus the name; for example, "A" loads
            // "ScenePageData/AVGDialogger/Images/A".
            var image = Assets.Load<Texture>(m_sImageFolder + imageName);
            return image;
        }

        /// <summary>
        /// Returns an empty string, not null, for an unknown ID.
        /// </summary>
        public string DialogName(int ID)
        {
            CAVGDialogName name;
            if (m_DialogName.TryGetValue(ID, out name))
                return name.Name;
            return string.Empty;
        }

        /// <summary>
        /// Like DialogName, returns an empty string for an unknown ID.
        /// </summary>
        public string DialogConversation(int ID)
        {
            CAVGDialogConversation conversation;
            if (m_DialogConversation.TryGetValue(ID, out conversation))
                return conversation.Conversation;
            return string.Empty;
        }

        /// <summary>
        /// Reports failure only when the table asset is missing; rows the callback rejects do not
        /// affect the result. The callback is set on the loader before LoadFromAsset is called.
        /// </summary>
        private bool _LoadTable(string sFileName, Game.UtilityExtension.CExtendTableEntry.ParseFunction function)
        {
            CDialogTableLoader TableLoader = new CDialogTableLoader();
            TableLoader.EntryParseFunction = function;
            var asset = Assets.Load<TextAsset>("Table/" + sFileName);
            if (!asset)
                return false;
            TableLoader.LoadFromAsset(asset);
            return true;
        }

        private void _ParseDialogInfo(string[] rows)
        {
            CAVGDialogInfo info = new CAVGDialogInfo();
            if (info.SerializeFrom(rows))
            {
                CAVGDialogInfoSequence sequence;
                // The first row of a sequence creates its container, and its ID is set before Add,
                // which rejects lines whose ID differs from the container's.
                if (!m_DialogInfoSequences.TryGetValue(info.DialogSequenceID, out sequence))
                {
                    sequence = new CAVGDialogInfoSequence();
                    sequence.DialogSequenceID = info.DialogSequenceID;
                    m_DialogInfoSequences.Add(sequence.DialogSequenceID, sequence);
                }
                sequence.Add(info);
            }
        }

        private void _ParseDialogName(string[] rows)
        {
            CAVGDialogName name = new CAVGDialogName();
            if (name.SerializeFrom(rows))
            {
                // The first entry per ID wins; later duplicates are dropped.
                if (!m_DialogName.ContainsKey(name.ID))
                    m_DialogName.Add(name.ID, name);
            }
        }

        private void _ParseDialogConversation(string[] rows)
        {
            CAVGDialogConversation conversation = new CAVGDialogConversation();
            if (conversation.SerializeFrom(rows))
            {
                if (!m_DialogConversation.ContainsKey(conversation.ID))
                    m_DialogConversation.Add(conversation.ID, conversation);
            }
        }

        public static CDialogDataStorage Instance
        {
            get
            {
                return instance;
            }
        }

        public bool IsInitialize
        {
            get { return m_bInitialize; }
        }

        /// <summary>
        /// Returns the stored dictionary itself, so changes made by callers affect the storage.
        /// </summary>
        public Dictionary<int, CAVGDialogInfoSequence> DialogInfoSequences
        {
            get { return m_DialogInfoSequences; }
        }
    }
}
