using UnityEngine;

/// <summary>
/// Start must run before MakeTransaction, because the Java class handle is created there.
/// AndroidJavaClass works only on Android.
/// </summary>
public class MyCard_SDK_Plugin : MonoBehaviour {
	
	public string Game_ID="YOUR_GAME_ID";
	
	public string Realm_ID="";
	public string Realm_Name="";
	public string Character_ID="";
	public string Character_Name="";
	
	AndroidJavaClass MyCardSDKClass;
	
	public string CompanySecurityKey="YOUR_SECURITY_KEY";
	
	public bool showDebugger=true;
	public bool isTestServer=true;
	
	//Send to Android Plugin
	string send_showDebugger="";
	string send_isTestServer="";
	
	
	// Update is called once per frame
	void Update () {
	}
	// Use this for initialization
	void Start () {
		//Class MainActivity
		MyCardSDKClass =new AndroidJavaClass("tw.com.mycard.mycardsdk_unity.MainActivity");
	}
	
	/// <summary>
	/// These values are stored and sent only with the next transaction.
	/// </summary>
	public  void ChangeCharacter(string New_Character_ID,string New_Character_Name)
	{
		Character_ID=New_Character_ID;
		Character_Name=New_Character_Name;
	}
	public  void ChangeRealm(string New_Realm_ID,string New_Realm_Name)
	{
		Realm_ID=New_Realm_ID;
		Realm_Name=New_Realm_Name;
	}
	public void SetGameIDwithSecurityKey(string New_Game_ID,string New_SecurityKey)
	{
		Game_ID=New_Game_ID;
		CompanySecurityKey=New_SecurityKey;
	}
	public void SetTestServer(bool isTest)
	{
		isTestServer=isTest;
	}
	
	
	//Make a MyCard Payment Transaction
	public void MakeTransaction(string CP_TXid,string NTD,string Product_Desc)
	{
		//TransactionMode = 1.EndUser checkout MyCard Balance 2.EndUser doesn't check Balance
		MakeTransaction(CP_TXid,NTD,Product_Desc,"1");
	}
	/// <summary>
	/// The Java side takes the booleans as "true"/"false" strings. The argument order passed to
	/// StartWebView must match its Java signature.
	/// </summary>
	public void MakeTransaction(string CP_TXid,string NTD,string Product_Desc,string BillingMode)
	{
		//TransactionMode = 1.EndUser checkout MyCard Balance 2.EndUser doesn't check Balance
		if(showDebugger)
			send_showDebugger="true";
		else
			send_showDebugger="false";
		
		if(isTestServer)
			send_isTestServer="true";
		else
			send_isTestServer="false";
		
			
		
		Debug.Log("Game_ID:"+Game_ID);
		MyCardSDKClass.CallStatic("StartWebView",CP_TXid,Product_Desc,NTD,Game_ID,Realm_ID,Realm_Name,Character_ID,Character_Name,BillingMode,CompanySecurityKey,send_showDebugger,send_isTestServer);
	}
}
