// Stands in for the app's PHP web API server: a plain stand-in so the app's code runs (rules in ../shared/API.md).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
	public class Server
	{
		const string DateFormat = "yyyy-MM-dd HH:mm:ss";
		static readonly JObject[] None = new JObject[0];
		readonly int port;
		readonly string dataFile;
		readonly object sync = new object();
		readonly Dictionary<string, Func<NameValueCollection, IEnumerable<JObject>>> handlers;
		HttpListener listener;
		JObject data;
		string lastSms;

		/// <summary>
		/// dataFile: the seed, stubs/ApiServer/data.json beside the assembly unless another is given.
		/// </summary>
		public Server(int port, string dataFile = null)
		{
			this.port = port;
			this.dataFile = dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json");
			handlers = new Dictionary<string, Func<NameValueCollection, IEnumerable<JObject>>>
			{
				["ControlHome"] = f => new[] { Show((JObject)data["Home"]) },
				["HomeBanner"] = f => Items(data["Banners"]).Select(b => Show(b)),
				["ActivityInfo"] = f => Items(data["Events"]).Select(e => Show(e)),
				["GameInfo"] = GameInfo,
				["GameClass"] = f => Items(data["GameClasses"]).Select(c => Show(c)),
				["GameServer"] = GameServer,
				["IsRegister"] = IsRegister,
				["Register"] = Register,
				["SMS"] = Sms,
				["ReSMS"] = ReSms,
				["ForgetPwd"] = ForgetPwd,
				["FixPwd"] = FixPwd,
				["Authenticate"] = f => One("State", S(ById(f), "Verified") == "1" ? "1" : "0"),
				["FixPhone"] = FixPhone,
				["NewGift"] = NewGift,
				["DumplingList"] = f => Items(Gift(F(f, "GiftID"))?["DumplingList"]).Select(o => Show(o)),
				["GetGift"] = GetGift,
				["NewMission"] = NewMission,
				["MissionKeep"] = MissionKeep,
				["NewGetMission"] = NewGetMission,
				["SelectAccount"] = SelectAccount,
				["TurnPoint"] = TurnPoint,
				["QueryPoint"] = f => Items(ById(f)?["Transfers"]).Select(t => Show(t)),
				["EveryDay"] = EveryDay,
				["PlayerService"] = PlayerService,
				["QueryPlayerService"] = f => Items(data["Reports"]).Where(r => S(r, "Name") == F(f, "ID")).Select(r => Show(r, "Name", "DeviceID", "Email", "Phone")),
				["Bid"] = Bid,
				["QueryBid"] = f => Items(data["Bids"]).OrderByDescending(b => N(b, "DragonDiamond")).Select(b => Show(b)),
				["LottoChoose"] = LottoChoose,
				["QueryLotto"] = QueryLotto,
			};
		}

		public string BaseUrl
		{
			get { return "http://127.0.0.1:" + port + "/lorletix/"; }
		}

		public string LastSms
		{
			get { lock (sync) return lastSms; }
		}

		public void Start()
		{
			lock (sync)
			{
				data = JObject.Parse(File.ReadAllText(dataFile));
				lastSms = null;
				listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				listener.Start();
				HttpListener l = listener;
				new Thread(() => Loop(l)) { IsBackground = true }.Start();
			}
		}

		public void Stop()
		{
			HttpListener l;
			lock (sync)
			{
				l = listener;
				listener = null;
			}
			if (l != null)
			{
				l.Stop();
				l.Close();
			}
		}

		void Loop(HttpListener l)
		{
			while (true)
			{
				HttpListenerContext c;
				try
				{
					c = l.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Handle(c));
			}
		}

		void Handle(HttpListenerContext c)
		{
			HttpListenerResponse res = c.Response;
			try
			{
				string path = c.Request.Url.AbsolutePath;
				string name = path.StartsWith("/lorletix/") ? path.Substring(10) : null;
				string img = name != null && name.StartsWith("img/") ? Path.Combine(AppContext.BaseDirectory, "img", Path.GetFileName(name)) : null;
				Func<NameValueCollection, IEnumerable<JObject>> handler = null;
				if (img != null && name == "img/" + Path.GetFileName(name) && File.Exists(img))
				{
					Write(res, "image/png", File.ReadAllBytes(img));
				}
				else if (name != null && name.EndsWith(".php") && handlers.TryGetValue(name.Substring(0, name.Length - 4), out handler))
				{
					NameValueCollection form = HttpUtility.ParseQueryString(c.Request.Url.Query, Encoding.UTF8);
					if (c.Request.HasEntityBody)
					{
						using (StreamReader r = new StreamReader(c.Request.InputStream, Encoding.UTF8))
						{
							form.Add(HttpUtility.ParseQueryString(r.ReadToEnd(), Encoding.UTF8));
						}
					}
					string json;
					lock (sync)
					{
						json = new JArray(handler(form).ToArray()).ToString(Formatting.None);
					}
					Write(res, "application/json; charset=utf-8", new UTF8Encoding(false).GetBytes(json));
				}
				else
				{
					res.StatusCode = 404;
				}
			}
			catch (Exception)
			{
				res.StatusCode = 500;
			}
			finally
			{
				try
				{
					res.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		static void Write(HttpListenerResponse res, string type, byte[] body)
		{
			res.ContentType = type;
			res.ContentLength64 = body.Length;
			res.OutputStream.Write(body, 0, body.Length);
		}

		// Helpers over the state: every record is a JObject of strings, lists are JArrays.

		static string F(NameValueCollection f, string key)
		{
			return f[key] ?? "";
		}

		static string S(JToken o, string key)
		{
			return (string)o?[key];
		}

		static int N(JToken o, string key)
		{
			int n;
			return int.TryParse(S(o, key), out n) ? n : 0;
		}

		static void Set(JObject o, string key, int value)
		{
			o[key] = value.ToString(CultureInfo.InvariantCulture);
		}

		static DateTime Date(string s)
		{
			DateTime d;
			return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : DateTime.MinValue;
		}

		static string Now()
		{
			return DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture);
		}

		static string Digits()
		{
			return Random.Shared.Next(100000, 1000000).ToString(CultureInfo.InvariantCulture);
		}

		static string Token()
		{
			return Guid.NewGuid().ToString("N");
		}

		static IEnumerable<JObject> Items(JToken list)
		{
			return list is JArray a ? a.Cast<JObject>() : None;
		}

		static JArray Arr(JObject o, string key)
		{
			if (!(o[key] is JArray))
			{
				o[key] = new JArray();
			}
			return (JArray)o[key];
		}

		static JObject With(JObject o, params string[] kv)
		{
			for (int i = 0; i < kv.Length; i += 2)
			{
				if (kv[i + 1] != null)
				{
					o[kv[i]] = kv[i + 1];
				}
			}
			return o;
		}

		static JObject O(params string[] kv)
		{
			return With(new JObject(), kv);
		}

		static JObject[] One(params string[] kv)
		{
			return new[] { O(kv) };
		}

		// A copy of the record's string fields for an answer, image paths as full addresses.
		JObject Show(JObject o, params string[] skip)
		{
			JObject r = new JObject();
			foreach (JProperty p in o.Properties())
			{
				if (p.Value.Type == JTokenType.String && !skip.Contains(p.Name))
				{
					string v = (string)p.Value;
					r[p.Name] = v.StartsWith("img/") ? BaseUrl + v : v;
				}
			}
			return r;
		}

		JObject ById(NameValueCollection f)
		{
			return Items(data["Members"]).FirstOrDefault(m => S(m, "ID") == F(f, "ID"));
		}

		JObject ByPhone(string phone)
		{
			return Items(data["Members"]).FirstOrDefault(m => S(m, "Phone") == phone);
		}

		JObject Gift(string id)
		{
			return ((JObject)data["GiftLists"]).Properties().SelectMany(p => Items(p.Value)).FirstOrDefault(g => S(g, "GiftId") == id);
		}

		JObject Mission(string id)
		{
			return ((JObject)data["MissionLists"]).Properties().SelectMany(p => Items(p.Value)).FirstOrDefault(m => S(m, "MissionId") == id);
		}

		static JObject Info(JObject m)
		{
			return O("State", "1", "ID", S(m, "ID"), "Name", S(m, "Name"), "Phone", S(m, "Phone"), "Point", S(m, "Point"), "DragonDiamond", S(m, "DragonDiamond"), "DumplingPoint", S(m, "DumplingPoint"));
		}

		void SendSms(string phone, string text)
		{
			Console.WriteLine("SMS to " + phone + ": " + text);
			lastSms = text;
		}

		// A new pending code for the member, bound to a new session; returns the session.
		string SendCode(JObject m)
		{
			m["SmsCode"] = Digits();
			m["SessionID"] = Token();
			SendSms(S(m, "Phone"), "行動龍驗證碼：" + S(m, "SmsCode"));
			return S(m, "SessionID");
		}

		// Handlers, one per endpoint.

		IEnumerable<JObject> GameInfo(NameValueCollection f)
		{
			IEnumerable<JObject> games = Items(data["Games"]);
			if (F(f, "Type") == "Count")
			{
				games = games.OrderByDescending(g => N(g, "DownloadCount"));
			}
			else if (F(f, "Type") == "Time")
			{
				games = games.OrderByDescending(g => Date(S(g, "OnTime")));
			}
			return games.Select(g => Show(g));
		}

		IEnumerable<JObject> GameServer(NameValueCollection f)
		{
			JObject c = Items(data["GameClasses"]).FirstOrDefault(x => S(x, "GameClassId") == F(f, "GameListId"));
			return Items(c?["Servers"]).Select(s =>
			{
				JObject r = Show(s);
				r["Ratio"] = s["Ratio"].DeepClone();
				return r;
			});
		}

		IEnumerable<JObject> IsRegister(NameValueCollection f)
		{
			JObject m = ByPhone(F(f, "Phone"));
			return m == null ? One("State", "0") : new[] { Info(m) };
		}

		IEnumerable<JObject> Register(NameValueCollection f)
		{
			string phone = F(f, "Phone");
			JObject m = ByPhone(phone);
			if (F(f, "Name") != "")
			{
				if (m != null)
				{
					return One("State", "2");
				}
				int id = Items(data["Members"]).Select(x => N(x, "ID")).DefaultIfEmpty(0).Max() + 1;
				m = O("ID", id.ToString(CultureInfo.InvariantCulture), "Phone", phone, "Password", F(f, "Password"), "Name", F(f, "Name"), "Point", "0", "DragonDiamond", "0", "DumplingPoint", "0", "Verified", "0", "DeviceID", F(f, "DeviceID"), "Plat", F(f, "Plat"));
				((JArray)data["Members"]).Add(m);
				return One("State", "1", "SMScode", "0", "Phone", phone, "SessionID", SendCode(m));
			}
			if (m == null)
			{
				return One("State", "3");
			}
			if (S(m, "Password") != F(f, "Password"))
			{
				return One("State", "0");
			}
			if (S(m, "Verified") != "1")
			{
				return One("State", "1", "SMScode", "0", "Phone", phone, "SessionID", SendCode(m));
			}
			m["SessionID"] = Token();
			return new[] { With(Info(m), "SMScode", "1", "SessionID", S(m, "SessionID")) };
		}

		IEnumerable<JObject> Sms(NameValueCollection f)
		{
			JObject m = ByPhone(F(f, "Phone"));
			if (m == null || S(m, "SmsCode") == null || S(m, "SmsCode") != F(f, "SMSCode") || S(m, "SessionID") != F(f, "SessionID"))
			{
				return One("State", "0");
			}
			m.Remove("SmsCode");
			m["Verified"] = "1";
			m["SessionID"] = Token();
			return new[] { With(Info(m), "SessionID", S(m, "SessionID")) };
		}

		IEnumerable<JObject> ReSms(NameValueCollection f)
		{
			JObject m = ByPhone(F(f, "Phone"));
			return m == null ? One("State", "0", "Msg", "查無此手機號碼") : One("State", "1", "Msg", "驗證碼已發送", "SessionID", SendCode(m));
		}

		IEnumerable<JObject> ForgetPwd(NameValueCollection f)
		{
			JObject m = ByPhone(F(f, "Phone"));
			if (m == null)
			{
				return One("State", "0", "Msg", "查無此手機號碼");
			}
			m["Password"] = Digits();
			SendSms(S(m, "Phone"), "行動龍新密碼：" + S(m, "Password"));
			return One("State", "1", "Msg", "新密碼已發送");
		}

		IEnumerable<JObject> FixPwd(NameValueCollection f)
		{
			JObject m = ByPhone(F(f, "Phone"));
			if (m == null || S(m, "Password") != F(f, "OldPwd"))
			{
				return One("State", "0");
			}
			m["Password"] = F(f, "NewPwd");
			return One("State", "1");
		}

		IEnumerable<JObject> FixPhone(NameValueCollection f)
		{
			JObject m = ByPhone(F(f, "OldPhone"));
			string phone = F(f, "NewPhone");
			if (m == null)
			{
				return One("State", "0", "Msg", "查無此手機號碼");
			}
			if (S(m, "Password") != F(f, "Pwd"))
			{
				return One("State", "0", "Msg", "密碼錯誤");
			}
			if (phone == "" || ByPhone(phone) != null)
			{
				return One("State", "0", "Msg", "新手機號碼已被使用");
			}
			m["Phone"] = phone;
			m["Verified"] = "0";
			m.Remove("SmsCode");
			return One("State", "1");
		}

		JObject ShowGift(JObject g)
		{
			return Show(g, "StartTime", "GiftPoint", "BonusDumpling");
		}

		IEnumerable<JObject> NewGift(NameValueCollection f)
		{
			if (F(f, "Type") == "3")
			{
				return Items(ById(f)?["Claims"]).Where(c => Gift(S(c, "GiftId")) != null).Select(c => With(ShowGift(Gift(S(c, "GiftId"))), "FinishDate", S(c, "FinishDate")));
			}
			return Items(data["GiftLists"][F(f, "Type")]).Select(g => With(ShowGift(g), "LastCount", Items(g["Codes"]).Count().ToString(CultureInfo.InvariantCulture)));
		}

		IEnumerable<JObject> GetGift(NameValueCollection f)
		{
			JObject m = ById(f);
			JObject g = Gift(F(f, "GiftId"));
			if (m == null || g == null)
			{
				return One("State", "0");
			}
			string id = S(g, "GiftId");
			JObject claim = Items(m["Claims"]).FirstOrDefault(c => S(c, "GiftId") == id);
			bool point = g["GiftPoint"] != null;
			if (F(f, "QueryCode") == "1" || (claim != null && !point))
			{
				return claim == null ? One("State", "0") : One("State", "2", "GiftInfo", S(g, "Name"), "Gift", S(claim, "Code"));
			}
			if (Date(S(g, "StartTime")) > DateTime.Now)
			{
				return One("State", "5");
			}
			int need = N(g, "GiftNeedDiamond"), diamonds = N(m, "DragonDiamond");
			if (point)
			{
				if (claim != null)
				{
					return One("State", "4", "GiftInfo", S(g, "Name"), "Gift", S(claim, "Code"));
				}
				int fromPoints = Math.Max(0, need - diamonds);
				if (fromPoints > N(m, "Point"))
				{
					return One("State", "3");
				}
				Set(m, "DragonDiamond", diamonds - (need - fromPoints));
				Set(m, "Point", N(m, "Point") - fromPoints);
				Claim(m, id, S(g, "GiftPoint"));
				return One("State", "4", "GiftName", S(g, "Name"), "GiftCode", S(g, "GiftPoint"));
			}
			if (g["DumplingList"] is JArray options)
			{
				int k;
				if (!int.TryParse(F(f, "DumplingType"), out k))
				{
					k = 1;
				}
				if (k < 1 || k > options.Count)
				{
					return One("State", "0");
				}
				JObject option = (JObject)options[k - 1];
				if (N(m, "DumplingPoint") < N(option, "NeedDumpling"))
				{
					return One("State", "6");
				}
				Set(m, "DumplingPoint", N(m, "DumplingPoint") - N(option, "NeedDumpling"));
				string code = Token().Substring(0, 10).ToUpperInvariant();
				Claim(m, id, code);
				return One("State", "1", "GiftName", S(option, "GiftName") + "x" + S(option, "GiftCount"), "GiftCode", code, "DumplingPoint", "0");
			}
			if (diamonds < need)
			{
				return One("State", "3");
			}
			JArray codes = g["Codes"] as JArray;
			if (codes == null || codes.Count == 0)
			{
				return One("State", "0");
			}
			string gift = (string)codes[0];
			codes.RemoveAt(0);
			Set(m, "DragonDiamond", diamonds - need);
			Set(m, "DumplingPoint", N(m, "DumplingPoint") + N(g, "BonusDumpling"));
			Claim(m, id, gift);
			return One("State", "1", "GiftName", S(g, "Name"), "GiftCode", gift, "DumplingPoint", N(g, "BonusDumpling").ToString(CultureInfo.InvariantCulture));
		}

		static void Claim(JObject m, string giftId, string code)
		{
			Arr(m, "Claims").Add(O("GiftId", giftId, "Code", code, "FinishDate", Now()));
		}

		IEnumerable<JObject> NewMission(NameValueCollection f)
		{
			HashSet<string> kept = new HashSet<string>(Items(ById(f)?["Keeps"]).Select(k => S(k, "MissionId")));
			return Items(data["MissionLists"][F(f, "Type")]).Select(x => With(Show(x), "MissionKeep", kept.Contains(S(x, "MissionId")) ? "1" : "0"));
		}

		IEnumerable<JObject> MissionKeep(NameValueCollection f)
		{
			JObject m = ById(f);
			if (m == null)
			{
				return One("State", "0");
			}
			if (!Items(m["Keeps"]).Any(k => S(k, "MissionId") == F(f, "MissionId")))
			{
				Arr(m, "Keeps").Add(O("MissionId", F(f, "MissionId")));
			}
			return One("State", "1");
		}

		IEnumerable<JObject> NewGetMission(NameValueCollection f)
		{
			JObject m = ById(f);
			JObject x = Mission(F(f, "MissionId"));
			if (m == null || x == null)
			{
				return One("State", "0");
			}
			string id = S(x, "MissionId");
			JObject done = Items(m["MissionClaims"]).FirstOrDefault(c => S(c, "MissionId") == id);
			if (x["Codes"] is JArray codes)
			{
				if (done != null)
				{
					return One("State", "2", "MissionInfo", S(x, "LittleName"), "MissionGift", S(done, "Code"));
				}
				if (codes.Count == 0)
				{
					return One("State", "0");
				}
				string code = (string)codes[0];
				codes.RemoveAt(0);
				Arr(m, "MissionClaims").Add(O("MissionId", id, "Code", code));
				return One("State", "1", "GiftName", S(x, "LittleName"), "GiftCode", code);
			}
			if (done != null)
			{
				return One("State", "3", "MissionInfo", S(x, "LittleName"), "MissionGift", S(done, "Code"));
			}
			Set(m, "DragonDiamond", N(m, "DragonDiamond") + N(x, "DragonDiamond"));
			Arr(m, "MissionClaims").Add(O("MissionId", id, "Code", S(x, "DragonDiamond")));
			return One("State", "3", "GiftName", S(x, "LittleName"), "GiftCode", S(x, "DragonDiamond"));
		}

		IEnumerable<JObject> SelectAccount(NameValueCollection f)
		{
			return Items(ByPhone(F(f, "Phone"))?["Accounts"]).Where(a => S(a, "GameClassID") == F(f, "GameClassID") && S(a, "ServerID") == F(f, "ServerID")).Select(a => Show(a, "GameClassID", "ServerID"));
		}

		IEnumerable<JObject> TurnPoint(NameValueCollection f)
		{
			JObject m = ById(f);
			int p;
			if (m == null)
			{
				return One("State", "0", "Msg", "查無此會員");
			}
			if (!int.TryParse(F(f, "point"), out p) || p <= 0 || p > N(m, "Point"))
			{
				return One("State", "0", "Msg", "點數不足");
			}
			Set(m, "Point", N(m, "Point") - p);
			JObject c = Items(data["GameClasses"]).FirstOrDefault(x => S(x, "GameClassId") == F(f, "gametype"));
			Arr(m, "Transfers").Add(O("ToGameName", S(c, "GameClassName") ?? "", "Point", p.ToString(CultureInfo.InvariantCulture), "TIME", Now()));
			return One("State", "1", "Msg", "轉點成功");
		}

		IEnumerable<JObject> EveryDay(NameValueCollection f)
		{
			JObject m = ById(f);
			string today = DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
			if (m == null)
			{
				return One("State", "0");
			}
			if (S(m, "LastEveryDay") == today)
			{
				return One("State", "2");
			}
			m["LastEveryDay"] = today;
			Set(m, "DragonDiamond", N(m, "DragonDiamond") + N(data, "EveryDayDiamond"));
			return One("State", "1", "Point", S(data, "EveryDayDiamond"));
		}

		IEnumerable<JObject> PlayerService(NameValueCollection f)
		{
			if (F(f, "ProblemInfo").Trim() == "")
			{
				return One("State", "0");
			}
			JObject r = O("Answer", "", "ProblemDate", Now());
			foreach (string k in new[] { "DeviceID", "Name", "Email", "Phone", "GameClassName", "GameServerName", "ProblemClass", "ProblemInfo" })
			{
				r[k] = F(f, k);
			}
			((JArray)data["Reports"]).Add(r);
			return One("State", "1");
		}

		IEnumerable<JObject> Bid(NameValueCollection f)
		{
			JObject m = ById(f);
			int d;
			if (m == null)
			{
				return One("State", "0", "Msg", "查無此會員");
			}
			if (!int.TryParse(F(f, "NeedDiamond"), out d) || d <= 0 || d > N(m, "DragonDiamond"))
			{
				return One("State", "0", "Msg", "龍鑽不足");
			}
			Set(m, "DragonDiamond", N(m, "DragonDiamond") - d);
			((JArray)data["Bids"]).Add(O("MemberID", S(m, "ID"), "DragonDiamond", d.ToString(CultureInfo.InvariantCulture), "LastDate", Now()));
			return One("State", "1", "Msg", "投標成功");
		}

		IEnumerable<JObject> LottoChoose(NameValueCollection f)
		{
			JObject m = ById(f);
			string[] numbers = Enumerable.Range(1, 6).Select(i => F(f, "Number" + i).Trim()).ToArray();
			if (numbers.Contains(""))
			{
				return One("State", "0", "Msg", "請選滿六個號碼");
			}
			if (m == null)
			{
				return One("State", "0", "Msg", "查無此會員");
			}
			string pay = N(m, "DragonDiamond") > 0 ? "DragonDiamond" : N(m, "Point") > 0 ? "Point" : null;
			if (pay == null)
			{
				return One("State", "0", "Msg", "龍鑽及點數不足");
			}
			Set(m, pay, N(m, pay) - 1);
			JObject t = O("State", "1", "Msg", "未開獎");
			for (int i = 0; i < 6; i++)
			{
				t["Number" + (i + 1)] = numbers[i];
			}
			t["BuyDate"] = Now();
			Arr(m, "Tickets").Add(t);
			return One("State", "1", "Msg", "投注成功");
		}

		IEnumerable<JObject> QueryLotto(NameValueCollection f)
		{
			JObject[] tickets = Items(ById(f)?["Tickets"]).Select(t => Show(t)).ToArray();
			return tickets.Length > 0 ? tickets : One("State", "0", "Msg", "尚無投注記錄");
		}
	}
}
