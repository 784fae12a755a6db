// Stand-in for the PlayNANOO backend plug-in: a local backend kept as files under <DataPath>/backend, seeded from <ContentPath>/backend; it answers on the next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;

namespace PlayNANOO
{
    public enum ResultType
    {
        SUCCESS,
        ERROR,
        UPDATE,
        INTERNET
    }

    public class Plugin : MonoBehaviour
    {
        /// <summary>The message of a storage answer for a key that was never saved.</summary>
        private const string MissingKeyMessage = "10006";
        private const long Day = 86400;

        private string uuid = "";
        private string nickname = "";
        private readonly List<Action> pending = new List<Action>();

        #region Answers
        private void Update()
        {
            Flush();
        }

        /// <summary>Runs the callbacks waiting now; calls made by them are answered on the next frame.</summary>
        private void Flush()
        {
            Action[] due = pending.ToArray();
            pending.Clear();
            foreach (Action answer in due)
            {
                try
                {
                    answer();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private void Answer(Action<Dictionary<string, object>> callback, Dictionary<string, object> dic)
        {
            if (callback != null)
            {
                // Every answer is queued here and run by Flush from Update on a later frame, with
                // no network request; the real plugin calls back when the PlayNANOO server's reply
                // arrives.
                pending.Add(() => callback(dic));
            }
        }

        private static Dictionary<string, object> Success()
        {
            return new Dictionary<string, object> { { "status", ResultType.SUCCESS }, { "message", "" } };
        }

        private static Dictionary<string, object> Error(string message)
        {
            return new Dictionary<string, object> { { "status", ResultType.ERROR }, { "message", message } };
        }

        private bool NoPlayer(Action<Dictionary<string, object>> callback)
        {
            if (string.IsNullOrEmpty(uuid))
            {
                Answer(callback, Error("no player: SetInfo was not given a uuid"));
                return true;
            }
            return false;
        }
        #endregion

        #region Files
        private static string Root
        {
            get { return Path.Combine(Engine.DataPath, "backend"); }
        }

        private static string Seeds
        {
            get { return Path.Combine(Engine.ContentPath, "backend"); }
        }

        private static long Now
        {
            get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
        }

        private static string FileName(string key)
        {
            return Uri.EscapeDataString(key ?? "");
        }

        private string PlayerFile(string name)
        {
            return Path.Combine(Root, "players", FileName(uuid), name);
        }

        private static JSONNode ReadJson(string path, Func<JSONNode> fallback)
        {
            if (File.Exists(path))
            {
                JSONNode node = JSON.Parse(File.ReadAllText(path));
                if (node != null)
                {
                    return node;
                }
            }
            return fallback();
        }

        private static JSONNode ReadSeed(string name)
        {
            return ReadJson(Path.Combine(Seeds, name), () => new JSONObject());
        }

        private static void WriteFile(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }
        #endregion

        #region Info
        public void SetInfo(string uuid, string nickname, int version)
        {
            this.uuid = uuid ?? "";
            this.nickname = nickname ?? "";
        }

        /// <summary>Signs the player in; withNotices adds the forum notifications to the answer.</summary>
        public void Init(bool withNotices, Action<Dictionary<string, object>> callback)
        {
            if (NoPlayer(callback))
            {
                return;
            }

            JSONNode postbox = LoadPostbox();
            Dictionary<string, object> dic = Success();
            // The token is a new random value made on each call rather than one issued by the
            // server, and nothing in this stub keeps or checks it.
            dic["token"] = Guid.NewGuid().ToString("N");
            dic["time"] = Now;
            dic["postbox_count"] = LiveItems(postbox).Count();

            if (withNotices)
            {
                ArrayList notifications = new ArrayList();
                foreach (IGrouping<string, JSONNode> language in Threads().GroupBy(t => t["language"].Value))
                {
                    JSONNode newest = language.OrderByDescending(t => t["id"].AsLong).First();
                    notifications.Add(new Dictionary<string, object> { { "language", language.Key }, { "id", newest["id"].Value } });
                }
                dic["forum_notification"] = notifications;
            }

            ArrayList subscriptions = new ArrayList();
            foreach (JSONNode subscription in LoadSubscriptions()["items"])
            {
                long ttl = subscription["expire"].AsLong - Now;
                if (ttl > 0)
                {
                    subscriptions.Add(new Dictionary<string, object> { { "product", subscription["product"].Value }, { "ttl", (double)ttl } });
                }
            }
            dic["postbox_subscription"] = subscriptions;

            Answer(callback, dic);
        }
        #endregion

        #region Storage
        private static string StoragePath(string key)
        {
            return Path.Combine(Root, "storage", FileName(key));
        }

        /// <summary>Answers the stored text, or a copy of the seed in data/ the first time a key is read.</summary>
        public void StorageLoad(string key, Action<Dictionary<string, object>> callback)
        {
            string path = StoragePath(key);
            string seed = Path.Combine(Seeds, "storage", FileName(key) + ".json");
            if (!File.Exists(path) && File.Exists(seed))
            {
                WriteFile(path, File.ReadAllText(seed));
            }

            if (!File.Exists(path))
            {
                Answer(callback, Error(MissingKeyMessage));
                return;
            }

            string text = File.ReadAllText(path);
            Dictionary<string, object> dic = Success();
            dic["value"] = text.Length == 0 ? null : text;
            Answer(callback, dic);
        }

        /// <summary>Keeps the value under the key; nothing is encrypted here, whatever encrypt says.</summary>
        public void StorageSave(string key, string value, bool encrypt, Action<Dictionary<string, object>> callback)
        {
            if (string.IsNullOrEmpty(key))
            {
                Answer(callback, Error("empty key"));
                return;
            }

            WriteFile(StoragePath(key), value ?? "");
            Dictionary<string, object> dic = Success();
            dic["value"] = value;
            Answer(callback, dic);
        }
        #endregion

        #region Postbox
        private JSONNode LoadPostbox()
        {
            string path = PlayerFile("postbox.json");
            if (File.Exists(path))
            {
                JSONNode stored = ReadJson(path, () => new JSONObject());
                if (DeliverSubscriptions(stored))
                {
                    WriteFile(path, stored.ToString());
                }
                return stored;
            }

            JSONObject postbox = new JSONObject();
            postbox["items"] = new JSONArray();
            foreach (JSONNode gift in ReadSeed("postbox.json")["items"])
            {
                AddItem(postbox, gift["item_code"].Value, gift["item_count"].AsInt, Now + (long)(gift["expire_days"].AsDouble * Day), gift["message"]);
            }
            WriteFile(path, postbox.ToString());
            return postbox;
        }

        private static void AddItem(JSONNode postbox, string itemCode, int itemCount, long expire, JSONNode message)
        {
            JSONObject item = new JSONObject();
            item["uid"] = Guid.NewGuid().ToString("N").Substring(0, 16);
            item["item_code"] = itemCode;
            item["item_count"] = itemCount;
            item["expire"] = expire;
            item["message"] = message == null || message.IsNull ? (JSONNode)new JSONNull() : (JSONNode)new JSONString(message.Value);
            postbox["items"].Add(item);
        }

        private static IEnumerable<JSONNode> LiveItems(JSONNode postbox)
        {
            long now = Now;
            return postbox["items"].Where(n => n["expire"].AsLong > now);
        }

        public void PostboxItem(Action<Dictionary<string, object>> callback)
        {
            if (NoPlayer(callback))
            {
                return;
            }

            ArrayList items = new ArrayList();
            foreach (JSONNode item in LiveItems(LoadPostbox()))
            {
                items.Add(new Dictionary<string, object>
                {
                    { "uid", item["uid"].Value },
                    { "item_code", item["item_code"].Value },
                    { "item_count", item["item_count"].AsInt },
                    { "expire_sec", item["expire"].AsLong - Now },
                    { "message", item["message"].IsNull ? null : item["message"].Value }
                });
            }

            Dictionary<string, object> dic = Success();
            dic["item"] = items;
            Answer(callback, dic);
        }

        public void PostboxItemUse(string uid, Action<Dictionary<string, object>> callback)
        {
            if (NoPlayer(callback))
            {
                return;
            }

            JSONNode postbox = LoadPostbox();
            JSONNode items = postbox["items"];
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i]["uid"].Value != uid)
                {
                    continue;
                }

                JSONNode item = items.Remove(i);
                WriteFile(PlayerFile("postbox.json"), postbox.ToString());
                if (item["expire"].AsLong <= Now)
                {
                    Answer(callback, Error("item expired"));
                    return;
                }

                Dictionary<string, object> dic = Success();
                dic["item_code"] = item["item_code"].Value;
                dic["item_count"] = item["item_count"].AsInt;
                Answer(callback, dic);
                return;
            }

            Answer(callback, Error("no such item"));
        }
        #endregion

