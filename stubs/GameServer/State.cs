// Stand-in for the game server's database: the one account the server keeps in memory (player, cards,
// team, items, mails, other players and friendship, missions, sign-in, options, news, chat, shop balance,
// the fight in progress), built from a small seed and changed by the actions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public class Player
    {
        public string Name = "test";
        public int Sex;
        public int Element;
        public int Level = 1;
        public long Exp;
        public int Silver;
        public int Gold;
        public int FriendPoint;
        public int ActivityPoint;
        public int ChargeMoney;
        public int Stamina;
        public long StaminaTime;          // unix time the stamina was last counted
        public int ExtraCards;            // bought card capacity
        public int ExtraFriends;          // bought friend capacity
        public int ItemCapacity;
        public int World;
        public int Stage;                 // the stage of the fight in progress, 0 when none
        public int NewGuideID = -1;
    }

    public class Card
    {
        public string Id;
        public int InfoID;
        public int Level = 1;
        public int Exp;
        public int SkillLevel = 1;
        public bool NewGot = true;
        public bool Valuable;
    }

    public class Item
    {
        public ulong Serial;
        public int ItemID;
        public int Amount = 1;
        public int NowType;
    }

    // One of the team's five pairs: a robot card, its pilot card, and the position (0-5) on the field.
    public class Pair
    {
        public string Robot = string.Empty;
        public string Pilot = string.Empty;
        public int Position;
    }

    public class Mail
    {
        public int Index;
        public int SenderID = -1;          // -1: the system
        public string Sender = string.Empty;
        public int SenderIcon = -1;
        public string Title = string.Empty;
        public string Text = string.Empty;
        public long TimeSend;
        public long TimeRead;
        public int AttachmentType;         // 1 card, 2 friend points, 3 silver, 4 gold, 5 activity points, 6 item
        public int AttachmentID;
        public int Attachment;             // amount
        public bool AttachmentGot;
    }

    // Another player of the world: a friend, an inviter or a stranger who can be hired as helper.
    public class OtherPlayer
    {
        public int Id;
        public string Name;
        public int Level;
        public Card Robot;
        public Card Pilot;
        public long AliveTime;
        public long LastHired;
    }

    public class MissionRecord
    {
        public int MissionID;
        public int FinishTime;
        public int Progress = -1;
        public DateTime FinishDay;
    }

    public class ChatLine
    {
        public int Sid;
        public int Type;
        public int Cid;
        public string From;
        public string To;
        public string Word;
    }

    public class Unit
    {
        public string Key;                 // the robot card id (players), "" for enemies
        public int RobotID;
        public int PilotID;
        public int HP, MaxHP, Attack, Defence, MagicDefence, HitRate, DodgeRate, Critical, CriticalDamage, Initiative;
        public int Skill;                  // the skill its attack shows
        public int ActiveSkill;            // the robot's active skill at its skill level, 0 when none
        public int Element;
        public int DropType, DropValue, DropLevel;
        public bool Boss;
        public int BossScale = 10000;
        public bool Dead { get { return HP <= 0; } }
    }

    // The fight in progress: the team's units by position, the enemies of each wave, the battle messages so far.
    public class Fight
    {
        public int Stage;
        public int Wave;
        public int Round;
        public int Exp;
        public int Coin;
        public Dictionary<int, Unit> Team = new Dictionary<int, Unit>();
        public List<Dictionary<int, Unit>> Waves = new List<Dictionary<int, Unit>>();
        public int MessageCount;
        public bool Won;
        public bool Lost;
    }

    public class State
    {
        public const int AccountID = 1001;

        public Player Player;             // null until the player is created
        public string Session;            // the login token; null when logged out
        public readonly HashSet<string> Sessions = new HashSet<string>();   // every token given since the last logout
        public List<Card> Cards = new List<Card>();
        public List<Pair> Team = new List<Pair>();
        public int HelperID;               // the hired helper, 0 when none
        public int HelperPoint;            // the friend points the hire paid
        public int HelperPosition = 5;
        public List<Item> Items = new List<Item>();
        public ulong ClientSerial;         // the serial the client keeps for new items (item/saveserial)
        public HashSet<int> CardRecord = new HashSet<int>();
        public Dictionary<int, int> LevelRecords = new Dictionary<int, int>();     // stage -> times cleared
        public Dictionary<int, (DateTime day, int count)> StageEntries = new Dictionary<int, (DateTime, int)>();
        public Dictionary<int, int> AvgRecords = new Dictionary<int, int>();
        public int SignInPattern;
        public int SignInSteps;
        public int SignInMonth;
        public string Options = "{}";
        public string[] Bulletin = { "Iron Rain, the hard stage of Earth Front, is open: beat the Iron Tyrant!", string.Empty, "http://localhost:8080/news/" };   // the news: message, picture URL, link; none when empty
        public List<Mail> Mails = new List<Mail>();
        public List<OtherPlayer> Others = new List<OtherPlayer>();
        public HashSet<int> Friends = new HashSet<int>();
        public HashSet<int> Inviters = new HashSet<int>();
        public HashSet<int> Invited = new HashSet<int>();
        public Dictionary<int, MissionRecord> Missions = new Dictionary<int, MissionRecord>();
        public List<ChatLine> Chat = new List<ChatLine>();
        public int IsCoin;
        public Dictionary<string, string> PaidReceipts = new Dictionary<string, string>();   // store receipt -> product, once the store confirms its payment
        public List<long[]> Recharges = new List<long[]>();   // time, gold: paid on the recharge page, not yet transferred
        public int TapjoyPoints;
        public Dictionary<string, int[]> PromoCodes = new Dictionary<string, int[]>();   // code -> action, type, value
        public HashSet<string> UsedPromoCodes = new HashSet<string>();
        public Fight Fight;
        public Random Random = new Random(1);

        int m_iNextCard = 1;
        ulong m_iNextItem = 1;
        int m_iNextMail = 1;

        public static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

        public Card AddCard(int infoID, int level)
        {
            var card = new Card { Id = (m_iNextCard++).ToString(), InfoID = infoID, Level = Math.Max(1, level) };
            Cards.Add(card);
            CardRecord.Add(infoID);
            return card;
        }

        public Card FindCard(string id)
        {
            return Cards.FirstOrDefault(c => c.Id == id);
        }

        public bool InTeam(string cardID)
        {
            return Team.Any(p => p.Robot == cardID || p.Pilot == cardID);
        }

        public Item AddItem(int itemID, int amount)
        {
            var item = new Item { Serial = m_iNextItem++, ItemID = itemID, Amount = Math.Max(1, amount) };
            Items.Add(item);
            return item;
        }

        public Item FindItem(ulong serial)
        {
            return Items.FirstOrDefault(i => i.Serial == serial);
        }

        public Mail AddMail(string title, string text, int attachmentType, int attachmentID, int amount)
        {
            var mail = new Mail
            {
                Index = m_iNextMail++, Title = title, Text = text, TimeSend = Now,
                AttachmentType = attachmentType, AttachmentID = attachmentID, Attachment = amount,
            };
            Mails.Add(mail);
            return mail;
        }

        public OtherPlayer FindOther(int id)
        {
            return Others.FirstOrDefault(o => o.Id == id);
        }

        // The seed: a new player named "test" with the starting robot and pilot the create-character page
        // offers first, a few more cards, items, mails, friends, an inviter and strangers to hire.
        public static State Seed(Tables tables, bool withPlayer)
        {
            var state = new State();
            if (withPlayer)
            {
                state.CreatePlayer(tables, "test", 0, 0);
                Player p = state.Player;
                p.Silver = 20000;
                p.Gold = 500;
                p.FriendPoint = 2000;
                p.ActivityPoint = 100;

                foreach (int id in Seeds.Cards)
                    if (tables.Character(id) != null) state.AddCard(id, 1);
                // one spare robot at its max level, to be evolved (its Composite materials are among the seed's)
                Card grown = state.Cards.FirstOrDefault(c => c.InfoID == Seeds.Grown && !state.InTeam(c.Id));
                if (grown != null) grown.Level = MaxLevel(tables, grown.InfoID);
                foreach (int id in Seeds.Items)
                    if (tables.Item(id) != null) state.AddItem(id, 1);

                state.AddMail("Welcome", "Welcome, commander. A gift for the road.", 3, 0, 1000);
                state.AddMail("Supplies", "Gold for your first draws.", 4, 0, 50);
                if (Seeds.Items.Length > 0 && tables.Item(Seeds.Items[0]) != null)
                    state.AddMail("A present", "An item for your bag.", 6, Seeds.Items[0], 1);
            }

            int next = 2001;
            foreach (var (name, level, robot, pilot) in Seeds.Others)
            {
                if (tables.Character(robot) == null) continue;
                int id = next++;
                state.Others.Add(new OtherPlayer
                {
                    Id = id, Name = name, Level = level, AliveTime = Now - 3600 * level,
                    Robot = new Card { Id = "r" + id, InfoID = robot, Level = Math.Min(level, MaxLevel(tables, robot)), NewGot = false },
                    Pilot = new Card { Id = "p" + id, InfoID = tables.Character(pilot) != null ? pilot : 0, NewGot = false },
                });
            }
            // the first two are friends, the third has invited the player, the rest are strangers
            for (int i = 0; i < state.Others.Count; i++)
            {
                if (i < 2) state.Friends.Add(state.Others[i].Id);
                else if (i == 2) state.Inviters.Add(state.Others[i].Id);
            }
            state.PromoCodes["WELCOME"] = new[] { 0, 1, 100 };    // 100 gold
            state.PromoCodes["ROBOT"] = new[] { 1, 1002, 1 };     // a card
            return state;
        }

        static int MaxLevel(Tables tables, int id)
        {
            return Math.Max(1, Tables.Int(tables.Character(id), Tables.CharMaxLevel, 1));
        }

        // player/createplayer: the robot the player chose (element) and the pilot of the chosen sex, from the
        // settings the create-character page reads, form the first pair of the team.
        public void CreatePlayer(Tables tables, string name, int sex, int element)
        {
            Player = new Player { Name = name, Sex = sex, Element = element, Silver = 1000, Gold = 10 };
            string[] level = tables.PlayerLevel(1);
            Player.Stamina = Tables.Int(level, Tables.LvMaxStamina, 20);
            Player.StaminaTime = Now;
            Player.ItemCapacity = ItemCapacitySetting(tables)[0];
            Player.World = FirstWorld(tables);

            int robot = SettingID(tables, "CreateCharacterRobotID", element);
            int pilot = SettingID(tables, "CreateCharacterHumanID", sex);
            var pair = new Pair { Position = 1 };
            if (robot > 0) pair.Robot = AddCard(robot, 1).Id;
            if (pilot > 0) pair.Pilot = AddCard(pilot, 1).Id;
            if (robot > 0) Team.Add(pair);
        }

        // MaxItemCapacity: [initial, maximum, size of one extension, price of one extension]
        public static int[] ItemCapacitySetting(Tables tables)
        {
            var values = new List<int>();
            foreach (string s in tables.Setting("MaxItemCapacity").Trim('[', ']').Split(','))
                if (int.TryParse(s.Trim(), out int v)) values.Add(v);
            while (values.Count < 4) values.Add(values.Count == 0 ? 50 : values.Count == 1 ? 200 : values.Count == 2 ? 10 : 10);
            return values.ToArray();
        }

        static int FirstWorld(Tables tables)
        {
            List<string[]> worlds = tables.Rows("WorldMap");
            return worlds.Count > 0 ? Tables.Int(worlds[0], 0) : 0;
        }

        // The first id of the index-th list of a setting such as [[robot ids], [robot ids], ...].
        static int SettingID(Tables tables, string key, int index)
        {
            string text = tables.Setting(key);
            try
            {
                var lists = System.Text.Json.JsonDocument.Parse(text).RootElement;
                if (index < 0 || index >= lists.GetArrayLength()) index = 0;
                var list = lists[index];
                return list.ValueKind == System.Text.Json.JsonValueKind.Array ? list[0].GetInt32() : list.GetInt32();
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }

    // The ids the seed starts from (they exist in the game's tables; the seed skips any that do not) and the
    // server's own gacha pools (gold, friend points, event).
    public static class Seeds
    {
        public static readonly int[] Cards = { 1002, 1003, 2002, 2003, 1001, 1001, 1005, 1006, 2004, 2004 };
        public static readonly int[] Items = { 30001, 10001, 10001, 10002, 20001, 30002, 40001, 10003 };
        public const int Grown = 1001;     // the robot one of whose spares starts at its max level
        public static readonly (string name, int level, int robot, int pilot)[] Others =
        {
            ("Aki", 5, 1003, 2003), ("Bolt", 3, 1002, 2002), ("Cora", 4, 1005, 2004), ("Dax", 2, 1001, 2001), ("Eve", 6, 1006, 2004),
        };
        public static readonly int[][] GachaPools =
        {
            new[] { 1002, 1003, 1005, 1006, 2003, 2004 },
            new[] { 1001, 1002, 2001, 2002, 2003 },
            new[] { 1005, 1006, 2004 },
        };
    }
}
