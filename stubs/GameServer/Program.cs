// Stand-in for the game server: HTTP on 127.0.0.1 answering DB_Manager (POST, JSON in the shapes DB_Base builds and reads).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

public static class GameServerRoutes
{
	public const string RegisterDevice = "/api/registerdevice";       // – → _FilterRegDeviceKey
	public const string CreateUser = "/api/createuser";               // RequestCreateUserFrom → _FilterRegCreateUser
	public const string UserData = "/api/userdata";                   // – → _FilterUserData (+ _FilterMasterData)
	public const string BuyPart = "/api/buypart";                     // buyPartFrom → _buyPartResponse
	public const string SetPart = "/api/setpart";                     // setPartFrom → _setPartResponse
	public const string ChangeName = "/api/changename";               // changeNameFrom → _changeNameResponse
	public const string ChangeIcon = "/api/changeicon";               // changeIconFrom → _changeIconResponse
	public const string NoticeIdList = "/api/noticeidlist";           // noticeIdFrom → _noticeIdResponse
	public const string RegisterAccount = "/api/registeraccount";     // registerAccountFrom → _registerAccountResponse
	public const string TransferGameData = "/api/transfergamedata";   // transferGameDataFrom → _transferdataResponse
	public const string ChangePass = "/api/changepass";               // changePassFrom → _changePassResponse
	public const string BeginQuest = "/api/beginquest";               // QuestIDFrom → _QuestBeginResponse
	public const string MissionUpdateQuest = "/api/missionupdatequest"; // missionProgressFrom → _MissionProgressResponse
	public const string EndQuest = "/api/endquest";                   // EndQuestFrom → _EndQuestResponse
	public const string ReturnGarageQuest = "/api/returngaragequest"; // ToGarageQuestFrom → _ToGarageQuestResponse
	public const string MultiQuest = "/api/multiquest";               // MultiQuestIDFrom → _MultiQuestResponse
	public const string EndMultiQuest = "/api/endmultiquest";         // MultiQuestEndFrom → _EndMultiQuestResponse
	public const string PurchaseValidate = "/api/purchasevalidate";   // PurchaseValidateFrom → PendingValidationResult

	public static readonly string[] All = { RegisterDevice, CreateUser, UserData, BuyPart, SetPart,
		ChangeName, ChangeIcon, NoticeIdList, RegisterAccount, TransferGameData, ChangePass, BeginQuest, MissionUpdateQuest,
		EndQuest, ReturnGarageQuest, MultiQuest, EndMultiQuest, PurchaseValidate };
}

static class Program
{
	static int Main(string[] args)
	{
		if (args.Length < 1 || !int.TryParse(args[0], out int port))
		{
			Console.Error.WriteLine("usage: GameServer PORT [--state FILE]");
			return 2;
		}
		int s = Array.IndexOf(args, "--state");
		var host = new GameServerHost(port, s > 0 && s + 1 < args.Length ? args[s + 1] : null);
		host.Start();
		Console.WriteLine("GameServer listening on " + host.Url);
		var quit = new ManualResetEvent(false);
		Console.CancelKeyPress += (o, e) => { e.Cancel = true; quit.Set(); };
		AppDomain.CurrentDomain.ProcessExit += (o, e) => quit.Set();
		quit.WaitOne();
		host.Stop();
		return 0;
	}
}

public class GameServerHost
{
	public class Quest { public int questId, clearCnt, playCnt, missionProgressCnt, missionTargetCnt; }

	public class User
	{
		public int Id, Icon, Credit, Diamond, Exp, Rank, Area, Section, GarageLevel, NextLevelUpCredit, OrderQuestId, MultiQuestId, EventCnt;
		public string EncryptId, DeviceKey, DeviceName, Token = "", Name = "", Mail = "", Password = "";
		public long SingleTrans, MultiTrans;
		public List<int> Parts = new(), Icons = new(), ReadNotices = new();
		public List<string> Orders = new();
		public Dictionary<string, int> Equip = new();
		public List<Quest> Quests = new();
	}

