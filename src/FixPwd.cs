/*
 * Changes the member's password: BtnFix checks the three inputs, Fix posts the stored phone with
 * the old and new passwords to FixPwd.php, Load waits for the reply, and GetInfo reports the
 * result. Success clears the inputs and returns home through MainControl.BtnBackHome; any failure
 * shows one fixed message.
 */
using UnityEngine;
using System.Collections;

public class FixPwd : MonoBehaviour {

    public MainControl _MainControl;

    public UIInput _inputOldPwd;
    public UIInput _inputNewPwd;
    public UIInput _inputNewPwd2;

    string strAPIConnect;
    string strJson;

    public class JsonData
    {
        public string State;

    }
    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
	}
    /// <summary>
    /// 按下修改按鈕
    /// </summary>
    public void BtnFix()
    {
        // Checks stop at the first failure: any empty field, then a mismatch between the two new
        // entries. Only when both pass is the loading flag raised and the request sent.
        if (_inputNewPwd.value == string.Empty ||
             _inputNewPwd2.value == string.Empty ||
             _inputOldPwd.value == string.Empty)
        {
            _MainControl.SetMessageBox("資料未完整");
        }
        else if (_inputNewPwd.value != _inputNewPwd2.value)
        {
            _MainControl.SetMessageBox("兩次密碼不相符");
        }
        else
        {
            _MainControl._BolLoading = true;
            Fix();
        }
    }
    void Fix()
    {
        strAPIConnect = PlayerPrefs.GetString("APIConnect");

        WWWForm form = new WWWForm();
        // The account is identified by the "Phone" key saved at login, not by an input. The second
        // new-password entry is not posted because it served only the match check.
        form.AddField("Phone", PlayerPrefs.GetString("Phone"));
        form.AddField("OldPwd", _inputOldPwd.value);
        form.AddField("NewPwd", _inputNewPwd.value);

        WWW w = new WWW(strAPIConnect + "FixPwd.php", form);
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
    /// <summary>
    /// 修改結果
    /// </summary>
    void GetInfo()
    {
        JsonData[] json = JsonFx.Json.JsonReader.Deserialize<JsonData[]>(strJson);

        foreach (JsonData dat in json)
        {
            if (dat.State == "1")
            {   //#1
                _MainControl.SetMessageBox("密碼修改完成");
                _inputOldPwd.value = string.Empty;
                _inputNewPwd.value = string.Empty;
                _inputNewPwd2.value = string.Empty;
                _MainControl.BtnBackHome();
            }
            else {
                // Every State other than "1" gets the same message, so the server's reason is not
                // shown.
                _MainControl.SetMessageBox("密碼有誤，請重新確認");
            }
        }

        _MainControl._BolLoading = false;
    }
}