        #region Postbox Subscription
        private JSONNode LoadSubscriptions()
        {
            return ReadJson(PlayerFile("subscriptions.json"), () =>
            {
                JSONObject empty = new JSONObject();
                empty["items"] = new JSONArray();
                return empty;
            });
        }

        private static JSONNode Product(string product)
        {
            return ReadSeed("subscriptions.json")["products"].FirstOrDefault(p => p["product"].Value == product);
        }

        /// <summary>Puts a subscription's daily item in the postbox for every day begun since its last one.</summary>
        private bool DeliverSubscriptions(JSONNode postbox)
        {
            JSONNode subscriptions = LoadSubscriptions();
            bool delivered = false;
            foreach (JSONNode subscription in subscriptions["items"])
            {
                JSONNode product = Product(subscription["product"].Value);
                if (product == null)
                {
                    continue;
                }

                long end = Math.Min(Now, subscription["expire"].AsLong);
                while (subscription["last"].AsLong + Day <= end)
                {
                    long at = subscription["last"].AsLong + Day;
                    subscription["last"] = at;
                    AddItem(postbox, product["item_code"].Value, product["item_count"].AsInt, at + Day * 7, product["message"]);
                    delivered = true;
                }
            }

            if (delivered)
            {
                WriteFile(PlayerFile("subscriptions.json"), subscriptions.ToString());
            }
            return delivered;
        }

