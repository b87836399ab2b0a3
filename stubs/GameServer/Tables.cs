// Stand-in for the game server's copy of the data tables: reads the client's own Resources/Table files
// (tab-separated, first line the column names, column 0 the key; MiscTable as "key","value" lines) for
// the prices, stats and rewards the server computes with. Columns are read at the places the client's
// table loaders read them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace GameServer
{
    public class Tables
    {
        readonly string m_Folder;
        readonly Dictionary<string, List<string[]>> m_Rows = new Dictionary<string, List<string[]>>();
        readonly Dictionary<string, string[]> m_Headers = new Dictionary<string, string[]>();
        Dictionary<string, string> m_Settings;

        public Tables(string folder)
        {
            m_Folder = folder;
        }

        // Finds src/Assets/Resources/Table above the working folder or the program's folder, else where the
        // build saw it.
        public static string FindFolder()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string path = Path.Combine(dir.FullName, "src", "Assets", "Resources", "Table");
                    if (Directory.Exists(path)) return path;
                }
            }
            string built = typeof(Tables).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                .FirstOrDefault(a => a.Key == "TablesFolder")?.Value;
            return built != null && Directory.Exists(built) ? built : null;
        }

        string Text(string table)
        {
            if (m_Folder == null) return null;
            string path = Path.Combine(m_Folder, table + ".txt");
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        // Every row of a table, in file order (a key may have several rows).
        public List<string[]> Rows(string table)
        {
            if (m_Rows.TryGetValue(table, out var rows)) return rows;
            rows = new List<string[]>();
            m_Headers[table] = new string[0];
            string text = Text(table);
            if (text != null)
            {
                string[] lines = text.TrimStart('\uFEFF').Split('\n');
                m_Headers[table] = lines[0].TrimEnd('\r').Split('\t').Select(h => h.Trim()).ToArray();
                for (int i = 1; i < lines.Length; i++)
                {
                    string line = lines[i].TrimEnd('\r');
                    if (line.Trim().Length == 0) continue;
                    string[] row = line.Split('\t');
                    for (int c = 0; c < row.Length; c++) row[c] = row[c].Trim();
                    rows.Add(row);
                }
            }
            m_Rows[table] = rows;
            return rows;
        }

        // The index of a column by its name in the header line (for the tables only the server reads); -1 when absent.
        public int Column(string table, string name)
        {
            Rows(table);
            return Array.FindIndex(m_Headers[table], h => string.Equals(h, name, StringComparison.OrdinalIgnoreCase));
        }

        public List<string[]> RowsOf(string table, int key)
        {
            var found = new List<string[]>();
            foreach (string[] row in Rows(table))
                if (Int(row, 0, int.MinValue) == key) found.Add(row);
            return found;
        }

        // The first row with that key, as the client's loaders keep it; null when there is none.
        public string[] Row(string table, int key)
        {
            foreach (string[] row in Rows(table))
                if (Int(row, 0, int.MinValue) == key) return row;
            return null;
        }

        public static int Int(string[] row, int index, int def = 0)
        {
            if (row == null || index < 0 || index >= row.Length) return def;
            return int.TryParse(row[index], NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : def;
        }

        public static long Long(string[] row, int index, long def = 0)
        {
            if (row == null || index < 0 || index >= row.Length) return def;
            return long.TryParse(row[index], NumberStyles.Integer, CultureInfo.InvariantCulture, out long v) ? v : def;
        }

        public static string Str(string[] row, int index)
        {
            return row != null && index >= 0 && index < row.Length ? row[index] : string.Empty;
        }

        // A MiscTable setting, split the way CommonData.ParseGameSettingTable splits it; "" when missing.
        public string Setting(string key)
        {
            if (m_Settings == null)
            {
                m_Settings = new Dictionary<string, string>();
                string text = Text("MiscTable") ?? string.Empty;
                foreach (string line in text.Split('\n'))
                {
                    if (line.Length == 0 || line[0] != '"') continue;
                    string[] fields = line.Split(new[] { "\"," }, StringSplitOptions.RemoveEmptyEntries);
                    if (fields.Length < 2) continue;
                    for (int i = 0; i < fields.Length; i++) fields[i] = fields[i].Trim().Trim('"').Trim(',');
                    m_Settings[fields[0]] = fields[1];
                }
            }
            return m_Settings.TryGetValue(key, out string value) ? value : string.Empty;
        }

        public int SettingInt(string key, int def)
        {
            return int.TryParse(Setting(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : def;
        }

        // Column layouts, as the client's loaders read them.

        // CharacterData (CCharacterDataEntry): 0 id, 1 element, 2 rank, 3 quality, 4 type (1 robot, 2 pilot),
        // 7 max level, 8 lead value, 14 active skill, 15 max skill level, 23 normal attack, 25 attribute id, 26 box.
        public string[] Character(int id) { return Row("CharacterData", id); }
        public const int CharElement = 1, CharQuality = 3, CharType = 4, CharMaxLevel = 7, CharLead = 8,
            CharActiveSkill = 14, CharMaxSkillLevel = 15, CharNormalAttack = 23, CharAttributeID = 25, CharBox = 26;

        // CharacterAttributeData (CCharacterAttributeEntry), key = attribute id * 1000 + level.
        public string[] Attribute(int characterID, int level)
        {
            string[] c = Character(characterID);
            return c == null ? null : Row("CharacterAttributeData", Int(c, CharAttributeID) * 1000 + level);
        }
        public const int AttrHP = 1, AttrAttack = 2, AttrDefence = 3, AttrMagicDefence = 4, AttrHeal = 5, AttrHitRate = 6,
            AttrDodgeRate = 7, AttrCritical = 8, AttrCriticalDamage = 9, AttrInitiative = 10, AttrExp = 11,
            AttrCostMoney = 12, AttrMaterialExp = 13, AttrSellPrice = 14;

        // PlayerLevelData (CPlayerLevelDataEntry): 0 level, 1 max exp, 2 max stamina, 3 recovery, 4 recovery time,
        // 5 leading capacity, 6 max friend, 7 max card capacity.
        public string[] PlayerLevel(int level) { return Row("PlayerLevelData", level); }
        public const int LvMaxExp = 1, LvMaxStamina = 2, LvRecovery = 3, LvRecoveryTime = 4, LvLeading = 5,
            LvMaxFriend = 6, LvMaxCard = 7;

        // ItemTable (ItemTableEntry): 0 id, 1 icon, 2 use level, 3 category, 4 type, 5 quality, 6 effect,
        // 7 use id, 8 can sell, 9 price.
        public string[] Item(int id) { return Row("ItemTable", id); }
        public const int ItemUseLevel = 2, ItemCategory = 3, ItemEffect = 6, ItemUseID = 7, ItemCanSell = 8, ItemPrice = 9;
        public const int CategoryUse = 2, CategoryGift = 3, CategoryLuckyBag = 4;
    }
}
