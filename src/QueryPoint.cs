/*
 * Posts the stored player ID to QueryPoint.php and appends each returned transfer record (target
 * game, points, time) to one label. Load waits on the request, and SetInfo counts the rows it
 * appends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using JsonFx.Json;
public class QueryPoint : MonoBehaviour {
	public MainControl _MainControl;
	public UILabel labInfo;
	string strAPIConnect;
	string strJson;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public void Query()
	{
		strAPIConnect=PlayerPrefs.GetString("APIConnect");
		string strID=PlayerPrefs.GetString("ID");
		WWWForm form=new WWWForm();
		form.AddField("ID",strID);
		WWW www=new WWW(strAPIConnect+"QueryPoint.php",form);
		StartCoroutine(Load(www));
	}
	IEnumerator Load(WWW w)
	{
		yield return w;
		if(w.error==null)
		{
			strJson=w.text;
			SetInfo();	
		}
		else 
		{
			_MainControl._BolLoading=false;
			_MainControl.SetMessageBox("請確認網路是否順暢");
		}
	}
	void SetInfo()
	{
		string strDate;
		int intValue=0;
		JsonData[] jsonData=JsonFx.Json.JsonReader.Deserialize<JsonData[]>(strJson);
		foreach(JsonData item in jsonData)
		{
			intValue++;
			// TIME is deserialized as a DateTime and formatted as year/month/day, hour and minute.
			strDate=item.TIME.ToString("yyyy/MM/dd    HH點mm分");
			labInfo.text+="轉入遊戲："+item.ToGameName+"\n轉入點數："+item.Point+"\n轉入時間："+strDate+"\n===========================\n";
		}
		// intValue counts the parsed rows. With zero rows, the label is replaced by a no-records
		// message.
		if(intValue==0)
			labInfo.text="暫無儲值/轉點記錄";
		_MainControl._BolLoading=false;
		
		
	}
	public class JsonData
	{
		public string ToGameName;
		public string Point;
		public DateTime TIME;
	}
}
