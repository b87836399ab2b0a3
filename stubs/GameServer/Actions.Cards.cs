// Stand-in for the game server's card and item actions: card records, evolution (rankupCard), feeding
// (feedCard), selling cards and items, the gacha, using items; prices and stats from the tables.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Actions
    {
        JsonNode CardRecords(Request r)
        {
            var list = new JsonArray();
            foreach (int id in S.CardRecord.OrderBy(i => i)) list.Add(id);
            return new JsonObject { ["idlist"] = list };
        }

        // The newest serial the client has seen; its saves can arrive out of order, and serials only grow.
        JsonNode SaveSerial(Request r)
        {
            S.ClientSerial = Math.Max(S.ClientSerial, (ulong)Math.Max(0, r.Long("id")));
            return new JsonObject { ["result"] = 0 };
        }

        int Attr(Card c, int column) { return Tables.Int(T.Attribute(c.InfoID, c.Level), column); }
        int CharValue(int infoID, int column) { return Tables.Int(T.Character(infoID), column); }

        void RemoveItem(Item item)
        {
            if (--item.Amount <= 0) S.Items.Remove(item);
        }

        // Evolution by the Composite table (0 card, 1 evolved card, 2 price, then material type/id pairs):
        // the card must be at its max level. errorcode 1 level, 2 silver, 3 materials.
        JsonNode RankUpCard(Request r)
        {
            Card card = S.FindCard(r.Str("cardid"));
            string[] row = card == null ? null : T.Row("Composite", card.InfoID);
            if (row == null) return new JsonObject { ["errorcode"] = 3 };
            if (card.Level < CharValue(card.InfoID, Tables.CharMaxLevel)) return new JsonObject { ["errorcode"] = 1 };
            int cost = Tables.Int(row, 2);
            if (P.Silver < cost) return new JsonObject { ["errorcode"] = 2 };

            var needed = new List<(int type, int id)>();
            for (int c = 3; c + 1 < row.Length; c += 2)
                if (Tables.Int(row, c) != 0 && Tables.Int(row, c + 1) != 0) needed.Add((Tables.Int(row, c), Tables.Int(row, c + 1)));
            var cards = new List<Card>();
            var items = new List<Item>();
            foreach (JsonElement m in r.List("matid"))
            {
                if (m.ValueKind != JsonValueKind.Array || m.GetArrayLength() < 2) return new JsonObject { ["errorcode"] = 3 };
                int type = (int)Request.ToLong(m[0], 0);
                if (type == 1)
                {
                    Card mat = S.FindCard(Request.ToStr(m[1]));
                    if (mat == null || mat == card || S.InTeam(mat.Id) || cards.Contains(mat) || !needed.Remove((1, mat.InfoID)))
                        return new JsonObject { ["errorcode"] = 3 };
                    cards.Add(mat);
                }
                else if (type == 2)
                {
                    Item item = S.FindItem((ulong)Request.ToLong(m[1], 0));
                    if (item == null || items.Count(i => i == item) >= item.Amount || !needed.Remove((2, item.ItemID)))
                        return new JsonObject { ["errorcode"] = 3 };
                    items.Add(item);
                }
                else return new JsonObject { ["errorcode"] = 3 };
            }
            if (needed.Count > 0) return new JsonObject { ["errorcode"] = 3 };

            foreach (Card mat in cards) S.Cards.Remove(mat);
            foreach (Item item in items) RemoveItem(item);
            P.Silver -= cost;
            card.InfoID = Tables.Int(row, 1);
            card.Level = 1;
            card.Exp = 0;
            card.SkillLevel = Math.Min(card.SkillLevel, Math.Max(1, CharValue(card.InfoID, Tables.CharMaxSkillLevel)));
            S.CardRecord.Add(card.InfoID);
            Progress(4);
            return new JsonObject { ["errorcode"] = 0, ["charge"] = cost, ["targetcard"] = CardJson(card) };
        }

        // Skill type of a card's active skill at its skill level (Skill table: 0 id, 1 type).
        int SkillType(Card c)
        {
            int skill = CharValue(c.InfoID, Tables.CharActiveSkill);
            return skill == 0 ? 0 : Tables.Int(T.Row("Skill", skill + c.SkillLevel - 1), 1);
        }

        // Feeding: the materials' material exp (half again for the same element) goes to the card, each level
        // taking that level's exp; the price is the card's cost index per material; a material with the same
        // active skill type raises the skill level by one.
        JsonNode FeedCard(Request r)
        {
            Card card = S.FindCard(r.Str("cardid"));
            if (card == null) return new JsonObject { ["errorcode"] = 1 };
            var mats = new List<Card>();
            foreach (JsonElement e in r.List("feedcardid"))
            {
                Card mat = S.FindCard(Request.ToStr(e));
                if (mat == null || mat == card || S.InTeam(mat.Id) || mats.Contains(mat)) return new JsonObject { ["errorcode"] = 1 };
                mats.Add(mat);
            }
            if (mats.Count == 0) return new JsonObject { ["errorcode"] = 1 };
            int cost = Attr(card, Tables.AttrCostMoney) * mats.Count;
            if (P.Silver < cost) return new JsonObject { ["errorcode"] = 2 };

            int element = CharValue(card.InfoID, Tables.CharElement);
            int gained = 0, skillUp = 0, skillType = SkillType(card);
            foreach (Card mat in mats)
            {
                float exp = Attr(mat, Tables.AttrMaterialExp);
                if (CharValue(mat.InfoID, Tables.CharElement) == element) exp *= 1.5f;
                gained += (int)exp;
                if (skillType != 0 && SkillType(mat) == skillType) skillUp++;
            }
            int maxLevel = Math.Max(1, CharValue(card.InfoID, Tables.CharMaxLevel));
            int rest = card.Exp + gained;
            int next = Attr(card, Tables.AttrExp);
            while (rest > 0 && next > 0 && rest > next && card.Level < maxLevel)
            {
                rest -= next;
                card.Level++;
                next = Attr(card, Tables.AttrExp);
            }
            card.Exp = rest;
            card.SkillLevel = Math.Min(Math.Max(1, CharValue(card.InfoID, Tables.CharMaxSkillLevel)), card.SkillLevel + skillUp);
            foreach (Card mat in mats) S.Cards.Remove(mat);
            P.Silver -= cost;
            Progress(4);
            return new JsonObject { ["errorcode"] = 0, ["charge"] = cost, ["expratio"] = 1, ["targetcard"] = CardJson(card) };
        }

        // cardids: card ids separated by spaces. Cards in the team are kept; unknown ids come back in cardNotFound.
        JsonNode SoldCard(Request r)
        {
            int total = 0;
            var notFound = new JsonArray();
            foreach (string id in (r.Str("cardids") ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Card card = S.FindCard(id);
                if (card == null) { notFound.Add(id); continue; }
                if (S.InTeam(id)) continue;
                total += Attr(card, Tables.AttrSellPrice);
                S.Cards.Remove(card);
            }
            P.Silver += total;
            return new JsonObject { ["totalprice"] = total, ["cardNotFound"] = notFound };
        }

        // ItemList: item serials, one of each sold at the table's price (what the client shows). The client
        // looks for "sale price" in the reply.
        JsonNode SaleItem(Request r)
        {
            int total = 0, sold = 0;
            foreach (JsonElement e in r.List("ItemList"))
            {
                Item item = S.FindItem((ulong)Request.ToLong(e, 0));
                string[] row = item == null ? null : T.Item(item.ItemID);
                if (row == null || Tables.Int(row, Tables.ItemCanSell) <= 0) continue;
                total += Tables.Int(row, Tables.ItemPrice);
                RemoveItem(item);
                sold++;
            }
            if (sold == 0) return new JsonObject { ["result"] = "nothing sold" };
            P.Silver += total;
            return new JsonObject { ["result"] = "sale price " + total, ["price"] = total, ["count"] = sold };
        }

        // present_table rows of an item (0 item, then four columns a drop: type (PresentType), id, value, percent).
        List<(int type, int id, int value, int percent)> PresentDrops(int itemID)
        {
            var drops = new List<(int, int, int, int)>();
            foreach (string[] row in T.RowsOf("present_table", itemID))
                for (int c = 1; c + 2 < row.Length; c += 4)
                    if (Tables.Int(row, c) > 0) drops.Add((Tables.Int(row, c), Tables.Int(row, c + 1), Tables.Int(row, c + 2), Tables.Int(row, c + 3)));
            return drops;
        }

        // Using an item: effect 1 (ItemTable 6) adds its use id (7) to the stamina; a gift gives all its
        // present_table drops (the reply's itemID/type/value stay 0), a lucky bag one drop chosen by percent
        // (told in the reply). The client looks for "Item Used".
        JsonNode UseItem(Request r)
        {
            Item item = S.FindItem((ulong)r.Long("id"));
            string[] row = item == null ? null : T.Item(item.ItemID);
            if (row == null) return new JsonObject { ["result"] = "Item Not Found" };
            if (Tables.Int(row, Tables.ItemUseLevel) > P.Level) return new JsonObject { ["result"] = "Level Too Low" };
            int category = Tables.Int(row, Tables.ItemCategory);
            if (category == Tables.CategoryUse && Tables.Int(row, Tables.ItemEffect) == 1)
            {
                CountStamina();
                P.Stamina += Tables.Int(row, Tables.ItemUseID);
                RemoveItem(item);
                return new JsonObject { ["result"] = "Item Used", ["itemID"] = 0, ["type"] = 0, ["value"] = 0 };
            }
            var drops = PresentDrops(item.ItemID);
            if (drops.Count == 0 || (category != Tables.CategoryUse && category != Tables.CategoryGift && category != Tables.CategoryLuckyBag))
                return new JsonObject { ["result"] = "Item Not Usable" };

            if (category == Tables.CategoryLuckyBag)
            {
                int total = drops.Sum(d => Math.Max(0, d.percent));
                int roll = total > 0 ? S.Random.Next(total) : 0;
                var pick = drops[0];
                foreach (var d in drops)
                {
                    if (roll < Math.Max(0, d.percent)) { pick = d; break; }
                    roll -= Math.Max(0, d.percent);
                }
                drops = new List<(int, int, int, int)> { pick };
            }
            int newItems = drops.Count(d => d.type == 2 || d.type == 4);
            if (S.Items.Count - (item.Amount == 1 ? 1 : 0) + newItems > P.ItemCapacity) return new JsonObject { ["result"] = "Bag Full" };
            RemoveItem(item);
            foreach (var d in drops) GivePresent(d.type, d.id, d.value);
            bool one = category == Tables.CategoryLuckyBag;
            return new JsonObject
            {
                ["result"] = "Item Used", ["itemID"] = one ? drops[0].id : 0, ["type"] = one ? drops[0].type : 0, ["value"] = one ? drops[0].value : 0,
            };
        }

        // gachatype (EGachaType): 1 gold (GachaCash), 2 friend points (GachaFree), 3 activity points
        // (ActivityGacha); each setting is {"1": price of one, "n": price of n}. The cards come from the
        // server's pool of each gacha (Seeds.GachaPools), one as likely as another.
        JsonNode GetGacha(Request r)
        {
            int type = r.Int("gachatype");
            int num = Math.Max(1, r.Int("num", 1));
            string setting = type == 1 ? "GachaCash" : type == 2 ? "GachaFree" : "ActivityGacha";
            int money = type == 1 ? 1 : type == 2 ? 2 : 3;
            string lack = type == 1 ? "Gold Coin" : type == 2 ? "Friendship Value" : "Activity Point";

            int price = 0;
            try
            {
                var prices = JsonDocument.Parse(T.Setting(setting)).RootElement;
                if (prices.TryGetProperty(num.ToString(), out JsonElement p)) price = (int)Request.ToLong(p, 0);
                else if (prices.TryGetProperty("1", out JsonElement one)) price = (int)Request.ToLong(one, 0) * num;
            }
            catch (JsonException)
            {
                return new JsonObject { ["error"] = "No Gacha" };
            }
            if (type == 3 && !Activities(8, 0).Any()) return new JsonObject { ["error"] = "No Gacha" };
            if (S.Cards.Count + num > MaxCards) return new JsonObject { ["error"] = "Slots" };
            if (Money(money) < price) return new JsonObject { ["error"] = lack };

            int[] pool = Seeds.GachaPools[type == 1 ? 0 : type == 2 ? 1 : 2].Where(id => T.Character(id) != null).ToArray();
            if (pool.Length == 0) return new JsonObject { ["error"] = "No Gacha" };

            AddMoney(money, -price);
            var list = new JsonArray();
            for (int i = 0; i < num; i++)
            {
                list.Add(CardJson(S.AddCard(pool[S.Random.Next(pool.Length)], 1)));
            }
            Progress(3);
            return new JsonObject { ["cardlist"] = list };
        }
    }
}
