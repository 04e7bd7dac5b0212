/*
 * Shows a logged-in player's lotto purchases. GoQuery checks the stored ID and posts it to
 * QueryLotto.php, and SetInfo writes numbers, buy dates and status messages into three column
 * labels. A player with no stored ID is sent to the member screen with a message instead, and the
 * query panel is toggled through OpenCloseQueryLotto.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
public class QueryLotto : MonoBehaviour {
	public MainControl _MainControl;
	string strAPIConnect;
	string strJson;
	public UILabel labNumber;
	public UILabel labDate;
	public UILabel labState;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public void GoQuery()
	{
		string strID=PlayerPrefs.GetString("ID");
		// An empty ID, which PlayerPrefs.GetString returns for a key that was never set, is
		// treated as not logged in.
		if(strID!=string.Empty)
		{
			_MainControl._BolLoading=true;
			Query(strID);
		}
		else
		{
			_MainControl.BtnMember();
			_MainControl.SetMessageBox("請先登入會員");
			_MainControl.OpenCloseQueryLotto();
		}
		
	}
	void Query(string strID)
	{
		_MainControl._BolLoading=true;
		strAPIConnect=PlayerPrefs.GetString("APIConnect");
		WWWForm form=new WWWForm();
		form.AddField("ID",strID);
		WWW www=new WWW(strAPIConnect+"QueryLotto.php",form);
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
		labNumber.text=string.Empty;
		labDate.text=string.Empty;
		labState.text=string.Empty;
		JsonData[] jsonData=JsonFx.Json.JsonReader.Deserialize<JsonData[]>(strJson);
		foreach(JsonData item in jsonData)
		{
			// A row with State "0" shows its message and toggles the panel. Any other row adds its
			// six numbers, buy date and message as one line to each column, each followed by a
			// separator.
			if(item.State=="0")
			{
				_MainControl.SetMessageBox(item.Msg);
				_MainControl.OpenCloseQueryLotto();
			}
			else
			{
				labNumber.text+=item.Number1+" , "+item.Number2+" , "+item.Number3+" , "+item.Number4+" , "+item.Number5+" , "+item.Number6;
				labNumber.text+="\n---------------------------------\n";
				labDate.text+=item.BuyDate;
				labDate.text+="\n----------------\n";
				labState.text+=item.Msg;
				labState.text+="\n----\n";	
			}
		}
		// The loading flag is lowered after all rows are handled, including rows with State "0".
		_MainControl._BolLoading=false;
	}
	public class JsonData
	{
		public string State;
		public string Msg;
		public string Number1;
		public string Number2;
		public string Number3;
		public string Number4;
		public string Number5;
		public string Number6;
		public string BuyDate;
		
	}
}
