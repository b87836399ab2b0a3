// Stand-in for the game server's actions: each action the client posts (login/login, player/getplayer,
// contact/contactlist, mail/inbox ...) reads its request, changes the state as it asks and answers with
// the JSON fields the client's callback reads. This file: the dispatch, login, the player, friends,
// mails, chat, shop and store. Cards and items are in Actions.Cards.cs, stages, fights and missions in
// Actions.Fight.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    // The posted JSON, read leniently: numbers may come as strings and strings as numbers.
    public class Request
    {
        readonly JsonElement m_Root;

        public Request(string json)
        {
            try
            {
                var options = new JsonDocumentOptions { AllowTrailingCommas = true };
                m_Root = JsonDocument.Parse(string.IsNullOrWhiteSpace(json) ? "{}" : json, options).RootElement;
            }
            catch (JsonException)
            {
                m_Root = JsonDocument.Parse("{}").RootElement;
            }
        }

        public JsonElement Get(string key)
        {
            return m_Root.ValueKind == JsonValueKind.Object && m_Root.TryGetProperty(key, out JsonElement e) ? e : default;
        }

        public bool Has(string key) { return Get(key).ValueKind != JsonValueKind.Undefined; }

        public static long ToLong(JsonElement e, long def)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? l : (long)e.GetDouble();
                case JsonValueKind.String: return long.TryParse(e.GetString().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out long v) ? v : def;
                case JsonValueKind.True: return 1;
                case JsonValueKind.False: return 0;
                default: return def;
            }
        }

        public static string ToStr(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Undefined:
                case JsonValueKind.Null: return null;
                default: return e.GetRawText();
            }
        }

        public int Int(string key, int def = 0) { return (int)ToLong(Get(key), def); }
        public long Long(string key, long def = 0) { return ToLong(Get(key), def); }
        public string Str(string key) { return ToStr(Get(key)); }
        public bool Bool(string key) { return ToLong(Get(key), 0) != 0 || (Get(key).ValueKind == JsonValueKind.String && Get(key).GetString() == "true"); }

        public List<JsonElement> List(string key)
        {
            JsonElement e = Get(key);
            return e.ValueKind == JsonValueKind.Array ? e.EnumerateArray().ToList() : new List<JsonElement>();
        }

        // An object of index -> value ({"0": "12", "1": "15"}) or an array, as index -> value.
        public SortedDictionary<int, JsonElement> Map(string key)
        {
            var map = new SortedDictionary<int, JsonElement>();
            JsonElement e = Get(key);
            if (e.ValueKind == JsonValueKind.Object)
            {
                foreach (JsonProperty p in e.EnumerateObject())
                    if (int.TryParse(p.Name, out int i)) map[i] = p.Value;
            }
            else if (e.ValueKind == JsonValueKind.Array)
            {
                int i = 0;
                foreach (JsonElement v in e.EnumerateArray()) map[i++] = v;
            }
            return map;
        }
    }

    public partial class Actions
    {
        // The error code the client understands for a failed request (the mission code treats 4 as an error).
        public const int ErrorCode = 4;

        readonly State S;
        readonly Tables T;
        readonly Dictionary<string, Func<Request, JsonNode>> m_Handlers;

        public Actions(State state, Tables tables)
        {
            S = state;
            T = tables;
            m_Handlers = new Dictionary<string, Func<Request, JsonNode>>
            {
                { "login/login", Login },
                { "login/logout", Logout },
                { "login/maintenance", r => new JsonObject { ["url"] = string.Empty } },
                { "login/test", r => new JsonObject { ["result"] = S.Session != null, ["account_id"] = State.AccountID } },

                { "player/getplayer", GetPlayer },
                { "player/createplayer", CreatePlayer },
                { "player/getcardpairgroup", GetCardPairGroup },
                { "player/formpairgroup", FormPairGroup },
                { "player/pairposition", PairPosition },
                { "player/getcardalbum", GetCardAlbum },
                { "player/levelrecord", LevelRecord },
                { "player/getitembag", GetItemBag },
                { "player/onlinegift", OnlineGift },
                { "player/getassistant", GetAssistant },
                { "player/getavgrecord", GetAvgRecord },
                { "player/addavgrecord", AddAvgRecord },
                { "player/expendmoneyByType", ExpendMoneyByType },
                { "player/newGuideID", NewGuideID },
                { "player/loadoption", LoadOption },
                { "player/saveoption", SaveOption },
                { "player/_useitem", UseItem },
                { "player/_saleitem", SaleItem },
                { "player/redeemedpromocode", RedeemPromoCode },
                { "player/Tapjoy", Tapjoy },
                { "player/gettapjoypoint", GetTapjoyPoint },
                { "activity/get", GetActivity },

                { "card/records", CardRecords },
                { "card/rankupCard", RankUpCard },
                { "card/feedCard", FeedCard },
                { "card/soldCard", SoldCard },
                { "card/getGacha", GetGacha },
                { "item/loadserial", r => new JsonObject { ["SerialID"] = S.ClientSerial.ToString() } },
                { "item/saveserial", SaveSerial },

                { "mail/newmailcount", r => new JsonObject { ["count"] = S.Mails.Count(m => m.TimeRead == 0) } },
                { "mail/inbox", Inbox },
                { "mail/readattach", ReadAttach },
                { "mail/delete", DeleteMail },

                { "contact/getmyid", r => new JsonObject { ["id"] = State.AccountID } },
                { "contact/contactstate", ContactState },
                { "contact/contactlist", ContactList },
                { "contact/invite", Invite },
                { "contact/delete", DeleteContact },
                { "contact/replyinvite", ReplyInvite },
                { "contact/helperlist", HelperList },
                { "contact/search", Search },
                { "contact/hireplayer", HirePlayer },
                { "contact/invitercount", r => new JsonObject { ["count"] = S.Inviters.Count } },

                { "chat/getsid", r => JsonValue.Create(S.Chat.Count == 0 ? 0 : S.Chat[S.Chat.Count - 1].Sid) },
                { "chat/adddailog", AddDialog },
                { "chat/getdailogbysid", GetDialogs },
                { "bulletin/news", News },

                { "shop/query_isCoin", r => new JsonObject { ["isCoin"] = S.IsCoin } },
                { "shop/spend_isCoin", SpendIsCoin },
                { "shop/recharge", r => new JsonObject { ["result"] = false, ["rechargeURL"] = string.Empty } },
                { "shop/refresh", r => new JsonObject { ["result"] = true } },
                { "shop/flush", Flush },
                { "store/itemlist", StoreItemList },
                { "store/verify", Verify },

                { "fighting/checkstage", CheckStage },
                { "fighting/getCharacter", GetCharacter },
                { "fighting/playerEnterStage", PlayerEnterStage },
                { "fighting/reliveCharacter", ReliveCharacter },
                { "fighting/reliveTeam", ReliveTeam },
                { "fighting/giveupstage", GiveUpStage },

                { "missionrecord/JSON_syncRecords", SyncMissions },
                { "missionrecord/JSON_acceptMission", AcceptMission },
                { "missionrecord/JSON_acceptListMission", AcceptMissionList },
                { "missionrecord/JSON_finishMission", FinishMission },
            };
        }

        // tokens: the session the request carries (cookie, game_token header).
        public JsonNode Run(string action, string json, params string[] tokens)
        {
            if (!m_Handlers.TryGetValue(action, out var handler))
            {
                Console.WriteLine("[GameServer] unknown action: " + action + " " + json);
                return Error("unknown action " + action);
            }
            if (!action.StartsWith("login/"))
            {
                if (!tokens.Any(S.Sessions.Contains)) return new JsonObject { ["AuthFail"] = true };
                if (S.Player == null && action != "player/getplayer" && action != "player/createplayer") return Error("no player");
            }
            return handler(new Request(json));
        }

        static JsonObject Error(string message)
        {
            return new JsonObject { ["errorcode"] = ErrorCode, ["error"] = message };
        }

        Player P { get { return S.Player; } }

        // Names and texts the client reads through HexUTF8Decode.
        static string Hex(string text)
        {
            return Convert.ToHexString(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }

        // ---- login ----

        // type 2 signs in with the code the web sign-in service gave; there is no such service here.
        JsonNode Login(Request r)
        {
            if (r.Int("type") == 2) return new JsonObject { ["result"] = false };
            S.Session = Guid.NewGuid().ToString("N");
            S.Sessions.Add(S.Session);
            return new JsonObject { ["result"] = true, ["account_id"] = State.AccountID };
        }

        JsonNode Logout(Request r)
        {
            S.Session = null;
            S.Sessions.Clear();
            return new JsonObject { ["result"] = true };
        }

        // The news is new once for the account: handed out, it is read, and later answers are empty.
        JsonNode News(Request r)
        {
            var news = new JsonObject { ["message"] = S.Bulletin[0], ["pic"] = S.Bulletin[1], ["url"] = S.Bulletin[2] };
            S.Bulletin = new[] { string.Empty, string.Empty, string.Empty };
            return news;
        }

        // ---- the player ----

        string[] LevelRow { get { return T.PlayerLevel(P.Level); } }
        int MaxStamina { get { return Tables.Int(LevelRow, Tables.LvMaxStamina, 20); } }
        int MaxCards { get { return Tables.Int(LevelRow, Tables.LvMaxCard, 50) + P.ExtraCards; } }
        int MaxFriends { get { return Tables.Int(LevelRow, Tables.LvMaxFriend, 10) + P.ExtraFriends; } }
        int LeadingCapacity { get { return Tables.Int(LevelRow, Tables.LvLeading, 100); } }

        // Stamina comes back by the level's recovery amount every recovery time (seconds).
        void CountStamina()
        {
            int recovery = Tables.Int(LevelRow, Tables.LvRecovery, 1);
            int seconds = Tables.Int(LevelRow, Tables.LvRecoveryTime, 300);
            long now = State.Now;
            if (P.Stamina >= MaxStamina || seconds <= 0) { P.StaminaTime = now; return; }
            long steps = (now - P.StaminaTime) / seconds;
            if (steps <= 0) return;
            P.Stamina = (int)Math.Min(MaxStamina, P.Stamina + steps * recovery);
            P.StaminaTime = P.Stamina >= MaxStamina ? now : P.StaminaTime + steps * seconds;
        }

        // Exp counts within the level; each level's max exp carries over to the next. A level up refills stamina.
        void AddPlayerExp(long exp)
        {
            P.Exp += exp;
            while (true)
            {
                long max = Tables.Long(LevelRow, Tables.LvMaxExp, 0);
                if (max <= 0 || P.Exp < max || T.PlayerLevel(P.Level + 1) == null) break;
                P.Exp -= max;
                P.Level++;
                P.Stamina = Math.Max(P.Stamina, MaxStamina);
                P.StaminaTime = State.Now;
            }
        }

        JsonNode GetPlayer(Request r)
        {
            if (P == null) return new JsonObject { ["errorcode"] = 1 };
            CountStamina();
            return new JsonObject
            {
                ["errorcode"] = 0,
                ["name"] = P.Name,
                ["level"] = P.Level,
                ["sex"] = P.Sex,
                ["exp"] = P.Exp,
                ["newGuideID"] = P.NewGuideID,
                ["world"] = P.World,
                ["stage"] = P.Stage,
                ["maxCard"] = P.ExtraCards,
                ["maxFriend"] = P.ExtraFriends,
                ["stamina"] = P.Stamina,
                ["staminaLastUpdateTime"] = P.StaminaTime,
                ["silverCoin"] = P.Silver,
                ["goldCoin"] = P.Gold,
                ["friendshipValue"] = P.FriendPoint,
                ["activityPoint"] = P.ActivityPoint,
                ["chargeMoney"] = P.ChargeMoney,
            };
        }

        JsonNode CreatePlayer(Request r)
        {
            if (P != null) return new JsonObject { ["errorcode"] = 1 };
            string name = (r.Str("name") ?? string.Empty).Trim();
            int maxLength = T.SettingInt("PlayerNameLength", 12);
            if (name.Length == 0 || name.Length > maxLength) return new JsonObject { ["errorcode"] = 2 };
            S.CreatePlayer(T, name, r.Int("sex"), r.Int("element"));
            return new JsonObject { ["errorcode"] = 0 };
        }

        JsonNode GetCardPairGroup(Request r)
        {
            var list = new JsonArray();
            foreach (Pair pair in S.Team)
                list.Add(new JsonObject { ["member"] = pair.Robot, ["pilot"] = pair.Pilot, ["position"] = pair.Position });
            return new JsonObject { ["grouplist"] = list };
        }

        int CharType(int infoID) { return Tables.Int(T.Character(infoID), Tables.CharType); }
        int LeadValue(Card card) { return card == null ? 0 : Tables.Int(T.Character(card.InfoID), Tables.CharLead); }

        // robotlist / pilotlist: team index -> card id. Result 0 done, 1 a card is missing or misplaced,
        // 2 the team leads more than the level allows.
        JsonNode FormPairGroup(Request r)
        {
            var robots = r.Map("robotlist");
            var pilots = r.Map("pilotlist");
            var team = new List<Pair>();
            var used = new HashSet<string>();
            int lead = 0;
            foreach (var kv in robots)
            {
                string robotID = Request.ToStr(kv.Value);
                if (string.IsNullOrEmpty(robotID)) continue;
                string pilotID = pilots.TryGetValue(kv.Key, out JsonElement p) ? Request.ToStr(p) ?? string.Empty : string.Empty;
                Card robot = S.FindCard(robotID);
                Card pilot = pilotID.Length > 0 ? S.FindCard(pilotID) : null;
                if (robot == null || CharType(robot.InfoID) != 1 || !used.Add(robotID)) return new JsonObject { ["result"] = 1 };
                if (pilotID.Length > 0 && (pilot == null || CharType(pilot.InfoID) != 2 || !used.Add(pilotID))) return new JsonObject { ["result"] = 1 };
                lead += LeadValue(robot) + LeadValue(pilot);
                Pair old = kv.Key < S.Team.Count ? S.Team[kv.Key] : null;
                team.Add(new Pair { Robot = robotID, Pilot = pilotID, Position = old != null ? old.Position : -1 });
            }
            if (team.Count == 0) return new JsonObject { ["result"] = 1 };
            if (lead > LeadingCapacity) return new JsonObject { ["result"] = 2 };
            foreach (Pair pair in team.Where(t => t.Position < 0 || team.Count(o => o.Position == t.Position) > 1))
                pair.Position = Enumerable.Range(0, 6).First(i => i != S.HelperPosition && !team.Any(o => o != pair && o.Position == i));
            S.Team = team;
            return new JsonObject { ["result"] = 0 };
        }

        // poslist: team index -> position (0-5); helperposition: the hired helper's position.
        JsonNode PairPosition(Request r)
        {
            var positions = r.Map("poslist");
            int helper = r.Int("helperposition", S.HelperPosition);
            var taken = new HashSet<int>();
            for (int i = 0; i < S.Team.Count; i++)
            {
                int pos = positions.TryGetValue(i, out JsonElement e) ? (int)Request.ToLong(e, -1) : S.Team[i].Position;
                if (pos < 0 || pos > 5 || !taken.Add(pos)) return new JsonObject { ["result"] = 1 };
            }
            if (S.HelperID != 0 && (helper < 0 || helper > 5 || taken.Contains(helper))) return new JsonObject { ["result"] = 1 };
            for (int i = 0; i < S.Team.Count; i++)
                if (positions.TryGetValue(i, out JsonElement e)) S.Team[i].Position = (int)Request.ToLong(e, 0);
            S.HelperPosition = helper;
            return new JsonObject { ["result"] = 0 };
        }

        static JsonObject CardJson(Card c)
        {
            return new JsonObject
            {
                ["id"] = c.Id, ["infoID"] = c.InfoID, ["level"] = c.Level, ["experience"] = c.Exp,
                ["activeSkillLevel"] = c.SkillLevel, ["newGot"] = c.NewGot, ["valuable"] = c.Valuable,
            };
        }

        // The album marks a card new until it has been listed once.
        JsonNode GetCardAlbum(Request r)
        {
            var list = new JsonArray();
            foreach (Card c in S.Cards)
            {
                list.Add(CardJson(c));
                c.NewGot = false;
            }
            return new JsonObject { ["cardlist"] = list };
        }

        JsonNode LevelRecord(Request r)
        {
            var list = new JsonArray();
            foreach (var kv in S.LevelRecords.OrderBy(k => k.Key))
                list.Add(new JsonObject { ["id"] = kv.Key, ["status"] = kv.Value });
            return new JsonObject { ["records"] = list };
        }

        JsonNode GetItemBag(Request r)
        {
            var list = new JsonArray();
            foreach (Item i in S.Items)
                list.Add(new JsonObject { ["id"] = i.Serial, ["itemID"] = i.ItemID, ["amount"] = i.Amount, ["nowtype"] = i.NowType });
            return new JsonObject { ["Max"] = P.ItemCapacity, ["itemlist"] = list };
        }

        // Sign-in: notify signs today in (a bit per day of the month) and gives the SignInGift rows of the
        // day count reached; without notify it only tells the pattern and the count.
        JsonNode OnlineGift(Request r)
        {
            DateTime today = DateTime.Today;
            int month = today.Year * 100 + today.Month;
            if (S.SignInMonth != month)
            {
                S.SignInMonth = month;
                S.SignInPattern = 0;
                S.SignInSteps = 0;
            }
            int bit = 1 << (today.Day - 1);
            if (r.Bool("notify") && (S.SignInPattern & bit) == 0)
            {
                S.SignInPattern |= bit;
                S.SignInSteps++;
                // SignInGift (CSignInGiftEntry): 0 month, 1 vip level, 2 day, 3 type, 4 id, 5 amount
                foreach (string[] row in T.Rows("SignInGift"))
                {
                    int rowMonth = Tables.Int(row, 0);
                    if (Tables.Int(row, 2) == S.SignInSteps && (rowMonth == 0 || rowMonth == today.Month))
                        GiveGift(Tables.Int(row, 3), Tables.Int(row, 4), Tables.Int(row, 5));
                }
            }
            return new JsonObject { ["pattern"] = S.SignInPattern, ["step"] = S.SignInSteps };
        }

        // The hired helper, {} when none; point is what its hire paid.
        JsonNode GetAssistant(Request r)
        {
            OtherPlayer o = S.FindOther(S.HelperID);
            if (o == null) return new JsonObject();
            return new JsonObject
            {
                ["id"] = o.Id, ["level"] = o.Level, ["name"] = o.Name, ["friend"] = S.Friends.Contains(o.Id),
                ["point"] = S.HelperPoint, ["robotInfo"] = o.Robot.InfoID, ["robotLevel"] = o.Robot.Level,
                ["robotSkillLevel"] = o.Robot.SkillLevel, ["pilotInfo"] = o.Pilot.InfoID, ["pilotLevel"] = o.Pilot.Level,
                ["position"] = S.HelperPosition,
            };
        }

        JsonNode GetAvgRecord(Request r)
        {
            var map = new JsonObject();
            foreach (var kv in S.AvgRecords) map[kv.Key.ToString()] = kv.Value;
            return map;
        }

        JsonNode AddAvgRecord(Request r)
        {
            int avg = r.Int("avg");
            S.AvgRecords[avg] = S.AvgRecords.TryGetValue(avg, out int n) ? n + 1 : 1;
            return new JsonObject { ["result"] = 0, ["avg"] = avg, ["count"] = S.AvgRecords[avg] };
        }

        // type (ExpendMoneyType): 1 stamina back to max, 2 card capacity, 3 item capacity, 4 friend capacity,
        // paid in gold. Result 0 done, 1 not enough gold, 2 nothing to do (stamina full, capacity at most).
        JsonNode ExpendMoneyByType(Request r)
        {
            int type = r.Int("type");
            int price;
            switch (type)
            {
                case 1: price = T.SettingInt("StaminaRecoveryPrice", 10); break;
                case 2: price = T.SettingInt("CardCapacityPrice", 10); break;
                case 3: price = State.ItemCapacitySetting(T)[3]; break;
                case 4: price = T.SettingInt("FriendCapacityPrice", 10); break;
                default: return new JsonObject { ["result"] = 3 };
            }
            CountStamina();
            if (type == 1 && P.Stamina >= MaxStamina) return new JsonObject { ["result"] = 2 };
            if (type == 3 && P.ItemCapacity >= State.ItemCapacitySetting(T)[1]) return new JsonObject { ["result"] = 2 };
            if (P.Gold < price) return new JsonObject { ["result"] = 1 };
            P.Gold -= price;
            var reply = new JsonObject { ["result"] = 0, ["type"] = 1, ["money"] = P.Gold };
            switch (type)
            {
                case 1:
                    P.Stamina = MaxStamina;
                    P.StaminaTime = State.Now;
                    reply["stamina"] = P.Stamina;
                    break;
                case 2:
                    P.ExtraCards += T.SettingInt("CardCapacityExtension", 5);
                    reply["cardsize"] = P.ExtraCards;
                    break;
                case 3:
                    int[] capacity = State.ItemCapacitySetting(T);
                    P.ItemCapacity = Math.Min(capacity[1], P.ItemCapacity + capacity[2]);
                    reply["itemsize"] = P.ItemCapacity;
                    break;
                case 4:
                    P.ExtraFriends += T.SettingInt("FriendCapacityExtension", 5);
                    reply["friendsize"] = P.ExtraFriends;
                    break;
            }
            return reply;
        }

        JsonNode NewGuideID(Request r)
        {
            P.NewGuideID = r.Int("newGuide", -1);
            return new JsonObject { ["result"] = 0 };
        }

        JsonNode LoadOption(Request r)
        {
            return JsonNode.Parse(S.Options);
        }

        // option: the options object as JSON text.
        JsonNode SaveOption(Request r)
        {
            JsonElement option = r.Get("option");
            string text = option.ValueKind == JsonValueKind.String ? option.GetString() : option.ValueKind == JsonValueKind.Object ? option.GetRawText() : null;
            try
            {
                if (text == null || !(JsonNode.Parse(text) is JsonObject)) return new JsonObject { ["result"] = 1 };
            }
            catch (JsonException)
            {
                return new JsonObject { ["result"] = 1 };
            }
            S.Options = text;
            return new JsonObject { ["result"] = 0 };
        }

        // A code gives its present once: a list of {action (0 money, 1 card, 2 item), type, value}.
        JsonNode RedeemPromoCode(Request r)
        {
            string code = (r.Str("code") ?? string.Empty).Trim().ToUpperInvariant();
            var list = new JsonArray();
            if (S.PromoCodes.TryGetValue(code, out int[] gift) && S.UsedPromoCodes.Add(code))
            {
                switch (gift[0])
                {
                    case 0: AddMoney(gift[1], gift[2]); break;
                    case 1: for (int i = 0; i < Math.Max(1, gift[2]); i++) S.AddCard(gift[1], 1); break;
                    case 2: S.AddItem(gift[1], gift[2]); break;
                }
                list.Add(new JsonObject { ["action"] = gift[0], ["type"] = gift[1], ["value"] = gift[2] });
            }
            return list;
        }

        // Money by its index (Money): 0 silver, 1 gold, 2 friend points, 3 activity points.
        void AddMoney(int type, int amount)
        {
            switch (type)
            {
                case 0: P.Silver += amount; break;
                case 1: P.Gold += amount; break;
                case 2: P.FriendPoint += amount; break;
                case 3: P.ActivityPoint += amount; break;
            }
        }

        int Money(int type)
        {
            switch (type)
            {
                case 0: return P.Silver;
                case 1: return P.Gold;
                case 2: return P.FriendPoint;
                default: return P.ActivityPoint;
            }
        }

        // Tapjoy points turn into gold; gettapjoypoint then tells (once) how much came in.
        JsonNode Tapjoy(Request r)
        {
            int points = r.Int("TapPoint");
            if (points <= 0) return JsonValue.Create(false);
            P.Gold += points;
            S.TapjoyPoints += points;
            return JsonValue.Create(true);
        }

        JsonNode GetTapjoyPoint(Request r)
        {
            int points = S.TapjoyPoints;
            S.TapjoyPoints = 0;
            return new JsonObject { ["result"] = points };
        }

        // The rows of the Activity table open now (ActivityEntry: 1 type, 2-4 params, 5 days "1:2:...", 6-7
        // start/end hour on those days, or start/end date when no day is given).
        List<string[]> OpenActivities()
        {
            var open = new List<string[]>();
            DateTime now = DateTime.Now;
            foreach (string[] row in T.Rows("Activity"))
            {
                var days = Tables.Str(row, 5).Split(':').Where(d => int.TryParse(d, out int v) && v >= 1 && v <= 7)
                    .Select(d => int.Parse(d) % 7).ToList();
                bool isOpen;
                if (days.Count > 0)
                    isOpen = days.Contains((int)now.DayOfWeek) && Tables.Int(row, 6) <= now.Hour && now.Hour < Tables.Int(row, 7);
                else
                    isOpen = DateTime.TryParse(Tables.Str(row, 6), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime start)
                        && DateTime.TryParse(Tables.Str(row, 7), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime end)
                        && start <= now && now < end;
                if (isOpen) open.Add(row);
            }
            return open;
        }

        // An open activity of a type (ActivityType: 1 stamina reduce, 4 coin bonus, 7 world open, 8 gacha
        // open) for a world (param 1; 0 for any).
        IEnumerable<string[]> Activities(int type, int world)
        {
            return OpenActivities().Where(row => Tables.Int(row, 1) == type && (world == 0 || Tables.Int(row, 2) == world));
        }

        JsonNode GetActivity(Request r)
        {
            var list = new JsonArray();
            foreach (string[] row in OpenActivities()) list.Add(Tables.Int(row, 0));
            return new JsonObject { ["activitylist"] = list };
        }

        // ---- mails ----

        JsonNode Inbox(Request r)
        {
            var list = new JsonArray();
            foreach (Mail m in S.Mails)
            {
                list.Add(new JsonObject
                {
                    ["index"] = m.Index, ["senderid"] = m.SenderID, ["sender"] = Hex(m.Sender), ["senderIcon"] = m.SenderIcon,
                    ["receiverid"] = State.AccountID, ["receiver"] = P.Name, ["title"] = Hex(m.Title), ["context"] = Hex(m.Text),
                    ["timeSend"] = m.TimeSend, ["timeRead"] = m.TimeRead, ["isattachmentgot"] = m.AttachmentGot,
                    ["attachmenttype"] = m.AttachmentType, ["attachmentid"] = m.AttachmentID, ["attachment"] = m.Attachment,
                });
            }
            return new JsonObject { ["maillist"] = list };
        }

        // Reads a mail and takes its attachment. Result 0 read (and attachment taken), 1 no such mail,
        // 2 no room for the card or item.
        JsonNode ReadAttach(Request r)
        {
            Mail m = S.Mails.FirstOrDefault(x => x.Index == r.Int("index"));
            if (m == null) return new JsonObject { ["result"] = 1, ["time"] = 0 };
            if (m.TimeRead == 0) m.TimeRead = State.Now;
            if (!m.AttachmentGot && m.AttachmentType != 0)
            {
                if (m.AttachmentType == 1 && S.Cards.Count >= MaxCards) return new JsonObject { ["result"] = 2, ["time"] = m.TimeRead };
                if (m.AttachmentType == 6 && S.Items.Count >= P.ItemCapacity) return new JsonObject { ["result"] = 2, ["time"] = m.TimeRead };
                GiveGift(m.AttachmentType, m.AttachmentID, m.Attachment);
            }
            m.AttachmentGot = true;
            return new JsonObject { ["result"] = 0, ["time"] = m.TimeRead };
        }

        JsonNode DeleteMail(Request r)
        {
            int removed = S.Mails.RemoveAll(m => m.Index == r.Int("index"));
            return new JsonObject { ["result"] = removed > 0 ? 0 : 1 };
        }

        // ---- friends ----

        // AssistReward setting {"friend": n, "stranger": n}: friend points for hiring a helper once a day.
        int AssistReward(OtherPlayer o)
        {
            string key = S.Friends.Contains(o.Id) ? "friend" : "stranger";
            try
            {
                var e = JsonDocument.Parse(T.Setting("AssistReward")).RootElement;
                return e.TryGetProperty(key, out JsonElement v) ? (int)Request.ToLong(v, 0) : 0;
            }
            catch (JsonException)
            {
                return 0;
            }
        }

        static JsonObject ContactCard(Card c)
        {
            return new JsonObject
            {
                ["CardID"] = c.Id, ["InfoID"] = c.InfoID, ["Level"] = c.Level, ["Exp"] = c.Exp,
                ["SkillLevel"] = c.SkillLevel, ["Valuable"] = c.Valuable,
            };
        }

        static JsonObject Contact(OtherPlayer o)
        {
            return new JsonObject
            {
                ["ContactName"] = Hex(o.Name), ["ContactLevel"] = o.Level, ["ContactID"] = o.Id, ["Alivetime"] = o.AliveTime,
                ["LastHireTime"] = o.LastHired, ["CardInfo"] = ContactCard(o.Robot), ["PilotInfo"] = ContactCard(o.Pilot),
            };
        }

        static JsonObject Pack(int type, IEnumerable<OtherPlayer> players, bool count)
        {
            var list = new JsonArray();
            foreach (OtherPlayer o in players) list.Add(Contact(o));
            var pack = new JsonObject { ["TypeID"] = type, ["List"] = list };
            if (count) pack["Count"] = list.Count;
            return pack;
        }

        IEnumerable<OtherPlayer> Of(IEnumerable<int> ids) { return S.Others.Where(o => ids.Contains(o.Id)); }

        // State of a player for the player: 1 friend, 2 invited, 3 has invited the player, 0 none, 4 the player.
        JsonNode ContactState(Request r)
        {
            int id = r.Int("playerID");
            int state = id == State.AccountID ? 4 : S.Friends.Contains(id) ? 1 : S.Invited.Contains(id) ? 2 : S.Inviters.Contains(id) ? 3 : 0;
            return new JsonObject { ["Count"] = S.Friends.Count, ["State"] = state };
        }

        // Type 1's Count is friends and inviters, as UIFriend keeps it (an accepted invite leaves it, a rejected one lowers it).
        JsonNode ContactList(Request r)
        {
            JsonObject friends = Pack(1, Of(S.Friends), true);
            friends["Count"] = S.Friends.Count + S.Inviters.Count;
            return new JsonObject { ["PackData"] = new JsonArray(friends, Pack(2, Of(S.Inviters), true)) };
        }

        // Friends (3) and strangers (5) who can be hired as helper.
        JsonNode HelperList(Request r)
        {
            var strangers = S.Others.Where(o => !S.Friends.Contains(o.Id));
            return new JsonObject { ["PackData"] = new JsonArray(Pack(3, Of(S.Friends), false), Pack(5, strangers, false)) };
        }

        JsonNode Search(Request r)
        {
            string name = (r.Str("name") ?? string.Empty).Trim();
            var found = name.Length == 0 ? Enumerable.Empty<OtherPlayer>()
                : S.Others.Where(o => o.Name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0 || o.Id.ToString() == name);
            return new JsonObject { ["PackData"] = new JsonArray(Pack(4, found, false)) };
        }

        JsonNode Invite(Request r)
        {
            int id = r.Int("invitee");
            bool ok = S.FindOther(id) != null && !S.Friends.Contains(id) && S.Friends.Count < MaxFriends;
            if (ok && S.Inviters.Remove(id)) S.Friends.Add(id);   // they had invited the player: friends now
            else if (ok) S.Invited.Add(id);
            return new JsonObject { ["result"] = ok };
        }

        JsonNode DeleteContact(Request r)
        {
            int id = r.Int("contactid");
            bool ok = S.Friends.Remove(id);
            if (ok && S.HelperID == id) S.HelperID = 0;
            return new JsonObject { ["success"] = ok, ["contactid"] = id };
        }

        // Result 1 done, 2 the player's friend list is full, 0 no such invitation.
        JsonNode ReplyInvite(Request r)
        {
            int id = r.Int("inviter");
            bool accept = r.Bool("accept");
            int result;
            if (!S.Inviters.Contains(id)) result = 0;
            else if (accept && S.Friends.Count >= MaxFriends) result = 2;
            else
            {
                S.Inviters.Remove(id);
                if (accept) S.Friends.Add(id);
                result = 1;
            }
            return new JsonObject { ["result"] = result, ["inviter"] = id, ["accept"] = accept };
        }

        // Hires a helper for the next fight: [hp, player id, robot, robot level, robot skill level, pilot,
        // pilot level]; the first hire of the day gives the AssistReward friend points. Id 0 hires nobody.
        JsonNode HirePlayer(Request r)
        {
            int id = r.Int("id");
            OtherPlayer o = S.FindOther(id);
            if (o == null)
            {
                S.HelperID = 0;
                return new JsonArray();
            }
            S.HelperID = id;
            if (S.Team.Any(p => p.Position == S.HelperPosition))
                S.HelperPosition = Enumerable.Range(0, 6).Reverse().FirstOrDefault(i => !S.Team.Any(p => p.Position == i));
            S.HelperPoint = DateTimeOffset.FromUnixTimeSeconds(o.LastHired).LocalDateTime.Date < DateTime.Today ? AssistReward(o) : 0;
            P.FriendPoint += S.HelperPoint;
            o.LastHired = State.Now;
            int hp = Tables.Int(T.Attribute(o.Robot.InfoID, o.Robot.Level), Tables.AttrHP, 1);
            return new JsonArray(hp, o.Id, o.Robot.InfoID, o.Robot.Level, o.Robot.SkillLevel, o.Pilot.InfoID, o.Pilot.Level);
        }

        // ---- chat ----

        JsonNode AddDialog(Request r)
        {
            string word = r.Str("word") ?? string.Empty;
            if (word.Trim().Length == 0) return JsonValue.Create(false);
            int sid = S.Chat.Count == 0 ? 1 : S.Chat[S.Chat.Count - 1].Sid + 1;
            S.Chat.Add(new ChatLine { Sid = sid, Type = r.Int("ctype"), Cid = r.Int("cid"), From = r.Str("from") ?? P.Name, To = r.Str("to") ?? string.Empty, Word = word });
            return JsonValue.Create(true);
        }

        // The lines after sid (at most 50) that are for everyone or to/from the player; a whisper (ctype 3) is only
        // ever to or from the player, even with no "to".
        JsonNode GetDialogs(Request r)
        {
            int sid = r.Int("sid");
            string name = r.Str("name") ?? P.Name;
            var list = new JsonArray();
            foreach (ChatLine line in S.Chat.Where(c => c.Sid > sid).Take(50))
            {
                if ((line.To.Length > 0 || line.Type == 3) && line.To != name && line.From != name) continue;
                list.Add(new JsonObject { ["sid"] = line.Sid, ["ctype"] = line.Type, ["cid"] = line.Cid, ["from"] = line.From, ["to"] = line.To, ["word"] = line.Word });
            }
            return new JsonObject { ["dailoglist"] = list };
        }

        // ---- shop and store ----

        // Shop (CShopEntry): 0 id, 1 item type (PresentType), 2 item id, 3 amount, 9 money, 10 price, 11 sale price.
        // isCoin buys a product of the Shop as the store does: its amount in gold.
        JsonNode SpendIsCoin(Request r)
        {
            string[] row = T.Row("Shop", r.Int("product_id"));
            int amount = Math.Max(1, r.Int("amount", 1));
            if (row == null) return new JsonObject { ["result"] = false, ["msg"] = "no such product" };
            double each = double.TryParse(Tables.Str(row, 11), NumberStyles.Float, CultureInfo.InvariantCulture, out double sp) && sp > 0 ? sp
                : double.TryParse(Tables.Str(row, 10), NumberStyles.Float, CultureInfo.InvariantCulture, out double p) ? p : 0;
            int cost = (int)Math.Ceiling(each * amount);
            if (S.IsCoin < cost) return new JsonObject { ["result"] = false, ["msg"] = "not enough money" };
            S.IsCoin -= cost;
            P.Gold += Tables.Int(row, 3) * amount;
            return new JsonObject { ["result"] = true, ["gold"] = P.Gold };
        }

        // What was paid on the recharge page turns into gold now.
        JsonNode Flush(Request r)
        {
            var details = new JsonArray();
            foreach (long[] recharge in S.Recharges)
            {
                P.Gold += (int)recharge[1];
                details.Add(new JsonObject { ["time"] = recharge[0], ["gold"] = recharge[1] });
            }
            S.Recharges.Clear();
            return new JsonObject { ["result"] = details.Count > 0, ["details"] = details };
        }

        // A receipt counts once, and only when the store has confirmed its payment; it gives the product's gold.
        JsonNode Verify(Request r)
        {
            string code = r.Str("code") ?? string.Empty;
            if (!S.PaidReceipts.TryGetValue(code, out string product)) return new JsonObject { ["success"] = false, ["productID"] = string.Empty };
            S.PaidReceipts.Remove(code);
            P.Gold += Tables.Int(T.Row("Shop", int.Parse(product.Substring(2))), 3);
            return new JsonObject { ["success"] = true, ["productID"] = product };
        }

        // The products sold for real money (Shop rows with money > 0), named "gp<shop id>" as the client reads them.
        JsonNode StoreItemList(Request r)
        {
            var list = new JsonArray();
            foreach (string[] row in T.Rows("Shop"))
            {
                if (Tables.Int(row, 9) <= 0) continue;
                double.TryParse(Tables.Str(row, 11), NumberStyles.Float, CultureInfo.InvariantCulture, out double price);
                list.Add(new JsonObject { ["ProductID"] = "gp" + Tables.Str(row, 0), ["number"] = Tables.Int(row, 3), ["price"] = price });
            }
            return new JsonObject { ["list"] = list };
        }

        // A gift of a mail attachment or a sign-in day: type 1 card, 2 friend points, 3 silver, 4 gold,
        // 5 activity points, 6 item; id is the card or item, amount the count.
        void GiveGift(int type, int id, int amount)
        {
            switch (type)
            {
                case 1: for (int i = 0; i < Math.Max(1, amount); i++) S.AddCard(id, 1); break;
                case 2: P.FriendPoint += amount; break;
                case 3: P.Silver += amount; break;
                case 4: P.Gold += amount; break;
                case 5: P.ActivityPoint += amount; break;
                case 6: S.AddItem(id, Math.Max(1, amount)); break;
            }
        }

        // A present of PresentType (1 card, 2 item, 3 gacha card, 4 old item, 5 exp, 6 silver, 7 friend points,
        // 8 gold); id is the card or item, value the amount.
        void GivePresent(int type, int id, int value)
        {
            switch (type)
            {
                case 1:
                case 3: for (int i = 0; i < Math.Max(1, value); i++) S.AddCard(id, 1); break;
                case 2:
                case 4: S.AddItem(id, Math.Max(1, value)); break;
                case 5: AddPlayerExp(value); break;
                case 6: P.Silver += value; break;
                case 7: P.FriendPoint += value; break;
                case 8: P.Gold += value; break;
            }
        }
    }
}
