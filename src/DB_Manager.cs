/*
 * Runs each game-server call as a coroutine on one persistent object. Each public wrapper gives an
 * API path, a form builder that adds that call's fields and a filter that applies the answer, and
 * Request does the shared work. Request checks reachability, shows the block panel, builds a JSON
 * body that starts with RequestBaseFrom, posts it and waits frame by frame for the reply. The
 * reply goes through _CheckServerResponse and then, only when that gives 0, through the filter,
 * and the caller hears one DBServerResponse. _purchiseValidate runs Request nested so it can
 * report the validation result itself.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using UnityEngine.Purchasing;

/// <summary>
/// Plain holder of a server verdict: its type, code, the scene to go to next and the dialog text.
/// </summary>
public class DBServerResult
{
	public int resultType;
	public int resultCode;
	public DBServerNextSceneType nextSceneType;
	public string dialogMsg;
}

/// <summary>
/// Sends each request to the game server: the form is RequestBaseFrom plus the builder of that request,
/// the answer is checked with _CheckServerResponse and applied with its filter.
/// </summary>
public class DB_Manager : DB_Base
{
	public static DB_Manager instance;

	public bool dataLoaded;
	public string dataInfoText;
	public float dataInfoPerc;
	public string debugURL;

	void OnEnable()
	{
		// A second copy destroys its own object and leaves the first in instance. The check runs
		// in OnEnable, so it repeats each time the object is re-enabled.
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public static bool IsNetworkConnection()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	public static string ErrorDialogMsg(DBServerResponse response)
	{
		// The key is "error_" plus the enum name, e.g. NetworkUnavailable looks up
		// "error_NetworkUnavailable"; a missing row gives back that key.
		return LocalizationHelper.GetTextByKey(LocCSV.UI, "error_" + response.ToString());
	}

	IEnumerator Request(string api, Func<JSONObject, bool> form, Func<JSONObject, bool> filter, Action<DBServerResponse> callback)
	{
		// Without reachability nothing is sent and no block panel is shown; the callback hears
		// NetworkUnavailable at once.
		if (!IsNetworkConnection())
		{
			if (callback != null) callback(DBServerResponse.NetworkUnavailable);
			yield break;
		}

		InstanceBlockPanel();

		JSONObject j = JSONObject.obj;
		RequestBaseFrom(j);
		// A form builder that returns false ends the call as Error before anything is sent.
		if (form != null && !form(j))
		{
			ClearBlockPanel();
			if (callback != null) callback(DBServerResponse.Error);
			yield break;
		}

		HTTPResponse response = null;
		bool done = false;
		// The completion callback only stores the response and sets done; the loop below yields
		// one frame at a time until then.
		var request = new HTTPRequest(new Uri(URL_Header + api), HTTPMethods.Post, (req, res) => { response = res; done = true; });
		request.SetHeader("Content-Type", "application/json");
		request.RawData = System.Text.Encoding.UTF8.GetBytes(j.ToString());
		request.Send();

		while (!done)
			yield return null;

		// A missing response or a non-success HTTP status is reported as NetworkUnavailable, not
		// Error.
		if (response == null || !response.IsSuccess)
		{
			ClearBlockPanel();
			if (callback != null) callback(DBServerResponse.NetworkUnavailable);
			yield break;
		}

		JSONObject json = new JSONObject(response.DataAsText);
		// resultType stays -1 if _CheckServerResponse never calls back; any value but 0 ends the
		// call as Error without running the filter.
		int resultType = -1;
		_CheckServerResponse(json, r => resultType = r);
		if (resultType != 0)
		{
			if (callback != null) callback(DBServerResponse.Error);
			yield break;
		}

		// With no filter the call counts as Success; otherwise the filter's bool picks Success or
		// Error.
		bool ok = filter == null || filter(json);
		ClearBlockPanel();
		if (callback != null) callback(ok ? DBServerResponse.Success : DBServerResponse.Error);
	}

	public IEnumerator _registerDeviceKey(Action<DBServerResponse> callback = null)
	{
		return Request("registerdevice", null, _FilterRegDeviceKey, callback);
	}

	public IEnumerator _createUser(Action<DBServerResponse> callback = null)
	{
		return Request("createuser", RequestCreateUserFrom, _FilterRegCreateUser, callback);
	}

	public IEnumerator _userData(Action<DBServerResponse> callback = null)
	{
		// Both user and master data must apply; && skips the master filter once the user filter
		// fails.
		return Request("userdata", null, j => _FilterUserData(j) && _FilterMasterData(j), callback);
	}

	public IEnumerator _buyPart(int goodsId, Action<DBServerResponse> callback)
	{
		return Request("buypart", j => buyPartFrom(j, goodsId), _buyPartResponse, callback);
	}

	public IEnumerator _setPart(int partsId, int weaponType, Action<DBServerResponse> callback)
	{
		return Request("setpart", j => setPartFrom(j, partsId, weaponType), _setPartResponse, callback);
	}

	public IEnumerator _changeName(string newName, Action<DBServerResponse> callback)
	{
		return Request("changename", j => changeNameFrom(j, newName), _changeNameResponse, callback);
	}

	public IEnumerator _changeIcon(int iconId, Action<DBServerResponse> callback)
	{
		return Request("changeicon", j => changeIconFrom(j, iconId), _changeIconResponse, callback);
	}

	public IEnumerator _noticeIdList(List<int> noticeIds, Action<DBServerResponse> callback)
	{
		return Request("noticeidlist", j => noticeIdFrom(j, noticeIds), _noticeIdResponse, callback);
	}

	public IEnumerator _registerAccount(string mail, string pass, Action<DBServerResponse> callback)
	{
		return Request("registeraccount", j => registerAccountFrom(j, mail, pass), _registerAccountResponse, callback);
	}

	public IEnumerator _transferGameData(string mail, string pass, Action<DBServerResponse> callback)
	{
		return Request("transfergamedata", j => transferGameDataFrom(j, mail, pass), _transferdataResponse, callback);
	}

	public IEnumerator _changePass(string oldPass, string newPass, Action<DBServerResponse> callback)
	{
		return Request("changepass", j => changePassFrom(j, oldPass, newPass), _changePassResponse, callback);
	}

	public IEnumerator _beginQuest(bool isRetry, int questId, int eventId, int eventIncreaseCnt, List<string> unlockedQuest)
	{
		// These quest calls pass a null callback, so their caller gets no DBServerResponse.
		return Request("beginquest", j => QuestIDFrom(j, isRetry, questId, eventId, eventIncreaseCnt, unlockedQuest), _QuestBeginResponse, null);
	}

	public IEnumerator _missionUpdateQuest(string singleTrans, int eventId, int eventIncreaseCnt, int missionCnt, int area, int section, List<string> enmIds, List<string> unlockedQuest)
	{
		return Request("missionupdatequest", j => missionProgressFrom(j, singleTrans, eventId, eventIncreaseCnt, missionCnt, area, section, enmIds, unlockedQuest), _MissionProgressResponse, null);
	}

	public IEnumerator _endQuest(bool isRetry, string singleTrans, int eventId, int eventIncreaseCnt, int missionCnt, int damageCnt, bool rankerDestroyed, List<string> enmIds, List<string> unlockedQuest)
	{
		return Request("endquest", j => EndQuestFrom(j, isRetry, singleTrans, eventId, eventIncreaseCnt, missionCnt, damageCnt, rankerDestroyed, enmIds, unlockedQuest), _EndQuestResponse, null);
	}

	public IEnumerator _returnGarageQuest(string singleTrans, int eventId, int eventIncreaseCnt, List<string> unlockedQuest)
	{
		return Request("returngaragequest", j => ToGarageQuestFrom(j, singleTrans, eventId, eventIncreaseCnt, unlockedQuest), _ToGarageQuestResponse, null);
	}

	public IEnumerator _MultiQuest(bool isRetry, int questId, string singleTrans, int eventId, int eventIncreaseCnt, int area, int section, List<string> enmIds, List<string> unlockedQuest, Action<DBServerResponse> callback)
	{
		return Request("multiquest", j => MultiQuestIDFrom(j, isRetry, questId, singleTrans, eventId, eventIncreaseCnt, area, section, enmIds, unlockedQuest), _MultiQuestResponse, callback);
	}

	public IEnumerator _endMultiQuest(bool isRetry, string singleTrans, string multiTrans, int eventId, int eventIncreaseCnt, int damageCnt, int killCredit, int killExp)
	{
		return Request("endmultiquest", j => MultiQuestEndFrom(j, isRetry, singleTrans, multiTrans, eventId, eventIncreaseCnt, damageCnt, killCredit, killExp), _EndMultiQuestResponse, null);
	}

	public IEnumerator _purchiseValidate(Product product, Action<DBServerResponse> callback)
	{
		// result starts as UnknownError, the filter sets it through PendingValidationResult, and
		// any non-Success outcome of Request overwrites it. So the callback gets the validation
		// result only when the whole request succeeded; if the filter never sets it, UnknownError
		// remains.
		DBServerResponse result = DBServerResponse.UnknownError;
		yield return StartCoroutine(Request("purchasevalidate",
			j => PurchaseValidateFrom(j, new Product[] { product }, false),
			j => PendingValidationResult(j, null, (p, r) => result = r),
			r => { if (r != DBServerResponse.Success) result = r; }));
		if (callback != null) callback(result);
	}
}
