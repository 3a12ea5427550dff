// Game server stand-in (not the real server): answers the client's commands from in-memory state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public class StandInServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly object gate = new object();
        private readonly JsonObject player;
        private readonly JsonObject settings;
        private readonly JsonArray packageList;
        private readonly JsonArray events;
        private readonly JsonArray lang;
        private readonly Dictionary<int, JsonObject> packages = new Dictionary<int, JsonObject>();
        private readonly Dictionary<int, int> items = new Dictionary<int, int>();
        private Thread loop;
        private bool disposed;

        public StandInServer(int port, string dataPath)
        {
            JsonObject data = JsonNode.Parse(File.ReadAllText(dataPath)).AsObject();
            player = data["player"].AsObject();
            settings = data["settings"].AsObject();
            packageList = data["packages"].AsArray();
            events = data["events"].AsArray();
            lang = data["lang"].AsArray();
            foreach (JsonNode package in packageList)
            {
                packages[(int)package["sp_idx"]] = package.AsObject();
            }
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            loop = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
            loop.Start();
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            if (listener.IsListening)
            {
                listener.Stop();
            }
            listener.Close();
            if (loop != null)
            {
                loop.Join(2000);
            }
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // the listener was stopped
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.WriteLine("request failed: " + e.Message);
                    context.Response.Abort();
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string command = context.Request.Url.AbsolutePath.Trim('/');
            string text;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                text = reader.ReadToEnd();
            }
            JsonObject body = null;
            if (context.Request.HttpMethod == "POST")
            {
                try
                {
                    body = text.Trim().Length == 0 ? new JsonObject() : JsonNode.Parse(text) as JsonObject;
                }
                catch (JsonException)
                {
                    body = null;
                }
            }
            JsonObject reply;
            string detail = "";
            lock (gate)
            {
                reply = body == null ? Error(1) : Handle(command, body, ref detail);
            }
            Console.WriteLine(command + detail + " -> " + (int)reply["result"]);
            byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString());
            context.Response.StatusCode = 200;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private JsonObject Handle(string command, JsonObject body, ref string detail)
        {
            switch (command)
            {
                case "login":
                    return Login();
                case "buy_package":
                    return BuyPackage(body, ref detail);
                case "event_spin":
                    return EventSpin(body, ref detail);
                case "exchange_coupon":
                    return ExchangeCoupon(body, ref detail);
                case "set_user_extra_info":
                    return SetUserExtraInfo(body, ref detail);
                default:
                    return Error(1);
            }
        }

        private JsonObject Login()
        {
            JsonArray eventList = new JsonArray();
            foreach (JsonNode e in events)
            {
                JsonObject info = new JsonObject
                {
                    ["start_time"] = e["start_time"].DeepClone(),
                    ["end_time"] = e["end_time"].DeepClone(),
                    ["free_coin"] = Get("free_coin"),
                    ["user_spin_count"] = Get("user_spin_count"),
                    ["user_coupon"] = Get("user_coupon"),
                    ["user_tier"] = Get("user_tier"),
                    ["sale_info"] = e["sale_info"].DeepClone(),
                    ["spin_info"] = e["spin_info"].DeepClone(),
                    ["store_info"] = e["store_info"].DeepClone()
                };
                eventList.Add(new JsonObject { ["event_idx"] = e["event_idx"].DeepClone(), ["event_info"] = info });
            }
            JsonObject login = new JsonObject
            {
                ["myinfo"] = MyInfo(),
                ["user_coupon"] = Get("user_coupon"),
                ["user_extra_info"] = player["user_extra_info"].DeepClone(),
                ["package"] = packageList.DeepClone(),
                ["event"] = eventList,
                ["lang"] = lang.DeepClone(),
                ["daily_bonus_level_noti_min_day"] = settings["daily_bonus_level_noti_min_day"].DeepClone()
            };
            return Ok("m_LOGIN", login);
        }

        private JsonObject BuyPackage(JsonObject body, ref string detail)
        {
            if (!TryInt(body, "lid", out int lid))
            {
                return Error(1);
            }
            detail = " lid=" + lid;
            if (!packages.TryGetValue(lid, out JsonObject package))
            {
                return Error(2);
            }
            // A package is granted only for a purchase that carries the store's receipt.
            if (!(body["receipt"] is JsonValue receipt && receipt.TryGetValue(out string r) && r.Length > 0))
            {
                return Error(6);
            }
            foreach (JsonNode item in package["list"].AsArray())
            {
                AddItem((int)item["r_idx"], (int)item["r_cnt"]);
            }
            Set("pay_cnt", Get("pay_cnt") + 1);
            JsonObject cohort = settings["cohort_sale"].AsObject();
            long endTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + (long)cohort["duration"];
            JsonObject buy = new JsonObject
            {
                ["myinfo"] = MyInfo(),
                ["cs"] = new JsonObject { ["sp_idx"] = cohort["sp_idx"].DeepClone(), ["end_time"] = endTime },
                ["item"] = package["list"].DeepClone(),
                ["user_coupon"] = Get("user_coupon")
            };
            return Ok("m_BUY_PACKAGE", buy);
        }

        private JsonObject EventSpin(JsonObject body, ref string detail)
        {
            string isFree = body["is_free"] is JsonValue value && value.TryGetValue(out string s) ? s : null;
            if (isFree != "y" && isFree != "n")
            {
                return Error(1);
            }
            detail = " is_free=" + isFree;
            JsonObject current = CurrentEvent();
            if (current == null)
            {
                return Error(5);
            }
            if (isFree == "y")
            {
                if (Get("free_coin") <= 0)
                {
                    return Error(5);
                }
                Set("free_coin", Get("free_coin") - 1);
            }
            else
            {
                if (Get("coin") < 3)
                {
                    return Error(3);
                }
                Set("coin", Get("coin") - 3);
            }
            JsonArray slots = current["spin_info"].AsArray();
            JsonNode slot = slots[Random.Shared.Next(slots.Count)];
            Set("user_coupon", Get("user_coupon") + (int)slot["amount"]);
            Set("user_spin_count", Get("user_spin_count") + 1);
            JsonObject spin = new JsonObject
            {
                ["spin_reward"] = new JsonObject { ["spin_no"] = (int)slot["spin_no"], ["amount"] = (int)slot["amount"] },
                ["myinfo"] = MyInfo(),
                ["user_coupon"] = Get("user_coupon"),
                ["user_spin_count"] = Get("user_spin_count"),
                ["free_coin"] = Get("free_coin")
            };
            return Ok("m_EVENT_SPIN", spin);
        }

        private JsonObject ExchangeCoupon(JsonObject body, ref string detail)
        {
            if (!TryInt(body, "sid", out int sid))
            {
                return Error(1);
            }
            detail = " sid=" + sid;
            JsonObject current = CurrentEvent();
            if (current == null)
            {
                return Error(5);
            }
            JsonNode slot = null;
            foreach (JsonNode s in current["store_info"].AsArray())
            {
                if ((int)s["sid"] == sid)
                {
                    slot = s;
                }
            }
            if (slot == null)
            {
                return Error(2);
            }
            int priceCoin = (int)slot["price_coin"];
            int priceCoupon = (int)slot["price_coupon"];
            if (Get("coin") < priceCoin)
            {
                return Error(3);
            }
            if (Get("user_coupon") < priceCoupon)
            {
                return Error(4);
            }
            Set("coin", Get("coin") - priceCoin);
            Set("user_coupon", Get("user_coupon") - priceCoupon);
            JsonArray rewards = new JsonArray();
            for (int n = 1; n <= 3; n++)
            {
                int iid = (int)slot["iid_" + n];
                int count = (int)slot["amount_" + n];
                if (iid > 0)
                {
                    AddItem(iid, count);
                    rewards.Add(new JsonObject { ["iid"] = iid, ["count"] = count });
                }
            }
            JsonObject exchange = new JsonObject
            {
                ["reward_info"] = rewards,
                ["myinfo"] = MyInfo(),
                ["user_coupon"] = Get("user_coupon")
            };
            return Ok("m_EVENT_EXCHANGE_COUPON", exchange);
        }

        private JsonObject SetUserExtraInfo(JsonObject body, ref string detail)
        {
            string key = body["key"] is JsonValue k && k.TryGetValue(out string s) ? s : null;
            if (string.IsNullOrEmpty(key) || !TryInt(body, "value", out int value))
            {
                return Error(1);
            }
            detail = " " + key + "=" + value;
            player["user_extra_info"][key] = value;
            return new JsonObject { ["result"] = 0 };
        }

        private JsonObject CurrentEvent()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            foreach (JsonNode e in events)
            {
                if ((long)e["start_time"] <= now && now <= (long)e["end_time"])
                {
                    return e.AsObject();
                }
            }
            return null;
        }

        private void AddItem(int id, int count)
        {
            if (id == 1)
            {
                Set("coin", Get("coin") + count);
            }
            else if (id == 16)
            {
                Set("user_coupon", Get("user_coupon") + count);
            }
            else
            {
                items.TryGetValue(id, out int held);
                items[id] = held + count;
            }
        }

        private JsonObject MyInfo()
        {
            return new JsonObject { ["coin"] = Get("coin"), ["pay_cnt"] = Get("pay_cnt") };
        }

        private int Get(string key)
        {
            return (int)player[key];
        }

        private void Set(string key, int value)
        {
            player[key] = value;
        }

        private static bool TryInt(JsonObject body, string key, out int value)
        {
            value = 0;
            return body[key] is JsonValue v && v.TryGetValue(out value);
        }

        private static JsonObject Ok(string key, JsonObject data)
        {
            return new JsonObject { ["result"] = 0, [key] = data };
        }

        private static JsonObject Error(int result)
        {
            return new JsonObject { ["result"] = result };
        }
    }
}
