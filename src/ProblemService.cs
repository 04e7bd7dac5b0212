/*
 * Drives a support-request screen: on start it fetches game classes from the server at the
 * PlayerPrefs APIConnect base URL and fills a popup, and picking a class fetches that class's
 * servers into a second popup. SendProblem posts the player's stored contact details with the
 * chosen class, server, problem class and text, and a success reply clears the text and runs
 * QueryProblem, which lists the player's past reports in a label. Each request runs as a coroutine
 * that waits on a WWW, stores the reply in the shared strJson field and hands off to a parser that
 * reads it. Most paths raise _MainControl._BolLoading and lower it when parsing ends or the
 * request fails.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using JsonFx.Json;
public class ProblemService : MonoBehaviour {
	public MainControl _MainControl;
	public UIPopupList _popGameClass;
	public UIPopupList _popGameServer;
	public UIPopupList _popProblemClass;
	public UIInput _inputProblemInfo;
	public UILabel _labQuery;
	/// <summary>
	/// Game class ids, kept in the same order as the names added to the game class popup, so a
	/// selected name's position in the popup items maps to its id.
	/// </summary>
	public ArrayList _GameClassIdList;
	string strAPIConnect;
	string strJson;
	// Use this for initialization
	void Start () {
		GetGameClass();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void GetGameClass()
	{
		// The base URL is read again from PlayerPrefs on each request, so a change to it takes
		// effect on the next call.
		strAPIConnect=PlayerPrefs.GetString("APIConnect");
		WWW www=new WWW(strAPIConnect+"GameClass.php");
		StartCoroutine(LoadGameClass(www));
	}
	IEnumerator LoadGameClass(WWW w)
	{
		yield return w;
		if(w.error==null)
		{
			strJson=w.text;
			SetGameClass();
		}
		else
		{
			Debug.Log(w.error);
		}
	}
	void SetGameClass()
	{
		_GameClassIdList=new ArrayList();
		JsonData[] jsonData=JsonFx.Json.JsonReader.Deserialize<JsonData[]>(strJson);
		foreach(JsonData item in jsonData)
		{
			_GameClassIdList.Add(item.GameClassId);
			_popGameClass.items.Add(item.GameClassName);
		}
		// The change handler is attached only after the id list is filled, so GetGameServer can
		// index _GameClassIdList when a class is picked.
		EventDelegate.Add(_popGameClass.onChange,new EventDelegate.Callback(GetGameServer));
		GC.Collect();
	}

	void GetGameServer()
	{
		_MainControl._BolLoading=true;
		strAPIConnect=PlayerPrefs.GetString("APIConnect");
		// UIPopupList.current is the popup that raised onChange. The index of its selected value
		// among its items indexes the id list, so selecting the second name sends the second id.
		string GameClassId=_GameClassIdList[UIPopupList.current.items.IndexOf(UIPopupList.current.value)].ToString();
		WWWForm form=new WWWForm();
		form.AddField("GameListId",GameClassId);
		WWW www=new WWW(strAPIConnect+"GameServer.php",form);
		StartCoroutine(LoadGameServer(www));
	}
	IEnumerator LoadGameServer(WWW w)
	{
		yield return w;
		if(w.error==null)
		{
			strJson=w.text;
			SetGameServer();
		}
		else
		{
			Debug.Log(w.error);
			_MainControl._BolLoading=false;
		}
	}
	void SetGameServer()
	{
		// Clearing first stops servers of a previously chosen class from remaining in the list.
		_popGameServer.items.Clear();
		int intValue=1;
		JsonData[] jsonData=JsonFx.Json.JsonReader.Deserialize<JsonData[]>(strJson);
		foreach(JsonData item in jsonData)
		{
			_popGameServer.items.Add(item.GameServerName);
			// intValue counts rows from 1, so only the first server name becomes the popup's
			// selected value.
			if(intValue==1)
				_popGameServer.value=item.GameServerName;
			intValue++;
		}
		GC.Collect();
		_MainControl._BolLoading=false;
	}
	public void SendProblem()
	{
		_MainControl._BolLoading=true;
		strAPIConnect=PlayerPrefs.GetString("APIConnect");
		string strID=PlayerPrefs.GetString("ID");
		string strPhone=PlayerPrefs.GetString("Phone");
		string strEmail=PlayerPrefs.GetString("Email");
		string strGameServer=_popGameServer.value;
		string strGameClass=_popGameClass.value;
		string strProblemClass=_popProblemClass.value;
		string strProblemInfo=_inputProblemInfo.value;
		WWWForm form=new WWWForm();
		// The device identifier and the stored ID, phone and email go with the report, so the
		// server receives the contact data without the player retyping it.
		form.AddField("DeviceID",SystemInfo.deviceUniqueIdentifier);
		form.AddField("Name",strID);
		form.AddField("Email",strEmail);
		form.AddField("Phone",strPhone);
		form.AddField("GameClassName",strGameClass);
		form.AddField("GameServerName",strGameServer);
		form.AddField("ProblemClass",strProblemClass);
		form.AddField("ProblemInfo",strProblemInfo);
		WWW www=new WWW(strAPIConnect+"PlayerService.php",form);
		StartCoroutine(LoadSendProblem(www));
	}
	IEnumerator LoadSendProblem(WWW w)
	{
		yield return w;
		if(w.error==null)
		{
			strJson=w.text;
			PutProblem();
		}
		else
		{
			Debug.Log(w.error);
			_MainControl._BolLoading=false;
		}
	}
	void PutProblem()
	{
		JsonData[] jsonData=JsonFx.Json.JsonReader.Deserialize<JsonData[]>(strJson);
		foreach(JsonData item in jsonData)
		{
			// Each reply row with State "1" shows success, clears the description and refreshes
			// the report list. Any other State shows the failure message and keeps the typed text.
			if(item.State=="1")
			{
				_MainControl.SetMessageBox("回報成功，會盡快幫您解決問題。");
				_inputProblemInfo.value=string.Empty;
				QueryProblem();
			}
			else
			{
				_MainControl.SetMessageBox("回報失敗，請確認資料填寫是否正確。");
			}
		}
		_MainControl._BolLoading=false;
	}
	public void QueryProblem()
	{
		_MainControl._BolLoading=true;
		strAPIConnect=PlayerPrefs.GetString("APIConnect");
		string strID=PlayerPrefs.GetString("ID");
		WWWForm form=new WWWForm();
		form.AddField("ID",strID);
		WWW www=new WWW(strAPIConnect+"QueryPlayerService.php",form);
		StartCoroutine(LoadQueryProblem(www));
	}
	IEnumerator LoadQueryProblem(WWW w)
	{
		yield return w;
		if(w.error==null)
		{
			strJson=w.text;
			SetQueryProblem();
		}
		else
		{
			Debug.Log(w.error);
			_MainControl._BolLoading=false;
		}
	}
	void SetQueryProblem()
	{
		// The label is emptied first so each query rebuilds the whole list and does not append to
		// the previous one.
		_labQuery.text=string.Empty;
		string strDate;
		JsonData[] jsonData=JsonFx.Json.JsonReader.Deserialize<JsonData[]>(strJson);
		foreach(JsonData item in jsonData)
		{	
			// ProblemDate is deserialized as a DateTime and formatted with a year/month/day, hour
			// and minute pattern.
			strDate=item.ProblemDate.ToString("yyyy/MM/dd    HH點mm分");
			_labQuery.text+="===========================\n回報時間："+strDate+"\n回報遊戲："+item.GameClassName+"\n回報伺服器："+item.GameServerName+"\n回報問題類別："+item.ProblemClass+"\n回報問題描述："+item.ProblemInfo+"\n客服回答："+item.Answer+"\n\n";
		}
		_MainControl._BolLoading=false;
	}
	/// <summary>
	/// One row shape serves all four replies. Each reply fills only the fields it carries, and the
	/// others keep their defaults.
	/// </summary>
	public class JsonData
	{
		public DateTime ProblemDate;
		public string GameClassId;
		public string GameClassName;
		public string GameServerName;
		public string ProblemClass;
		public string ProblemInfo;
		public string Answer;
		public string State;
	}	
}