	public class ServerState
	{
		public int NextUserId = 1;
		public long NextTrans = 1000;
		public Dictionary<string, int> Devices = new();
		public List<User> Users = new();
	}

	class Fail : Exception { public readonly int Code; public Fail(int code) { Code = code; } }

	// resultCode → (nextSceneType, Japanese, English); 2 = Store, 3 = Title, 1 = dialog only.
	static readonly Dictionary<int, (int next, string ja, string en)> Errors = new()
	{
		[100] = (2, "新しいバージョンがあります。ストアから更新してください。", "A new version is available. Please update from the store."),
		[101] = (3, "この端末は登録されていません。", "This device is not registered."),
		[102] = (3, "ユーザー情報が一致しません。", "The user does not match this device."),
		[103] = (3, "セッションの有効期限が切れました。", "Your session has expired."),
		[200] = (1, "リクエストが正しくありません。", "Bad request."),
		[201] = (1, "クレジットが足りません。", "Not enough credit."),
		[202] = (1, "その商品はありません。", "No such item."),
		[203] = (1, "すでに所持しています。", "You already own this part."),
		[204] = (1, "ランクが足りません。", "Your rank is too low."),
		[205] = (1, "そのパーツを所持していません。", "You do not own this part."),
		[206] = (1, "ダイヤが足りません。", "Not enough diamonds."),
		[300] = (1, "その名前は使えません。", "That name cannot be used."),
		[301] = (1, "パスワードが違います。", "Wrong password."),
		[302] = (1, "このメールアドレスは使用されています。", "This mail address is already in use."),
		[303] = (1, "アカウントが登録されていません。", "No account is registered."),
		[304] = (1, "メールアドレスかパスワードが違います。", "Wrong mail address or password."),
		[305] = (1, "メールアドレスかパスワードが正しくありません。", "Invalid mail address or password."),
		[306] = (1, "アカウントは登録済みです。", "An account is already registered."),
		[307] = (1, "そのエンブレムは使えません。", "That emblem is locked."),
		[400] = (1, "依頼が見つかりません。", "Unknown quest."),
		[401] = (1, "依頼の通信IDが一致しません。", "The quest session does not match."),
	};

	static readonly string[] EquipKeys = { "drivePartsId", "headPartsId", "bodyPartsId", "armPartsId", "legPartsId", "wepLPartsId", "wepRPartsId" };
	static readonly JsonSerializerOptions StateJson = new() { IncludeFields = true, WriteIndented = true };
	static readonly JsonSerializerOptions OutJson = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	public string Url;
	public ServerState State;
	public Action<string> Log = Console.WriteLine;
	readonly string stateFile;
	readonly JsonObject master;
	readonly DateTime started = DateTime.UtcNow;
	HttpListener listener;
	Thread thread;

	public GameServerHost(int port) : this(port, null) { }

	public GameServerHost(int port, string stateFile)
	{
		Url = "http://127.0.0.1:" + port + "/";
		this.stateFile = stateFile;
		string file = Path.Combine(AppContext.BaseDirectory, "master.json");
		if (!File.Exists(file))
			file = Path.Combine(Path.GetDirectoryName(typeof(GameServerHost).Assembly.Location), "master.json");
		master = JsonNode.Parse(File.ReadAllText(file)).AsObject();
		State = stateFile != null && File.Exists(stateFile)
			? JsonSerializer.Deserialize<ServerState>(File.ReadAllText(stateFile), StateJson) : new ServerState();
	}

	public void Start()
	{
		listener = new HttpListener();
		listener.Prefixes.Add(Url);
		listener.Start();
		thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
		thread.Start();
	}

	public void Stop()
	{
		listener?.Close();
		thread?.Join(2000);
		listener = null;
	}

	void Loop()
	{
		while (true)
		{
			HttpListenerContext c;
			try { c = listener.GetContext(); }
			catch (Exception) { return; }
			try { Serve(c); }
			catch (Exception e) { Log?.Invoke("GameServer: " + e.Message); }
		}
	}

