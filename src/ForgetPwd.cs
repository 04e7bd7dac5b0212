/*
 * Requests a password-reset SMS for a typed mobile number and keeps a five-minute gap between
 * successful sends on this instance. BtnForget checks the gap and the number, and SendForget posts
 * to ForgetPwd.php. GetInfo shows the server's Msg and starts the gap only on State "1".
 */
using UnityEngine;
using System.Collections;

public class ForgetPwd : MonoBehaviour {

    public MainControl _MainControl;

    public UIInput _inputForgetPhone;

    string strAPIConnect;
    string strJson;

    /// <summary>
    /// Time of the last successful send. It starts at default(DateTime), far in the past, so the
    /// first press is never blocked. It is not saved, so a new instance starts without a gap.
    /// </summary>
    System.DateTime _datime;

    public class JsonData
    {
        public string State;
        public string Msg;
    }
    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
	}
    /// <summary>
    /// 忘記密碼
    /// </summary>
    public void BtnForget()
    {
        // Example: a send succeeds at 10:00. A press at 10:03 gives 3 minutes and is refused,
        // while one at 10:05 gives 5, which is not below 5, and goes on to the number check.
        if ((System.DateTime.Now - _datime).TotalMinutes<5)
        {
            _MainControl.SetMessageBox("簡訊發送後，五分鐘內不得再次發送。");
        }
        else if (_MainControl.IsMobile(_inputForgetPhone.value))
        {
            SendForget();
        }
        else {
            _MainControl.SetMessageBox("手機號碼輸入錯誤，請重新檢查。");
        }
    }
    void SendForget()
    {
        _MainControl._BolLoading = true;
        strAPIConnect = PlayerPrefs.GetString("APIConnect");

        WWWForm form = new WWWForm();
        form.AddField("Phone", _inputForgetPhone.value);
        WWW w = new WWW(strAPIConnect + "ForgetPwd.php", form);
        StartCoroutine(Load(w));
    }
    IEnumerator Load(WWW w)
    {
        yield return w;

        if (w.error == null)
        {
            strJson = w.text;
            GetInfo();
        }
        else
        {
            _MainControl._BolLoading = false;
            _MainControl.SetMessageBox("請確認網路是否順暢");
        }
    }
    void GetInfo()
    {
        JsonData[] json = JsonFx.Json.JsonReader.Deserialize<JsonData[]>(strJson);

        foreach (JsonData dat in json)
        {
            if (dat.State == "1")
            {   //簡訊成功
                _MainControl.SetMessageBox(dat.Msg);
                _inputForgetPhone.value = string.Empty;
                _MainControl.BtnForget();

                _datime = System.DateTime.Now;

            }
            else {
                _MainControl.SetMessageBox(dat.Msg);
            }
        }

        _MainControl._BolLoading = false;
        System.GC.Collect();
    }
    

}
