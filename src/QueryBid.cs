/*
 * Fetches a bid list from QueryBid.php at the stored APIConnect base URL and writes it into four
 * parallel labels, one column each for a running row number, member, diamond amount and date.
 * Query raises the loading flag, Load waits on the request, and SetInfo or the error path lowers
 * it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
public class QueryBid : MonoBehaviour {
	public MainControl _MainControl;
	string strAPIConnect;
	string strJson;
	public UILabel _labBidNo;
	public UILabel _labBidMember;
	public UILabel _labBidDiamond;
	public UILabel _labBidDate;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public void Query()
	{
		_MainControl._BolLoading=true;
		strAPIConnect=PlayerPrefs.GetString("APIConnect");
		WWW www=new WWW(strAPIConnect+"QueryBid.php");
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
		// All four columns are emptied before rebuilding, so their rows stay aligned line for
		// line.
		_labBidNo.text=string.Empty;
		_labBidMember.text=string.Empty;
		_labBidDiamond.text=string.Empty;
		_labBidDate.text=string.Empty;
		// Row numbers start at 1, so three rows show 1, 2 and 3 in the number column.
		int intValue=1;
		JsonData[] jsonData=JsonFx.Json.JsonReader.Deserialize<JsonData[]>(strJson);
		foreach(JsonData item in jsonData)
		{
			_labBidNo.text+="-------\n"+intValue+"\n";
			_labBidMember.text+="----------\n"+item.MemberID+"\n";
			_labBidDiamond.text+="----------\n"+item.DragonDiamond+"\n";
			_labBidDate.text+="----------------------------\n"+item.LastDate+"\n";
			intValue++;
		}
		_MainControl._BolLoading=false;
	}
	public class JsonData
	{
		public string MemberID;
		public string DragonDiamond;
		public string LastDate;
	}
}