	void Serve(HttpListenerContext c)
	{
		string path = "/" + string.Join("/", c.Request.Url.AbsolutePath.ToLowerInvariant().Split('/', StringSplitOptions.RemoveEmptyEntries));
		string body = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd();
		JsonObject req = null, res;
		string note;
		int status = 200;
		lock (State)
		{
			try
			{
				req = string.IsNullOrWhiteSpace(body) ? new JsonObject() : JsonNode.Parse(body) as JsonObject;
				if (req == null) throw new Fail(200);
				if (!GameServerRoutes.All.Contains(path)) { status = 404; throw new Fail(200); }
				res = Answer(path, req);
				res["resultType"] = 0; res["resultCode"] = 0; res["nextSceneType"] = 0; res["dialogMsg"] = "";
				note = "ok";
			}
			catch (Exception e)
			{
				int code = e is Fail f ? f.Code : 200;
				if (e is not Fail) Log?.Invoke("GameServer: " + e.GetType().Name + ": " + e.Message);
				var err = Errors[code];
				res = new JsonObject { ["resultType"] = 1, ["resultCode"] = code, ["nextSceneType"] = err.next,
					["dialogMsg"] = L(req, "langType", 1) == 1 ? err.ja : err.en };
				note = "error " + code;
			}
			if (stateFile != null)
				File.WriteAllText(stateFile, JsonSerializer.Serialize(State, StateJson));
		}
		Log?.Invoke(c.Request.HttpMethod + " " + path + " user=" + L(req, "userId", 0) + " -> " + note);
		byte[] bytes = Encoding.UTF8.GetBytes(res.ToJsonString(OutJson));
		c.Response.StatusCode = status;
		c.Response.ContentType = "application/json; charset=utf-8";
		c.Response.ContentLength64 = bytes.Length;
		c.Response.OutputStream.Write(bytes, 0, bytes.Length);
		c.Response.Close();
	}

	// ---- reading request fields

	static long L(JsonNode o, string k, long? def = null)
	{
		if ((o as JsonObject)?[k] is JsonValue v)
		{
			if (v.TryGetValue(out long l)) return l;
			if (v.TryGetValue(out double d)) return (long)d;
			if (v.TryGetValue(out bool b)) return b ? 1 : 0;
		}
		return def ?? throw new Fail(200);
	}

	static int I(JsonNode o, string k) => (int)L(o, k);
	static bool B(JsonNode o, string k) => L(o, k, 0) != 0;
	static string S(JsonNode o, string k) => (o as JsonObject)?[k] is JsonValue v && v.TryGetValue(out string s) ? s : null;
	static JsonArray Arr(IEnumerable<JsonNode> items) => new JsonArray(items.ToArray());
	JsonObject M(string k) => master[k].AsObject();
	int N(string section, string k) => (int)master[section][k];
	static string NewKey() => Guid.NewGuid().ToString("N");

	// ---- dispatch