        public void PostboxSubscriptionRegister(string product, Action<Dictionary<string, object>> callback)
        {
            if (NoPlayer(callback))
            {
                return;
            }

            JSONNode settings = Product(product);
            if (settings == null)
            {
                Answer(callback, Error("unknown subscription product"));
                return;
            }

            JSONNode postbox = LoadPostbox();
            JSONNode subscriptions = LoadSubscriptions();
            long period = (long)(settings["days"].AsDouble * Day);
            JSONNode current = subscriptions["items"].FirstOrDefault(s => s["product"].Value == product && s["expire"].AsLong > Now);
            if (current != null)
            {
                current["expire"] = current["expire"].AsLong + period;
            }
            else
            {
                JSONObject subscription = new JSONObject();
                subscription["product"] = product;
                subscription["expire"] = Now + period;
                subscription["last"] = Now;
                subscriptions["items"].Add(subscription);
                AddItem(postbox, settings["item_code"].Value, settings["item_count"].AsInt, Now + Day * 7, settings["message"]);
                WriteFile(PlayerFile("postbox.json"), postbox.ToString());
            }

            WriteFile(PlayerFile("subscriptions.json"), subscriptions.ToString());
            Answer(callback, Success());
        }

        public void PostboxSubscriptionCancel(string product, Action<Dictionary<string, object>> callback)
        {
            if (NoPlayer(callback))
            {
                return;
            }

            JSONNode subscriptions = LoadSubscriptions();
            JSONNode items = subscriptions["items"];
            bool found = false;
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (items[i]["product"].Value == product)
                {
                    items.Remove(i);
                    found = true;
                }
            }

            if (!found)
            {
                Answer(callback, Error("no such subscription"));
                return;
            }

            WriteFile(PlayerFile("subscriptions.json"), subscriptions.ToString());
            Answer(callback, Success());
        }
        #endregion

        #region Ranking
        private class Record
        {
            public string Uuid;
            public string Nickname;
            public string Country;
            public int Score;
            public string PlayerData;
            public int Season;
            public long Time;
        }

        private static string RankingPath(string board)
        {
            return Path.Combine(Root, "rankings", FileName(board) + ".json");
        }

        private static List<Record> LoadRecords(string board)
        {
            List<Record> records = new List<Record>();
            foreach (JSONNode n in ReadJson(RankingPath(board), () => new JSONArray()))
            {
                records.Add(new Record
                {
                    Uuid = n["uuid"].Value,
                    Nickname = n["nickname"].Value,
                    Country = n["country"].Value,
                    Score = n["score"].AsInt,
                    PlayerData = n["player_data"].Value,
                    Season = n["season"].AsInt,
                    Time = n["time"].AsLong
                });
            }
            return records;
        }

