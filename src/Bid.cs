/*
 * Sends an amount typed in _inputDiamond with the stored member ID to Bid.php after local checks,
 * then shows every message the server returns. GoBid validates and routes, SendBid posts, Load
 * waits for the reply, and SetInfo parses it and resets the input and loading flag.
 */
using UnityEngine;
using System.Collections;

public class Bid : MonoBehaviour {

    public MainControl _MainControl;

    string strAPIConnect;
    string strJson;
    public class JsonData
    {
        public string State;
        public string Msg;
    }

    public UIInput _inputDiamond;

    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
	}
    //送出投標
    public void GoBid() {
        string strID = PlayerPrefs.GetString("ID");

        // IsPlusInt runs first, so the int.Parse calls below see only input it accepted. Example:
        // "5" with no stored ID fails the second test on the empty ID and the third because 5 > 0,
        // so it falls to the login prompt; an accepted 0 with an ID reaches the third branch.
        if (!_MainControl.IsPlusInt(_inputDiamond.value))
        {
            _MainControl.SetMessageBox("非正整數，請重新輸入");
            _inputDiamond.value = string.Empty;
        }
        else if (strID != string.Empty && int.Parse(_inputDiamond.value) > 0)
        {
            _MainControl._BolLoading = true;
            SendBid(strID);
        }
        else if (int.Parse(_inputDiamond.value) <= 0)
        {
            _MainControl.SetMessageBox("不得小於0");
            _inputDiamond.value = string.Empty;
        }
        else {
            _MainControl.BtnMember();
            _MainControl.SetMessageBox("請先登入會員");
        }
    }
    void SendBid(string strID) {
        strAPIConnect = PlayerPrefs.GetString("APIConnect");

        WWWForm form = new WWWForm();

        form.AddField("ID", strID);
        form.AddField("NeedDiamond", _inputDiamond.value);
        WWW w = new WWW(strAPIConnect + "Bid.php", form);
        StartCoroutine(Load(w));

    }
    IEnumerator Load(WWW w)
    {
        yield return w;

        if (w.error == null)
        {
            strJson = w.text;
            SetInfo();
        }
        else
        {
            _MainControl._BolLoading = false;
            _MainControl.SetMessageBox("請確認網路是否順暢");
        }
    }
    void SetInfo()
    {
        JsonData[] json = JsonFx.Json.JsonReader.Deserialize<JsonData[]>(strJson);

        foreach (JsonData dat in json)
        {
            // Each element's Msg is shown whatever its State, and the lines below run for success
            // and failure alike.
            _MainControl.SetMessageBox(dat.Msg);
        }

        _inputDiamond.value = string.Empty;
        _MainControl._BolLoading = false;
        _MainControl._BolStoragePoint = true;
    }
}