	JsonObject Answer(string path, JsonObject q)
	{
		if (Version.TryParse(S(q, "appVer") ?? "", out var ver) && ver < Version.Parse((string)master["minAppVer"]))
			throw new Fail(100);
		switch (path)
		{
			case GameServerRoutes.RegisterDevice:
			{
				string key = NewKey();
				State.Devices[key] = 0;
				return new JsonObject { ["deviceKey"] = key };
			}
			case GameServerRoutes.CreateUser:
				return CreateUserAnswer(q);
		}

		if (!State.Devices.TryGetValue(S(q, "deviceKey") ?? "", out int owner)) throw new Fail(101);
		var u = State.Users.Find(x => x.Id == owner);
		if (u == null || L(q, "userId", 0) != u.Id) throw new Fail(102);
		if (path == GameServerRoutes.UserData)
		{
			u.Token = NewKey();
			return MasterAnswer(q, new JsonObject { ["token"] = u.Token, ["userInfo"] = UserInfo(u), ["userData"] = UserData(u) });
		}
		if (u.Token == "" || S(q, "token") != u.Token) throw new Fail(103);

		switch (path)
		{
			case GameServerRoutes.BuyPart: return BuyPartAnswer(u, I(q, "goodsId"));
			case GameServerRoutes.SetPart: return SetPartAnswer(u, I(q, "partsId"), I(q, "weaponType"));
			case GameServerRoutes.ChangeName:
			{
				string name = S(q, "playerName")?.Trim();
				if (string.IsNullOrEmpty(name) || name.Length > 16) throw new Fail(300);
				u.Name = name;
				return new JsonObject { ["userData"] = new JsonObject { ["playerName"] = u.Name } };
			}
			case GameServerRoutes.ChangeIcon:
				if (!u.Icons.Contains(I(q, "iconId"))) throw new Fail(307);
				u.Icon = I(q, "iconId");
				return new JsonObject { ["userData"] = new JsonObject { ["iconId"] = u.Icon } };
			case GameServerRoutes.NoticeIdList:
				foreach (string id in (S(q, "noticeIdList") ?? "").Split('|', StringSplitOptions.RemoveEmptyEntries))
					if (int.TryParse(id, out int n) && master["notices"].AsArray().Any(x => (int)x == n) && !u.ReadNotices.Contains(n))
						u.ReadNotices.Add(n);
				return new JsonObject { ["userInfo"] = new JsonObject { ["userCheckNoticeList"] = Notices(u) } };
			case GameServerRoutes.RegisterAccount:
			{
				string mail = S(q, "mailAddress")?.Trim(), pass = S(q, "password");
				if (u.Mail != "") throw new Fail(306);
				if (string.IsNullOrEmpty(mail) || !mail.Contains('@') || string.IsNullOrEmpty(pass)) throw new Fail(305);
				if (State.Users.Any(x => string.Equals(x.Mail, mail, StringComparison.OrdinalIgnoreCase))) throw new Fail(302);
				u.Mail = mail;
				u.Password = pass;
				return new JsonObject();
			}
			case GameServerRoutes.ChangePass:
				if (u.Mail == "") throw new Fail(303);
				if (S(q, "oldPassword") != u.Password) throw new Fail(301);
				if (string.IsNullOrEmpty(S(q, "newPassword"))) throw new Fail(305);
				u.Password = S(q, "newPassword");
				return new JsonObject();
			case GameServerRoutes.TransferGameData:
			{
				string mail = S(q, "mailAddress")?.Trim() ?? "";
				var t = State.Users.Find(x => mail != "" && string.Equals(x.Mail, mail, StringComparison.OrdinalIgnoreCase));
				if (t == null || S(q, "password") != t.Password) throw new Fail(304);
				// The asking device now holds the account; the old device's key is dropped and the token renewed at next login.
				if (t.DeviceKey != null && t.DeviceKey != S(q, "deviceKey")) State.Devices.Remove(t.DeviceKey);
				if (u != t) u.DeviceKey = null;
				t.DeviceKey = S(q, "deviceKey");
				t.DeviceName = S(q, "deviceName") ?? t.DeviceName;
				t.Token = "";
				State.Devices[t.DeviceKey] = t.Id;
				return new JsonObject { ["userId"] = t.Id, ["encryptUserId"] = t.EncryptId };
			}
			case GameServerRoutes.BeginQuest:
			{
				var quest = u.Quests.Find(x => x.questId == I(q, "questId")) ?? throw new Fail(400);
				OpenQuests(u, q);
				quest.playCnt++;
				u.OrderQuestId = quest.questId;
				u.SingleTrans = State.NextTrans++;
				return new JsonObject { ["singleTransactionId"] = u.SingleTrans, ["userData"] = EventData(u) };
			}
			case GameServerRoutes.MissionUpdateQuest:
			{
				CheckTrans(u.SingleTrans, q, "singleTransactionId");
				var quest = u.Quests.Find(x => x.questId == u.OrderQuestId);
				if (quest != null) quest.missionProgressCnt = Math.Max(quest.missionProgressCnt, I(q, "missionCnt"));
				u.Area = I(q, "area");
				u.Section = I(q, "section");
				OpenQuests(u, q);
				return new JsonObject();
			}
			case GameServerRoutes.EndQuest: return EndQuestAnswer(u, q);
			case GameServerRoutes.ReturnGarageQuest:
				if (u.SingleTrans != 0 || L(q, "singleTransactionId") != 0) CheckTrans(u.SingleTrans, q, "singleTransactionId");
				OpenQuests(u, q);
				u.SingleTrans = 0;
				return new JsonObject { ["userData"] = EventData(u) };
			case GameServerRoutes.MultiQuest:
			{
				var quest = u.Quests.Find(x => x.questId == I(q, "questId") && x.questId > 1000) ?? throw new Fail(400);
				quest.playCnt++;
				u.Area = I(q, "area");
				u.Section = I(q, "section");
				OpenQuests(u, q);
				u.MultiTrans = State.NextTrans++;
				u.MultiQuestId = quest.questId;
				return new JsonObject { ["multiTransactionId"] = u.MultiTrans, ["userData"] = EventData(u) };
			}
			case GameServerRoutes.EndMultiQuest:
			{
				CheckTrans(u.MultiTrans, q, "multiTransactionId");
				var quest = u.Quests.Find(x => x.questId == u.MultiQuestId) ?? throw new Fail(400);
				var info = QuestInfo(quest.questId);
				quest.clearCnt++;
				u.MultiTrans = 0;
				return Reward(u, I(info, "credit"), I(q, "enemyKillScoreCredit"), I(q, "damageCnt"), I(info, "ammo"), I(info, "exp") + I(q, "enemyKillScoreExp"), false);
			}
			case GameServerRoutes.PurchaseValidate:
			{
				if (q["androidPurchaseList"] is JsonArray list)
					return new JsonObject { ["distAndroidPurchaseResultList"] = Arr(list.Select(p => (JsonNode)new JsonObject { ["status"] = Validate(u, p) })) };
				return new JsonObject { ["distAndroidPurchaseResult"] = new JsonObject { ["status"] = Validate(u, q["androidPurchase"]) } };
			}
		}
		throw new Fail(200);
	}