        private static void SaveRecords(string board, List<Record> records)
        {
            JSONArray array = new JSONArray();
            foreach (Record r in records)
            {
                JSONObject n = new JSONObject();
                n["uuid"] = r.Uuid;
                n["nickname"] = r.Nickname;
                n["country"] = r.Country;
                n["score"] = r.Score;
                n["player_data"] = r.PlayerData;
                n["season"] = r.Season;
                n["time"] = r.Time;
                array.Add(n);
            }
            WriteFile(RankingPath(board), array.ToString());
        }

        /// <summary>The board's standings: one entry per player (the best across seasons when season is null), best first.</summary>
        private static List<Record> Standings(string board, int? season, string country)
        {
            return LoadRecords(board)
                .Where(r => season == null || r.Season == season.Value)
                .GroupBy(r => r.Uuid)
                .Select(g => g.OrderByDescending(r => r.Score).ThenBy(r => r.Time).First())
                .Where(r => country == null || r.Country == country)
                .OrderByDescending(r => r.Score)
                .ThenBy(r => r.Time)
                .ToList();
        }

        /// <summary>Keeps the player's best score of the current season on the board, with the data sent with it.</summary>
        public void RankingRecord(string board, string country, int score, string playerData, Action<Dictionary<string, object>> callback)
        {
            if (NoPlayer(callback))
            {
                return;
            }

            int season = CurrentSeason().Key;
            List<Record> records = LoadRecords(board);
            Record mine = records.FirstOrDefault(r => r.Uuid == uuid && r.Season == season);
            if (mine == null)
            {
                mine = new Record { Uuid = uuid, Season = season, Score = int.MinValue };
                records.Add(mine);
            }

            mine.Nickname = nickname;
            mine.Country = country ?? "";
            if (score > mine.Score)
            {
                mine.Score = score;
                mine.PlayerData = playerData ?? "";
                mine.Time = Now;
            }

            SaveRecords(board, records);
            Answer(callback, Success());
        }

        public void Ranking(string board, int season, int limit, Action<Dictionary<string, object>> callback)
        {
            AnswerRanking(board, season, null, limit, callback);
        }

        public void Ranking(string board, int season, string country, int limit, Action<Dictionary<string, object>> callback)
        {
            AnswerRanking(board, season, country ?? "", limit, callback);
        }

        private void AnswerRanking(string board, int season, string country, int limit, Action<Dictionary<string, object>> callback)
        {
            ArrayList order = new ArrayList();
            foreach (Record r in Standings(board, season, country).Take(Math.Max(0, limit)))
            {
                order.Add(new Dictionary<string, object>
                {
                    { "uuid", r.Uuid },
                    { "nickname", r.Nickname },
                    { "country", r.Country },
                    { "score", r.Score },
                    { "player_data", r.PlayerData }
                });
            }

            Dictionary<string, object> dic = Success();
            dic["order"] = order;
            Answer(callback, dic);
        }

        public void RankingMy(string board, Action<Dictionary<string, object>> callback)
        {
            AnswerMine(board, null, null, callback);
        }

        public void RankingMy(string board, int season, Action<Dictionary<string, object>> callback)
        {
            AnswerMine(board, season, null, callback);
        }

        public void RankingMy(string board, int season, string country, Action<Dictionary<string, object>> callback)
        {
            AnswerMine(board, season, country ?? "", callback);
        }

        /// <summary>A player without a record answers SUCCESS with ranking -1, as the callers expect.</summary>
        private void AnswerMine(string board, int? season, string country, Action<Dictionary<string, object>> callback)
        {
            if (NoPlayer(callback))
            {
                return;
            }

            List<Record> standings = Standings(board, season, country);
            int index = standings.FindIndex(r => r.Uuid == uuid);
            Dictionary<string, object> dic = Success();
            dic["ranking"] = index < 0 ? -1 : index + 1;
            dic["total_player"] = standings.Count;
            if (index >= 0)
            {
                Record r = standings[index];
                dic["nickname"] = r.Nickname;
                dic["country"] = r.Country;
                dic["score"] = r.Score;
                dic["player_data"] = r.PlayerData;
            }
            Answer(callback, dic);
        }

