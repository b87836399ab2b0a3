// Stand-in for the game server's stage and fight actions (the server runs the fight and sends the client
// the battle messages to play) and its missions (missionrecord/JSON_*). Stages from LevelMap, waves from
// LevelContent, enemies from MonsterGroup, rewards from LevelReward/QuestReward, missions from QuestTable.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Actions
    {
        const int WaveCount = 3;          // Main.m_iWaveCount
        const int Side = 6;               // Main.m_iCharacterCount: enemies are numbered from 6 in the messages
        const string HelperKey = "0";     // the key of the hired helper's unit (the client calls its cards "0"/"1")

        // LevelMap (StageEntry): 0 stage, 1 world, 7 stamina, 8 stage required, 9 level required,
        // 10 entries a day, 11 first reward, 12 reward, 13 monster group.
        const int StageApCost = 7, StageRequest = 8, StageLevelLimit = 9, StageEnterLimit = 10, StageFirstReward = 11, StageReward = 12, StageMonsters = 13;

        string[] StageRow(int stage) { return T.Row("LevelMap", stage); }

        string[] RewardRow(int id)
        {
            return id == 0 ? null : T.Row("LevelReward", id) ?? T.Row("QuestReward", id);
        }

        int TeamLead()
        {
            return S.Team.Sum(p => LeadValue(S.FindCard(p.Robot)) + LeadValue(S.FindCard(p.Pilot)));
        }

        // Open: the stage required is cleared, the level reached, an activity world (WorldMap 1 type 1) has its
        // activity open, and the day's entries (EnterLimit) are not used up.
        bool StageOpen(string[] stage)
        {
            int request = Tables.Int(stage, StageRequest), world = Tables.Int(stage, 1), limit = Tables.Int(stage, StageEnterLimit);
            if (request != 0 && !S.LevelRecords.ContainsKey(request)) return false;
            if (P.Level < Tables.Int(stage, StageLevelLimit)) return false;
            if (Tables.Int(T.Row("WorldMap", world), 1) == 1 && !Activities(7, world).Any()) return false;
            return limit <= 0 || EnteredToday(Tables.Int(stage, 0)) < limit;
        }

        int EnteredToday(int stage)
        {
            return S.StageEntries.TryGetValue(stage, out var e) && e.day == DateTime.Today ? e.count : 0;
        }

        // The stamina a stage takes, less the stamina-reduce activities of its world.
        int StaminaCost(string[] stage)
        {
            double cost = Tables.Int(stage, StageApCost);
            foreach (string[] a in Activities(1, Tables.Int(stage, 1))) cost *= 1.0 - Tables.Int(a, 3) / 10000.0;
            return (int)cost;
        }

        // Bits (UIStageManager.ECheckResult): 1 stamina short, 2 cards full, 4 items full, 8 stamina needed
        // beyond the maximum, 16 stage locked, 32 team leads too much. 0: the fight may start.
        JsonNode CheckStage(Request r)
        {
            string[] stage = StageRow(r.Int("stage"));
            if (stage == null) return JsonValue.Create(16);
            CountStamina();
            int flags = 0, cost = StaminaCost(stage);
            if (cost > MaxStamina) flags |= 8;
            else if (P.Stamina < cost) flags |= 1;
            if (S.Cards.Count > MaxCards) flags |= 2;
            if (S.Items.Count > P.ItemCapacity) flags |= 4;
            if (!StageOpen(stage)) flags |= 16;
            if (TeamLead() > LeadingCapacity) flags |= 32;
            return JsonValue.Create(flags);
        }

        // An enemy: MonsterGroup (keyed by the character; read by its column names, which only the server
        // reads): Level, DropType (EDropType: 1 money, 2 item, 4 card), DropValue (amount or id), DropLevel,
        // DropRate (percent: whether it drops this time), Boss, BossScale (1/10000).
        Unit Monster(int id)
        {
            string[] mon = T.Row("MonsterGroup", id);
            int Col(string name, int def) { return Tables.Int(mon, T.Column("MonsterGroup", name), def); }
            Unit u = MakeUnit(string.Empty, new Card { InfoID = id, Level = Math.Max(1, Col("Level", 1)) }, null);
            if (S.Random.Next(100) < Col("DropRate", 100))
            {
                u.DropType = Col("DropType", 0);
                u.DropValue = Col("DropValue", 0);
                u.DropLevel = Col("DropLevel", 1);
            }
            u.Boss = Col("Boss", 0) != 0;
            u.BossScale = Col("BossScale", 10000);
            return u;
        }

        // A unit's numbers: the robot's attributes at its level plus its pilot's.
        Unit MakeUnit(string key, Card robot, Card pilot)
        {
            var u = new Unit { Key = key, RobotID = robot.InfoID, PilotID = pilot == null ? 0 : pilot.InfoID };
            foreach (Card c in new[] { robot, pilot })
            {
                string[] a = c == null ? null : T.Attribute(c.InfoID, c.Level);
                if (a == null) continue;
                u.MaxHP += Tables.Int(a, Tables.AttrHP);
                u.Attack += Tables.Int(a, Tables.AttrAttack);
                u.Defence = Math.Max(u.Defence, Tables.Int(a, Tables.AttrDefence));
                u.MagicDefence = Math.Max(u.MagicDefence, Tables.Int(a, Tables.AttrMagicDefence));
                u.HitRate = Math.Max(u.HitRate, Tables.Int(a, Tables.AttrHitRate));
                u.DodgeRate = Math.Max(u.DodgeRate, Tables.Int(a, Tables.AttrDodgeRate));
                u.Critical = Math.Max(u.Critical, Tables.Int(a, Tables.AttrCritical));
                u.CriticalDamage = Math.Max(u.CriticalDamage, Tables.Int(a, Tables.AttrCriticalDamage));
                u.Initiative += Tables.Int(a, Tables.AttrInitiative);
            }
            u.MaxHP = Math.Max(1, u.MaxHP);
            u.Attack = Math.Max(1, u.Attack);
            u.HP = u.MaxHP;
            u.Skill = CharValue(robot.InfoID, Tables.CharNormalAttack);
            int active = CharValue(robot.InfoID, Tables.CharActiveSkill);
            if (active != 0 && T.Row("Skill", active + robot.SkillLevel - 1) != null) u.ActiveSkill = active + robot.SkillLevel - 1;
            u.Element = CharValue(robot.InfoID, Tables.CharElement);
            return u;
        }

        // Keeps the fight's team in step with the formation the client last sent (pairposition).
        void PlaceTeam(Fight f)
        {
            var byKey = f.Team.Values.ToDictionary(u => u.Key);
            f.Team.Clear();
            foreach (Pair p in S.Team)
                if (byKey.TryGetValue(p.Robot, out Unit u)) f.Team[p.Position] = u;
            if (byKey.TryGetValue(HelperKey, out Unit h) && !f.Team.ContainsKey(S.HelperPosition)) f.Team[S.HelperPosition] = h;
        }

        Fight StartFight(int stageID, string[] stage)
        {
            var f = new Fight { Stage = stageID };
            foreach (Pair p in S.Team)
            {
                Card robot = S.FindCard(p.Robot);
                if (robot != null) f.Team[p.Position] = MakeUnit(p.Robot, robot, S.FindCard(p.Pilot));
            }
            OtherPlayer helper = S.FindOther(S.HelperID);
            if (helper != null && !f.Team.ContainsKey(S.HelperPosition))
                f.Team[S.HelperPosition] = MakeUnit(HelperKey, helper.Robot, helper.Pilot.InfoID == 0 ? null : helper.Pilot);

            // LevelContent (StageContentEntry): 0 monster group, 1 wave, 2 scene, 3-8 the character at each
            // position; a stage's waves are the rows of its group id, the id + 1 ... while the wave counts up.
            int group = Tables.Int(stage, StageMonsters);
            for (int w = 0; w < WaveCount; w++)
            {
                var wave = new Dictionary<int, Unit>();
                string[] row = T.Row("LevelContent", group + w);
                if (row != null && Tables.Int(row, 1) == w + 1)
                    for (int pos = 0; pos < Side; pos++)
                    {
                        int id = Tables.Int(row, 3 + pos);
                        if (id != 0 && T.Character(id) != null) wave[pos] = Monster(id);
                    }
                f.Waves.Add(wave);
            }

            bool first = !S.LevelRecords.ContainsKey(stageID);
            string[] reward = RewardRow(Tables.Int(stage, first ? StageFirstReward : StageReward));
            f.Exp = Tables.Int(reward, 1);
            double coin = Tables.Int(reward, 2);
            foreach (string[] a in Activities(4, Tables.Int(stage, 1))) coin *= Tables.Int(a, 3) / 10000.0;
            f.Coin = (int)coin;
            return f;
        }

        JsonObject CharJson(Fight f)
        {
            var chars = new JsonObject();
            foreach (var kv in f.Team.OrderBy(k => k.Key))
                chars[kv.Key.ToString()] = new JsonArray(kv.Value.RobotID, kv.Value.PilotID, kv.Value.Key);
            return chars;
        }

        JsonArray DeadJson(Fight f)
        {
            var dead = new JsonArray();
            foreach (Unit u in f.Team.Values.Where(u => u.Dead)) dead.Add(u.Key);
            return dead;
        }

        // stage, force (1 a new fight, 0 take up the fight in progress). The fight takes the stamina.
        JsonNode GetCharacter(Request r)
        {
            int stageID = r.Int("stage");
            Fight f = S.Fight;
            bool restart = r.Int("force", 1) == 0 && f != null && f.Stage == stageID && !f.Won;
            if (!restart)
            {
                string[] stage = StageRow(stageID);
                if (stage == null || !StageOpen(stage) || S.Team.Count == 0) return new JsonObject();
                CountStamina();
                int cost = StaminaCost(stage);
                if (P.Stamina < cost) return new JsonObject();
                S.StageEntries[stageID] = (DateTime.Today, EnteredToday(stageID) + 1);
                if (P.Stamina >= MaxStamina) P.StaminaTime = State.Now;
                P.Stamina -= cost;
                f = S.Fight = StartFight(stageID, stage);
                P.Stage = stageID;
            }
            PlaceTeam(f);

            var enemy = new JsonArray();
            foreach (var wave in f.Waves)
            {
                var map = new JsonObject();
                foreach (var kv in wave)
                {
                    Unit u = kv.Value;
                    map[kv.Key.ToString()] = new JsonObject
                    {
                        ["ID"] = u.RobotID, ["hp"] = u.HP, ["max_hp"] = u.MaxHP, ["dead"] = u.Dead ? 1 : 0,
                        ["dropType"] = u.DropType, ["dropValue"] = u.DropValue, ["dropLevel"] = u.DropLevel,
                        ["boss"] = u.Boss ? 1 : 0, ["bossScale"] = u.BossScale,
                    };
                }
                enemy.Add(map);
            }
            return new JsonObject
            {
                ["char"] = CharJson(f), ["enemy"] = enemy, ["dead"] = DeadJson(f),
                ["allDead"] = f.Team.Count > 0 && f.Team.Values.All(u => u.Dead), ["restart"] = restart,
                ["wave"] = f.Wave, ["exp"] = f.Exp, ["coin"] = f.Coin, ["count"] = f.MessageCount,
            };
        }

        // The next living target: the front row (positions 0-2) before the back row, the attacker's column first.
        static int Target(Dictionary<int, Unit> side, int attackerPos)
        {
            int column = attackerPos % 3;
            foreach (int pos in new[] { column, 0, 1, 2, column + 3, 3, 4, 5 })
                if (side.TryGetValue(pos, out Unit u) && !u.Dead) return pos;
            return -1;
        }

        // Skill (CSkillEntry): 5 round (launch round * 100 + rounds between launches), 12 damage percent.
        // The active skill fires in its rounds; the others are the normal attack.
        string[] SkillIn(Unit u, int round)
        {
            string[] skill = u.ActiveSkill == 0 ? null : T.Row("Skill", u.ActiveSkill);
            int launch = Tables.Int(skill, 5) / 100, every = Math.Max(1, Tables.Int(skill, 5) % 100);
            return skill != null && launch > 0 && round >= launch && (round - launch) % every == 0 ? skill : null;
        }

        // One attack: hit by hit rate against dodge, critical by critical rate; damage is the attack (times an
        // active skill's percent) less the defence share, at least 1. Type (CharController): 0 dodged, 1 hit, 2 critical.
        JsonObject Strike(Unit attacker, Unit target, int percent = 100)
        {
            int hit = (attacker.HitRate > 0 ? attacker.HitRate : 10000) - target.DodgeRate;
            int type = 0, damage = 0;
            if (S.Random.Next(10000) < Math.Max(1000, hit))
            {
                damage = Math.Max(1, attacker.Attack * percent / 100 * Math.Max(0, 10000 - target.Defence) / 10000);
                type = 1;
                if (S.Random.Next(10000) < attacker.Critical)
                {
                    damage = damage * Math.Max(10000, attacker.CriticalDamage > 0 ? attacker.CriticalDamage : 15000) / 10000;
                    type = 2;
                }
                target.HP = Math.Max(0, target.HP - damage);
            }
            return new JsonObject { ["type"] = type, ["damage"] = damage, ["hp"] = target.HP, ["maxhp"] = target.MaxHP, ["element"] = 1 };
        }

        // Runs the current wave to its end: in each round every living unit, fastest (initiative) first, hits
        // one enemy. result: true the wave is won, false the team fell (or the rounds ran out).
        JsonNode PlayerEnterStage(Request r)
        {
            Fight f = S.Fight;
            if (f == null || f.Won) return new JsonObject();
            PlaceTeam(f);
            var enemies = f.Waves[f.Wave];
            int maxRound = T.SettingInt("MaxRound", 30);
            var messages = new JsonArray();
            bool TeamDown() => f.Team.Values.All(u => u.Dead);
            bool EnemiesDown() => enemies.Values.All(u => u.Dead);

            int round = 0;
            while (!TeamDown() && !EnemiesDown() && round < maxRound)
            {
                round++;
                var order = f.Team.Select(kv => (index: kv.Key, unit: kv.Value, mine: true))
                    .Concat(enemies.Select(kv => (index: kv.Key + Side, unit: kv.Value, mine: false)))
                    .OrderByDescending(x => x.unit.Initiative).ThenBy(x => x.index).ToList();
                foreach (var a in order)
                {
                    if (a.unit.Dead) continue;
                    var foes = a.mine ? enemies : f.Team;
                    int target = Target(foes, a.index % Side);
                    if (target < 0) break;
                    string[] skill = SkillIn(a.unit, round);
                    JsonObject damage = Strike(a.unit, foes[target], skill == null ? 100 : Tables.Int(skill, 12, 100));
                    messages.Add(new JsonObject
                    {
                        ["character"] = a.index, ["round"] = round, ["skill"] = skill == null ? a.unit.Skill : a.unit.ActiveSkill,
                        ["damage"] = new JsonObject { [(a.mine ? target + Side : target).ToString()] = damage }, ["cutin"] = skill != null,
                    });
                }
            }
            f.MessageCount += messages.Count;
            bool won = EnemiesDown();
            f.Lost = !won;
            if (won && f.Wave < WaveCount - 1) f.Wave++;
            else if (won) ClearStage(f);

            var reply = new JsonObject { ["char"] = CharJson(f), ["dead"] = DeadJson(f), ["message"] = messages, ["result"] = won, ["count"] = f.MessageCount };
            return reply;
        }

        // The stage is cleared: exp, coin, the enemies' drops and the stage reward's items and cards.
        void ClearStage(Fight f)
        {
            f.Won = true;
            int coin = f.Coin;
            foreach (Unit u in f.Waves.SelectMany(w => w.Values).Where(u => u.Dead))
            {
                switch (u.DropType)
                {
                    case 1: coin += u.DropValue; break;
                    case 2: if (T.Item(u.DropValue) != null) S.AddItem(u.DropValue, 1); break;
                    case 4: if (T.Character(u.DropValue) != null) S.AddCard(u.DropValue, u.DropLevel); break;
                }
            }
            string[] stage = StageRow(f.Stage);
            bool first = !S.LevelRecords.ContainsKey(f.Stage);
            GiveReward(RewardRow(Tables.Int(stage, first ? StageFirstReward : StageReward)), false);
            // PartnerReward: 0 id, 1 stage, 2 card, 3 amount, given at the first clear
            foreach (string[] partner in T.Rows("PartnerReward"))
                if (first && Tables.Int(partner, 1) == f.Stage && T.Character(Tables.Int(partner, 2)) != null)
                    for (int i = 0; i < Math.Max(1, Tables.Int(partner, 3)); i++) S.AddCard(Tables.Int(partner, 2), 1);
            P.Silver += coin;
            AddPlayerExp(f.Exp);
            S.LevelRecords[f.Stage] = S.LevelRecords.TryGetValue(f.Stage, out int n) ? n + 1 : 1;
            int world = Tables.Int(stage, 1);
            if (world != 0) P.World = world;
            P.Stage = 0;
            S.HelperID = 0;
            Progress(1);
        }

        // LevelReward/QuestReward (StageRewardEntry): 0 id, 1 exp, 2 coin, then four (type, id) pairs:
        // type 0 item, 1 card. withMoney also gives the exp and coin.
        void GiveReward(string[] row, bool withMoney)
        {
            if (row == null) return;
            if (withMoney)
            {
                AddPlayerExp(Tables.Int(row, 1));
                P.Silver += Tables.Int(row, 2);
            }
            for (int c = 3; c + 1 < row.Length; c += 2)
            {
                int id = Tables.Int(row, c + 1);
                if (id <= 0) continue;
                if (Tables.Int(row, c) == 1) { if (T.Character(id) != null) S.AddCard(id, 1); }
                else if (T.Item(id) != null) S.AddItem(id, 1);
            }
        }

        int RelivePrice { get { return T.SettingInt("ContinueGamePrice", 5); } }

        // The gold one card costs to bring back: the formation's price (CCharacterDataEntry.GetRepairCost) of the
        // robot at its level; CharacterData 2 is the rank.
        int RepairCost(Unit u)
        {
            Card c = S.FindCard(u.Key) ?? S.FindOther(S.HelperID)?.Robot;
            string[] ch = T.Character(u.RobotID);
            int quality = Tables.Int(ch, Tables.CharQuality), rank = Tables.Int(ch, 2), lv = c == null ? 1 : c.Level;
            return (int)((1.0f + (quality - 1) * 0.021f * lv) * (1.0 + (rank - 1) * 0.01 * lv) * 200.0 / 50.0 * 50);
        }

        // key: the unit to bring back; paid in gold. Result 0 done (type/money: the gold left), 1 not enough gold.
        JsonNode ReliveCharacter(Request r)
        {
            Fight f = S.Fight;
            Unit u = f?.Team.Values.FirstOrDefault(x => x.Key == r.Str("key"));
            if (u == null) return new JsonObject();
            if (!u.Dead) return new JsonObject { ["result"] = 0, ["type"] = 1, ["money"] = P.Gold };
            if (P.Gold < RepairCost(u)) return new JsonObject { ["result"] = 1, ["type"] = 1, ["money"] = P.Gold };
            P.Gold -= RepairCost(u);
            u.HP = u.MaxHP;
            return new JsonObject { ["result"] = 0, ["type"] = 1, ["money"] = P.Gold };
        }

        JsonNode ReliveTeam(Request r)
        {
            Fight f = S.Fight;
            if (f == null || f.Won) return new JsonObject();
            if (P.Gold < RelivePrice) return new JsonObject { ["result"] = 1, ["type"] = 1, ["money"] = P.Gold };
            P.Gold -= RelivePrice;
            foreach (Unit u in f.Team.Values) u.HP = u.MaxHP;
            f.Lost = false;
            return new JsonObject { ["result"] = 0, ["type"] = 1, ["money"] = P.Gold };
        }

        JsonNode GiveUpStage(Request r)
        {
            S.Fight = null;
            P.Stage = 0;
            S.HelperID = 0;
            return new JsonObject { ["result"] = 0 };
        }

        // ---- missions ----

        // QuestTable (CMissionInfo): 0 id, 1 category, 2-3 min/max level, 4 mission required, 5 repeatable,
        // 6 repeat times, 7 auto accept, 8 goal kind, 9 goal count, 10 reward.
        string[] Quest(int id) { return T.Row("QuestTable", id); }

        static JsonObject MissionJson(MissionRecord m)
        {
            return new JsonObject { ["MissionID"] = m.MissionID, ["MissionFinishTime"] = m.FinishTime, ["MissionProgress"] = m.Progress };
        }

        JsonNode SyncMissions(Request r)
        {
            NewDay();
            Progress(0);
            var list = new JsonArray();
            foreach (MissionRecord m in S.Missions.Values.OrderBy(m => m.MissionID)) list.Add(MissionJson(m));
            return new JsonObject { ["resultID"] = 0, ["missionList"] = list };
        }

        bool Accept(int id)
        {
            string[] q = Quest(id);
            if (q == null) return false;
            int min = Tables.Int(q, 2), max = Tables.Int(q, 3), required = Tables.Int(q, 4);
            if ((min > 0 && P.Level < min) || (max > 0 && P.Level > max)) return false;
            if (required != 0 && (!S.Missions.TryGetValue(required, out MissionRecord pre) || pre.FinishTime == 0)) return false;
            if (!S.Missions.TryGetValue(id, out MissionRecord m)) S.Missions[id] = m = new MissionRecord { MissionID = id };
            int times = Tables.Int(q, 5) == 0 ? 1 : Math.Max(1, Tables.Int(q, 6));
            if (m.Progress >= 0 || m.FinishTime >= times) return false;
            m.Progress = Done(Tables.Int(q, 8), Tables.Int(q, 9));
            return true;
        }

        JsonNode AcceptMission(Request r)
        {
            int id = r.Int("missionID");
            bool ok = Accept(id);
            S.Missions.TryGetValue(id, out MissionRecord m);
            return new JsonObject { ["resultID"] = ok ? 0 : 1, ["missionRecord"] = MissionJson(m ?? new MissionRecord { MissionID = id }) };
        }

        // resultID 0 when every mission of the list was taken (the client then syncs), 1 otherwise.
        JsonNode AcceptMissionList(Request r)
        {
            bool all = true;
            foreach (JsonElement e in r.List("missionIDList")) all &= Accept((int)Request.ToLong(e, 0));
            return new JsonObject { ["resultID"] = all ? 0 : 1, ["msg"] = all ? "ok" : "not all missions accepted" };
        }

        // A reached mission gives its reward (exp, coin, items, cards) and counts one more finish.
        JsonNode FinishMission(Request r)
        {
            int id = r.Int("missionID");
            string[] q = Quest(id);
            S.Missions.TryGetValue(id, out MissionRecord m);
            if (q == null || m == null || m.Progress < 0 || m.Progress < Tables.Int(q, 9))
                return new JsonObject { ["resultID"] = 1, ["missionRecord"] = MissionJson(m ?? new MissionRecord { MissionID = id }) };
            m.FinishTime++;
            m.FinishDay = DateTime.Today;
            m.Progress = -1;
            GiveReward(RewardRow(Tables.Int(q, 10)), true);
            return new JsonObject { ["resultID"] = 0, ["missionRecord"] = MissionJson(m) };
        }

        // Mission goals (QuestTable 8 kind, 9 count): 1 clear stages, 2 reach a player level, 3 draw from the
        // gacha, 4 feed or evolve a card. A mission taken starts at what is already reached (the level).
        int Done(int kind, int count)
        {
            return kind == 2 ? Math.Min(P.Level, count) : 0;
        }

        // Counts one event of a kind (1, 3, 4) for the missions in progress; the level goal follows the level.
        void Progress(int kind)
        {
            foreach (MissionRecord m in S.Missions.Values.Where(m => m.Progress >= 0))
            {
                string[] q = Quest(m.MissionID);
                int goal = Tables.Int(q, 8), count = Tables.Int(q, 9);
                if (goal == 2) m.Progress = Math.Max(m.Progress, Done(goal, count));
                else if (goal == kind && m.Progress < count) m.Progress++;
            }
        }

        // A repeatable mission finished on an earlier day can be taken again.
        void NewDay()
        {
            foreach (MissionRecord m in S.Missions.Values)
            {
                if (Tables.Int(Quest(m.MissionID), 5) == 0 || m.FinishTime == 0 || m.FinishDay >= DateTime.Today) continue;
                m.FinishTime = 0;
                m.Progress = -1;
            }
        }
    }
}