	// ---- users

	JsonObject CreateUserAnswer(JsonObject q)
	{
		string key = S(q, "deviceKey") ?? "";
		if (!State.Devices.ContainsKey(key)) throw new Fail(101);
		var nu = M("newUser");
		var u = new User
		{
			Id = State.NextUserId++, EncryptId = NewKey().Substring(0, 10).ToUpperInvariant(), DeviceKey = key, DeviceName = S(q, "deviceName") ?? "",
			Name = (string)nu["playerName"], Icon = N("newUser", "iconId"), Credit = N("newUser", "credit"), Diamond = N("newUser", "diamond"),
			Rank = N("newUser", "rankLv"), Area = N("newUser", "area"), Section = N("newUser", "section"),
			GarageLevel = N("newUser", "garageLevel"), NextLevelUpCredit = N("newUser", "nextLevelUpCredit"),
		};
		foreach (var k in EquipKeys)
		{
			int id = k == "drivePartsId" ? 61000 : k == "headPartsId" ? 11000 : k == "bodyPartsId" ? 21000 : k == "armPartsId" ? 31000 : k == "legPartsId" ? 41000 : 51000;
			u.Equip[k] = id;
			if (!u.Parts.Contains(id)) u.Parts.Add(id);
		}
		for (int i = 0; i < N("newUser", "icons"); i++) u.Icons.Add(i);
		foreach (var id in nu["quests"].AsArray()) Unlock(u, (int)id);
		u.OrderQuestId = u.Quests[0].questId;
		State.Users.Add(u);
		State.Devices[key] = u.Id;
		return new JsonObject { ["userId"] = u.Id, ["encryptUserId"] = u.EncryptId };
	}

	JsonObject UserInfo(User u) => new JsonObject
	{
		["userQuestList"] = Arr(u.Quests.Select(x => JsonSerializer.SerializeToNode(x, StateJson))),
		["userIconList"] = Arr(u.Icons.Select(i => (JsonNode)new JsonObject { ["iconId"] = i, ["isUnlocked"] = 1 })),
		["userPartsList"] = Arr(u.Parts.Select(p => (JsonNode)new JsonObject { ["partsId"] = p })),
		["userCheckNoticeList"] = Notices(u),
	};

