/*
 * Handles login, registration and SMS verification against the server at the stored APIConnect
 * base URL. GoLogin and GoRegister post to the same Register.php, and SetSMSInfo reads the reply:
 * on success it stores phone, session and SMS flag in PlayerPrefs and clears the inputs, then
 * either opens the SMS screen or stores the full profile and logs in. SMS posts the typed code
 * with the stored phone and session, and on success SetInfo stores the profile and marks the code
 * as passed. Both flows share strJson and the loading flag, which their parsers lower.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using JsonFx.Json;
public class Register : MonoBehaviour {
	public MainControl _MainControl;
	public UIInput _inputRegisterPhone;
	public UIInput _inputRegisterPassword;
	public UIInput _inputRegisterPassword2;
	public UIInput _inputLoginPhone;
	public UIInput _inputLoginPassword;
	public UIInput _inputName;
	public UIInput _inputSMS;
	string strAPIConnect;
	string strJson;
	string strPlat;
	string strPhone;
	string strSessionID;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void GoLogin()
	{
		strAPIConnect=PlayerPrefs.GetString("APIConnect");
		strPlat=PlayerPrefs.GetString("Plat");
		WWWForm form=new WWWForm();
		form.AddField("Phone",_inputLoginPhone.value);
		form.AddField("Password",_inputLoginPassword.value);
		// A login sends the same fields as registration, with Name left empty.
		form.AddField("Name",string.Empty);
		form.AddField("DeviceID",SystemInfo.deviceUniqueIdentifier);
		form.AddField("Plat",strPlat);
		WWW www=new WWW(strAPIConnect+"Register.php",form);
		StartCoroutine(Load(www));
		
	}
	public void GoRegister()
	{
		strAPIConnect=PlayerPrefs.GetString("APIConnect");
		strPlat=PlayerPrefs.GetString("Plat");
		WWWForm form=new WWWForm();
		form.AddField("Phone",_inputRegisterPhone.value);
		form.AddField("Password",_inputRegisterPassword.value);
		form.AddField("Name",_inputName.value);
		form.AddField("DeviceID",SystemInfo.deviceUniqueIdentifier);
		form.AddField("Plat",strPlat);
		WWW www=new WWW(strAPIConnect+"Register.php",form);
		StartCoroutine(Load(www));
	}
	IEnumerator Load(WWW w)
	{
		yield return w;
		if(w.error==null)
		{
			strJson=w.text;
			SetSMSInfo();	
		}
		else 
		{
			_MainControl._BolLoading=false;
			_MainControl.SetMessageBox("請確認網路是否順暢");
		}
	}
	void SetSMSInfo()
	{
		JsonData[] jsonData=JsonFx.Json.JsonReader.Deserialize<JsonData[]>(strJson);
		foreach(JsonData item in jsonData)
		{
			if(item.State=="1")
			{
				PlayerPrefs.SetString("Phone",item.Phone);
				PlayerPrefs.SetString("SessionID",item.SessionID);
				PlayerPrefs.SetString("SMScode",item.SMScode);
				_inputName.value=string.Empty;
				_inputLoginPhone.value=string.Empty;
				_inputRegisterPhone.value=string.Empty;
				_inputLoginPassword.value=string.Empty;
				_inputRegisterPassword.value=string.Empty;
				_inputRegisterPassword2.value=string.Empty;
				// SMScode "0" sends the player to the SMS screen, where SMS() must succeed before
				// the profile is stored. Any other value stores the profile now and logs in.
				if(item.SMScode=="0")
				{
					_MainControl.BtnSMS();	
				}
				else
				{
					PlayerPrefs.SetString("ID",item.ID);
					PlayerPrefs.SetString("Phone",item.Phone);
					PlayerPrefs.SetString("Name",item.Name);
					PlayerPrefs.SetString("Point",item.Point);
					PlayerPrefs.SetString("DragonDiamond",item.DragonDiamond);
					PlayerPrefs.SetString("DumplingPoint",item.DumplingPoint);
					PlayerPrefs.SetString("SessionID",item.SessionID);
					_inputSMS.value=string.Empty;
					_MainControl.BtnLogin();	
				}
			}
			else if(item.State=="2")
			{
				_MainControl.SetMessageBox("帳號已存在");	
			}
			else if(item.State=="3")
			{
				_MainControl.SetMessageBox("請確認帳號是否正確");	
			}
			else
			{
				_MainControl.SetMessageBox("請確認密碼是否正確");	
			}
		}
		_MainControl._BolLoading=false;
		GC.Collect();
	}
	public void SMS()
	{
		strAPIConnect=PlayerPrefs.GetString("APIConnect");
		// Phone and SessionID come from PlayerPrefs as SetSMSInfo stored them, so SMS depends on
		// an earlier successful login or registration reply.
		strPhone=PlayerPrefs.GetString("Phone");
		strSessionID=PlayerPrefs.GetString("SessionID");
		WWWForm form=new WWWForm();
		form.AddField("Phone",strPhone);
		form.AddField("SessionID",strSessionID);
		form.AddField("SMSCode",_inputSMS.value);
		WWW www=new WWW(strAPIConnect+"SMS.php",form);
		StartCoroutine(LoadSMS(www));
	}
	IEnumerator LoadSMS(WWW w)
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
		JsonData[] jsonData=JsonFx.Json.JsonReader.Deserialize<JsonData[]>(strJson);
		foreach(JsonData item in jsonData)
		{
			if(item.State=="1")
			{
				PlayerPrefs.SetString("ID",item.ID);
				PlayerPrefs.SetString("Phone",item.Phone);
				PlayerPrefs.SetString("Name",item.Name);
				PlayerPrefs.SetString("Point",item.Point);
				PlayerPrefs.SetString("DragonDiamond",item.DragonDiamond);
				PlayerPrefs.SetString("DumplingPoint",item.DumplingPoint);
				PlayerPrefs.SetString("SessionID",item.SessionID);
				// Storing "1" in place of the server's "0" means the stored SMScode no longer
				// reads as pending.
				PlayerPrefs.SetString("SMScode","1");
				_inputSMS.value=string.Empty;
				_MainControl.BtnLogin();	
			}
			else
			{
				_MainControl.SetMessageBox("請確認認證碼是否正確");
			}
		}
		_MainControl._BolLoading=false;
		GC.Collect();
		
	}
	
	/// <summary>
	/// One row shape serves both Register.php and SMS.php replies. All profile values are kept as
	/// strings and written to PlayerPrefs as they arrive.
	/// </summary>
	public class JsonData
	{
		public string State;
		public string Name;
		public string Phone;
		public string Point;
		public string DragonDiamond;
		public string DumplingPoint;
		public string ID;
		public string SessionID;
		public string SMScode;
	}
}
