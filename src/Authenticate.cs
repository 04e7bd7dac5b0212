/*
 * Runs a phone verification flow by posting forms to PHP endpoints under the base URL stored in
 * PlayerPrefs as "APIConnect". Each public entry point raises MainControl._BolLoading, starts a
 * WWW request and hands it to a coroutine. The coroutine waits for the request, stores the body in
 * strJson and calls a parser that reads it as a JSON array of JsonData. The parsers switch
 * MainControl panels and write the PlayerPrefs keys "SessionID", "Phone" and
 * "AuthenticateSMScode", which later requests read back. A network error skips parsing, clears the
 * loading flag and shows a connection message.
 */
using UnityEngine;
using System.Collections;

public class Authenticate : MonoBehaviour {
    public MainControl _MainControl;

    public UIInput _inputSMS;
    public UIInput _inputOldPhone;
    public UIInput _inputNewPhone;
    public UIInput _inputNewPhone2;
    public UIInput _inputPwd;

    string strAPIConnect;
    string strJson;

    string strPhone;
    string strSessionID;

    /// <summary>
    /// Shape of each response element from the four endpoints; each parser reads only the fields it
    /// uses.
    /// </summary>
    public class JsonData
    {
        public string State;
        public string SessionID;
        public string Msg;

    }
    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
	}
    /// <summary>
    /// 關閉手機認証元件
    /// </summary>
    void CloseAllAuthenticate() {
        // Hides only the three sub-panels and leaves the outer _ObjStoragePointAuthenticate as it
        // is, so a caller that wants it hidden must do that itself, as SetOkSMSInfo does.
        _MainControl._ObjStoragePointAuthenticate1.SetActive(false);
        _MainControl._ObjStoragePointAuthenticateModify.SetActive(false);
        _MainControl._ObjStoragePointAuthenticateSendSMS.SetActive(false);
    }
    public void CheckAuthenticate() {
        SendAuthenticate();
    }
    void SendAuthenticate() {
        _MainControl._BolLoading = true;
        // Only the stored member ID is posted; a missing "ID" key is sent as an empty string,
        // since PlayerPrefs.GetString returns empty for an unset key.
        strAPIConnect = PlayerPrefs.GetString("APIConnect");

        WWWForm form = new WWWForm();
        form.AddField("ID", PlayerPrefs.GetString("ID"));
        WWW w = new WWW(strAPIConnect + "Authenticate.php", form);
        StartCoroutine(Load(w));

    }
    IEnumerator Load(WWW w)
    {
        // Yielding the WWW suspends the coroutine until the download ends; a null error means
        // w.text holds the reply.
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

        // State "1" means the member is already verified and goes straight to
        // _ObjStoragePointTurn; State "0" opens the verification panels. Any other State changes
        // no panel, but the loading flag is still cleared below.
        foreach (JsonData dat in json)
        {
            if (dat.State == "1")
            {
                _MainControl._labTitle.text = "轉點";
                _MainControl._ObjStoragePointTurn.SetActive(true);
                _MainControl._TurnPoint.GetGameClass();

            }
            else if (dat.State == "0")
            {   //完成認証
                CloseAllAuthenticate();
                _MainControl._ObjStoragePointAuthenticate.SetActive(true);
                // GetSmsInfo writes "1" here after a code is sent, so a member who already
                // requested a code reopens the code-entry panel instead of the first step.
                if (PlayerPrefs.GetString("AuthenticateSMScode") == "1")
                {   //是否已經發送過認証
                    _MainControl._ObjStoragePointAuthenticateSendSMS.SetActive(true);
                }
                else {
                    _MainControl._ObjStoragePointAuthenticate1.SetActive(true);
                }
            }
        }

        _MainControl._BolLoading = false;
        System.GC.Collect();
    }

    /// <summary>
    /// 修改電話號碼
    /// </summary>
    public void BtnFixPhoen( ) {
        // Checks stop at the first failure: any empty field, then a mismatch between the two new
        // numbers, then IsMobile on the old and new numbers. The confirmation copy needs no
        // IsMobile check because it equals the new number by then.
        if (_inputOldPhone.value == string.Empty ||
            _inputNewPhone.value == string.Empty ||
            _inputNewPhone2.value == string.Empty ||
            _inputPwd.value == string.Empty)
        {
            _MainControl.SetMessageBox("資料未完整");
        }
        else if (_inputNewPhone.value != _inputNewPhone2.value)
        {
            _MainControl.SetMessageBox("兩次電話號碼不相符");
        }
        else if (!_MainControl.IsMobile(_inputOldPhone.value) || !_MainControl.IsMobile(_inputNewPhone.value))
        {
            _MainControl.SetMessageBox("電話號碼格式錯誤");
        }
        else
        {
            _MainControl._BolLoading = true;
            FixPhone();
        }
    }
    void FixPhone() {
        _MainControl._BolLoading = true;
        strAPIConnect = PlayerPrefs.GetString("APIConnect");

        WWWForm form = new WWWForm();
        form.AddField("OldPhone", _inputOldPhone.value);
        // Only the first new-number field is posted; the copy served only the match check.
        form.AddField("NewPhone", _inputNewPhone.value);
        form.AddField("Pwd", _inputPwd.value);
        
        WWW w = new WWW(strAPIConnect + "FixPhone.php", form);
        StartCoroutine(LoadFixPhone(w));

    }
    IEnumerator LoadFixPhone(WWW w)
    {
        yield return w;

        if (w.error == null)
        {
            strJson = w.text;
            SetFixPhone();
        }
        else
        {
            _MainControl._BolLoading = false;
            _MainControl.SetMessageBox("請確認網路是否順暢");
        }
    }
    void SetFixPhone()
    {
        JsonData[] json = JsonFx.Json.JsonReader.Deserialize<JsonData[]>(strJson);

        foreach (JsonData dat in json)
        {
            if (dat.State == "1")
            {
                // On success the new number replaces "Phone" in PlayerPrefs, which SendSMS and
                // OKSMS read for their requests; no panel changes here.
                PlayerPrefs.SetString("Phone", _inputNewPhone.value);
            }
            else
            {
                _MainControl.SetMessageBox(dat.Msg);
            }
        }

        _MainControl._BolLoading = false;
        System.GC.Collect();
    }
    /// <summary>
    /// 重新發送簡訊
    /// </summary>
    public void SendSMS()
    {
        _MainControl._BolLoading = true;
        strAPIConnect = PlayerPrefs.GetString("APIConnect");
        // Phone and SessionID come from PlayerPrefs, so a number changed through FixPhone is used,
        // along with the session stored by the last successful SMS reply.
        strPhone = PlayerPrefs.GetString("Phone");
        strSessionID = PlayerPrefs.GetString("SessionID");

        WWWForm form = new WWWForm();
        form.AddField("Phone", strPhone);
        form.AddField("SessionID", strSessionID);

        WWW w = new WWW(strAPIConnect + "ReSMS.php", form);
        StartCoroutine(LoadSMS(w));

    }
    IEnumerator LoadSMS(WWW w)
    {
        yield return w;

        if (w.error == null)
        {
            strJson = w.text;
            GetSmsInfo();
        }
        else
        {
            _MainControl._BolLoading = false;
            _MainControl.SetMessageBox("請確認網路是否順暢");
        }
    }
    void GetSmsInfo()
    {
        JsonData[] json = JsonFx.Json.JsonReader.Deserialize<JsonData[]>(strJson);

        foreach (JsonData dat in json)
        {
            if (dat.State == "1")
            {
                _MainControl.SetMessageBox(dat.Msg);
                // Each sent code comes with a new SessionID; storing it lets OKSMS submit the code
                // against the same session.
                PlayerPrefs.SetString("SessionID", dat.SessionID);
                
                _MainControl._ObjStoragePointAuthenticate1.SetActive(false);
                _MainControl._ObjStoragePointAuthenticateModify.SetActive(false);
                _MainControl._ObjStoragePointAuthenticateSendSMS.SetActive(true);
                // With this flag set, a later GetInfo with State "0" opens the code-entry panel
                // directly.
                PlayerPrefs.SetString("AuthenticateSMScode", "1");
            }
            else
            {
                _MainControl.SetMessageBox(dat.Msg);
            }
        }

        _MainControl._BolLoading = false;
        System.GC.Collect();
    }
    public void OKSMS()
    {
        _MainControl._BolLoading = true;
        strAPIConnect = PlayerPrefs.GetString("APIConnect");
        strPhone = PlayerPrefs.GetString("Phone");
        strSessionID = PlayerPrefs.GetString("SessionID");

        WWWForm form = new WWWForm();
        form.AddField("Phone", strPhone);
        form.AddField("SessionID", strSessionID);
        // The code typed by the member is sent with the session from the last resend.
        form.AddField("SMSCode", _inputSMS.value);
        WWW w = new WWW(strAPIConnect + "SMS.php", form);
        StartCoroutine(LoadOKSMS(w));

    }
    IEnumerator LoadOKSMS(WWW w)
    {
        yield return w;

        if (w.error == null)
        {
            strJson = w.text;
            SetOkSMSInfo();
        }
        else
        {
            _MainControl._BolLoading = false;
            _MainControl.SetMessageBox("請確認網路是否順暢");
        }
    }
    void SetOkSMSInfo()
    {
        JsonData[] json = JsonFx.Json.JsonReader.Deserialize<JsonData[]>(strJson);

        foreach (JsonData dat in json)
        {
            if (dat.State == "1")
            {
                // A correct code ends the flow: the input is cleared, every verification panel is
                // hidden and _ObjStoragePointTurn opens, the same end state as State "1" in
                // GetInfo.
                PlayerPrefs.SetString("SessionID", dat.SessionID);
                _inputSMS.value = string.Empty;

                //完成認証
                _MainControl._ObjStoragePointAuthenticate.SetActive(false);
                CloseAllAuthenticate();
                _MainControl._labTitle.text = "轉點";
                _MainControl._ObjStoragePointTurn.SetActive(true);
                _MainControl._TurnPoint.GetGameClass();
            }
            else
            {
                // Any other State shows a fixed message about the code and ignores the server's
                // Msg.
                _MainControl.SetMessageBox("請確認認證碼是否正確");
            }
        }

        _MainControl._BolLoading = false;
        System.GC.Collect();
    }
}