	JsonObject UserData(User u)
	{
		var d = new JsonObject
		{
			["mailAddress"] = u.Mail, ["playerName"] = u.Name, ["iconId"] = u.Icon, ["rankLv"] = u.Rank, ["area"] = u.Area,
			["section"] = u.Section, ["exp"] = u.Exp, ["maxExp"] = MaxExp(u), ["diamond"] = u.Diamond, ["credit"] = u.Credit,
			["garageLevel"] = u.GarageLevel, ["nextLevelUpCredit"] = u.NextLevelUpCredit, ["orderQuestId"] = u.OrderQuestId,
		};
		foreach (var k in EquipKeys) d[k] = u.Equip[k];
		return d;
	}

	static JsonArray Notices(User u) => Arr(u.ReadNotices.Select(n => (JsonNode)new JsonObject { ["noticeId"] = n }));
	int MaxExp(User u) => u.Rank * (int)master["maxExpPerRank"];

	// ---- master data: every table in masterVerList, the data of those newer than the version the client sent

	IEnumerable<JsonNode> Table(string key) =>
		master["tables"].AsArray().FirstOrDefault(t => (string)t["key"] == key)?["data"].AsArray() ?? Enumerable.Empty<JsonNode>();

	JsonObject MasterAnswer(JsonObject q, JsonObject a)
	{
		var have = new Dictionary<string, long>();
		if (q["masterVerList"] is JsonArray sent)
			foreach (var v in sent) have[S(v, "tableName") ?? ""] = L(v, "version", 0);
		var vers = new JsonArray();
		var data = new JsonObject();
		foreach (var t in master["tables"].AsArray())
		{
			vers.Add(new JsonObject { ["tableName"] = (string)t["key"], ["version"] = (int)t["version"] });
			if (!have.TryGetValue((string)t["key"], out long v) || v < (int)t["version"])
				data[(string)t["tableName"]] = t["data"].DeepClone();
		}
		a["masterVerList"] = vers;
		a["masterDataInfo"] = data;
		return a;
	}

	// ---- parts: id = slot code (11 head, 21 body, 31 arm, 41 leg, 51/52 weapon, 61 drive) * 1000 + index

	JsonObject BuyPartAnswer(User u, int id)
	{
		var part = M("parts")[id.ToString()] ?? throw new Fail(202);
		if (u.Parts.Contains(id)) throw new Fail(203);
		if (u.Rank < (int)part["rank"]) throw new Fail(204);
		if (u.Credit < (int)part["cost"]) throw new Fail(201);
		u.Credit -= (int)part["cost"];
		u.Parts.Add(id);
		return new JsonObject { ["afterCredit"] = u.Credit };
	}

	JsonObject SetPartAnswer(User u, int id, int weaponType)
	{
		if (!u.Parts.Contains(id)) throw new Fail(205);
		string key = (id / 1000) switch
		{
			11 => "headPartsId", 21 => "bodyPartsId", 31 => "armPartsId", 41 => "legPartsId", 61 => "drivePartsId",
			51 or 52 => weaponType == 1 ? "wepRPartsId" : weaponType == 2 ? "wepLPartsId" : null,
			_ => null,
		};
		u.Equip[key ?? throw new Fail(200)] = id;
		var d = new JsonObject();
		foreach (var k in EquipKeys) d[k] = u.Equip[k];
		return new JsonObject { ["userData"] = d };
	}

	// ---- quests

	JsonObject QuestInfo(int id) => M("quests")[id.ToString()]?.AsObject()
		?? new JsonObject { ["missionTargetCnt"] = 1, ["credit"] = 0, ["exp"] = 0, ["ammo"] = 0, ["rankerBonus"] = 0 };

