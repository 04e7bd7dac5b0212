/*
 * Resends the SMS code by posting the stored phone and session to ReSMS.php. A reply with State
 * "1" stores the new SessionID and the send time, which BtnReSMS uses to refuse another send for
 * five minutes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using JsonFx.Json;
public class ReSMS : MonoBehaviour {
	public MainControl _MainControl;
	string strAPIConnect;
	string strJson;
	string strPhone;
	string strSessionID;
	/// <summary>
	/// Time of the last successful send. It starts at DateTime.MinValue, so the first press always
	/// passes the five-minute check.
	/// </summary>
	DateTime _datime;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public void BtnReSMS()
	{
		// For example, a send at 12:00 blocks presses until 12:05, when the elapsed minutes reach
		// 5.
		if((DateTime.Now-_datime).TotalMinutes<5)
		{
			_MainControl.SetMessageBox("簡訊發送後，五分鐘內不得再次發送。");
			return;
		}
		SendReSMS();
	}
	void SendReSMS()
	{
		_MainControl._BolLoading=true;
		strAPIConnect=PlayerPrefs.GetString("APIConnect");
		strPhone=PlayerPrefs.GetString("Phone");
		strSessionID=PlayerPrefs.GetString("SessionID");
		WWWForm form=new WWWForm();
		form.AddField("Phone",strPhone);
		form.AddField("SessionID",strSessionID);
		WWW www=new WWW(strAPIConnect+"ReSMS.php",form);
		StartCoroutine(Load(www));
	}
	IEnumerator Load(WWW w)
	{
		yield return w;
		if(w.error==null)
		{
			strJson=w.text;
			GetInfo();	
		}
		else 
		{
			_MainControl._BolLoading=false;
			_MainControl.SetMessageBox("請確認網路是否順暢");
		}
	}
	void GetInfo()
	{
		JsonData[] jsonData=JsonFx.Json.JsonReader.Deserialize<JsonData[]>(strJson);
		foreach(JsonData item in jsonData)
		{
			if(item.State=="1")
			{
				_MainControl.SetMessageBox(item.Msg);
				// The new SessionID replaces the stored one, so the next SMS verification uses the
				// session from this resend.
				PlayerPrefs.SetString("SessionID",item.SessionID);
				_datime=DateTime.Now;
			}
			else
			{
				_MainControl.SetMessageBox(item.Msg);
			}
		}
		_MainControl._BolLoading=false;
		GC.Collect();
	}
	
	
	
	
	public class JsonData
	{
		public string State;
		public string Msg;
		public string SessionID;
	}
}