        /// <summary>The current season and its seconds left, from backend/season.json (a start of 0 means the first use here).</summary>
        private static KeyValuePair<int, long> CurrentSeason()
        {
            string path = Path.Combine(Root, "season.json");
            JSONNode setting = ReadJson(path, () => ReadSeed("season.json"));
            if (setting["start"].AsLong <= 0)
            {
                setting["start"] = Now;
                WriteFile(path, setting.ToString());
            }

            long start = setting["start"].AsLong;
            long length = Math.Max(1, setting["length"].AsLong);
            int first = Math.Max(1, setting["season"].AsInt);
            long passed = Math.Max(0, Now - start);
            long done = passed / length;
            return new KeyValuePair<int, long>(first + (int)done, start + (done + 1) * length - Now);
        }

        public void RankingSeasonInfo(string board, Action<Dictionary<string, object>> callback)
        {
            KeyValuePair<int, long> season = CurrentSeason();
            Dictionary<string, object> dic = Success();
            dic["season"] = season.Key;
            dic["expire_sec"] = season.Value;
            Answer(callback, dic);
        }
        #endregion

        #region Coupon
        /// <summary>Codes come from backend/coupons.json; each can be used once per player.</summary>
        public void CouponCheck(string code, Action<Dictionary<string, object>> callback)
        {
            if (NoPlayer(callback))
            {
                return;
            }

            string wanted = (code ?? "").Trim().ToUpperInvariant();
            JSONNode coupon = ReadSeed("coupons.json")["coupons"].FirstOrDefault(c => c["code"].Value.ToUpperInvariant() == wanted);
            if (coupon == null || wanted.Length == 0)
            {
                Answer(callback, Error("invalid coupon"));
                return;
            }

            string path = PlayerFile("coupons.json");
            JSONNode used = ReadJson(path, () => new JSONArray());
            if (used.Any(u => u.Value == wanted))
            {
                Answer(callback, Error("coupon already used"));
                return;
            }

            used.Add(wanted);
            WriteFile(path, used.ToString());

            Dictionary<string, object> dic = Success();
            dic["item_code"] = coupon["item_code"].Value;
            dic["item_count"] = coupon["item_count"].AsInt;
            Answer(callback, dic);
        }
        #endregion

        #region Forum
        private static IEnumerable<JSONNode> Threads()
        {
            return ReadSeed("forum.json")["threads"];
        }

        /// <summary>The newest threads of the language with the label, at most limit of them.</summary>
        public void ForumThread(string language, string label, short limit, Action<Dictionary<string, object>> callback)
        {
            JSONArray thread = new JSONArray();
            foreach (JSONNode t in Threads()
                .Where(t => t["language"].Value == language && t["label"].Value == label)
                .OrderByDescending(t => t["id"].AsLong)
                .Take(Math.Max(0, (int)limit)))
            {
                thread.Add(t);
            }

            Dictionary<string, object> dic = Success();
            dic["thread"] = thread;
            Answer(callback, dic);
        }

        private void Open(string page, string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                url = ReadSeed("forum.json")[page + "_url"].Value + "?uuid=" + Uri.EscapeDataString(uuid);
            }
            // Only logs the address; the real plugin opens the page for the player.
            Debug.Log("PlayNANOO: would open " + url);
        }

        public void OpenHelp()
        {
            Open("help", null);
        }

        public void OpenForum()
        {
            Open("forum", null);
        }

        public void OpenScreenshot()
        {
            Open("screenshot", null);
        }

        public void OpenForumView(string url)
        {
            Open("forum", url);
        }
        #endregion

        #region Block and Receipt
        /// <summary>Records the report in backend/reports.json.</summary>
        public void UserBlock(string blockedUuid, string blockedNickname, string reason, Action<Dictionary<string, object>> callback)
        {
            string path = Path.Combine(Root, "reports.json");
            JSONNode reports = ReadJson(path, () => new JSONArray());
            JSONObject report = new JSONObject();
            report["reporter"] = uuid;
            report["uuid"] = blockedUuid;
            report["nickname"] = blockedNickname;
            report["reason"] = reason;
            report["time"] = Now;
            reports.Add(report);
            // The report goes to a local file here rather than to the server.
            WriteFile(path, reports.ToString());
            Answer(callback, Success());
        }

        /// <summary>No store pays here, so no receipt is ever valid.</summary>
        public void ReceiptVerification(string productId, string receipt, string signature, string currency, double price, Action<Dictionary<string, object>> callback)
        {
            Answer(callback, Error("receipt refused: no store pays here"));
        }
        #endregion
    }
}