	void Unlock(User u, int id)
	{
		if (u.Quests.Any(x => x.questId == id)) return;
		u.Quests.Add(new Quest { questId = id, missionTargetCnt = I(QuestInfo(id), "missionTargetCnt") });
		u.Quests.Sort((a, b) => a.questId.CompareTo(b.questId));
	}

	void OpenQuests(User u, JsonObject q)
	{
		if (q["openQuestList"] is JsonArray list)
			foreach (var x in list) Unlock(u, I(x, "questId"));
	}

	static void CheckTrans(long current, JsonObject q, string field)
	{
		if (current == 0 || L(q, field) != current) throw new Fail(401);
	}

	JsonObject EventData(User u)
	{
		int seconds = N("event", "seconds");
		return new JsonObject
		{
			["openEventId"] = N("event", "eventId"), ["eventCnt"] = u.EventCnt, ["eventMaxCnt"] = N("event", "eventMaxCnt"),
			["eventRemainSec"] = seconds - (int)((DateTime.UtcNow - started).TotalSeconds % seconds),
		};
	}

	JsonObject EndQuestAnswer(User u, JsonObject q)
	{
		CheckTrans(u.SingleTrans, q, "singleTransactionId");
		var quest = u.Quests.Find(x => x.questId == u.OrderQuestId) ?? throw new Fail(400);
		var info = QuestInfo(quest.questId);
		int missions = I(q, "missionCnt");
		bool cleared = missions >= quest.missionTargetCnt, ranker = B(q, "isDestroyRanker");
		quest.missionProgressCnt = Math.Max(quest.missionProgressCnt, missions);
		if (cleared)
		{
			quest.clearCnt++;
			u.EventCnt = Math.Min(u.EventCnt + 1, N("event", "eventMaxCnt"));
		}
		OpenQuests(u, q);
		u.SingleTrans = 0;
		var a = Reward(u, cleared ? I(info, "credit") : 0, ranker ? I(info, "rankerBonus") : 0, I(q, "damageCnt"), I(info, "ammo"),
			cleared ? I(info, "exp") : 0, ranker);
		a["afterExp"] = u.Exp;
		a["afterMaxExp"] = MaxExp(u);
		a["afterRank"] = u.Rank;
		a["userInfo"] = UserInfo(u);
		return a;
	}

	// Credit: win + bonus - repair - ammunition (balance never below 0); exp stops at the rank's maximum until a ranker is destroyed, and
	// the rank stops at maxRank, the last rank the client's ranker list holds.
	JsonObject Reward(User u, int win, int bonus, int repair, int ammo, int exp, bool rankUp)
	{
		int total = win + bonus - repair - ammo;
		u.Credit = Math.Max(0, u.Credit + total);
		u.Exp = Math.Min(u.Exp + Math.Max(0, exp), MaxExp(u));
		if (rankUp && u.Exp >= MaxExp(u) && u.Rank < (int)master["maxRank"])
		{
			u.Rank++;
			u.Exp = 0;
		}
		return new JsonObject
		{
			["winBasicCredit"] = win, ["specialBonusCredit"] = bonus, ["repairCostCredit"] = repair,
			["ammunitionCostCredit"] = ammo, ["totalCredit"] = total,
		};
	}

	// ---- purchases: status 1 granted, 2 already granted, 3 invalid receipt

	// The billing stand-in signs the purchase data: the signature is Base64 of its SHA-256.
	int Validate(User u, JsonNode p)
	{
		JsonNode data = null;
		string json = S(p, "purchaseResultJson") ?? "";
		try
		{
			if (S(p, "signature") == Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(json)))) data = JsonNode.Parse(json);
		}
		catch (JsonException) { }
		string sku = S(data, "productId"), order = S(data, "orderId") ?? S(data, "purchaseToken");
		var goods = Table("mst_shop_diamond").FirstOrDefault(g => sku != null && S(g, "productId") == sku);
		if (goods == null || string.IsNullOrEmpty(order)) return 3;
		if (u.Orders.Contains(order)) return 2;
		u.Orders.Add(order);
		u.Diamond += I(goods, "distCnt");
		return 1;
	}
}
