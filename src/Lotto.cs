/*
 * Submits six lottery numbers for the logged-in member. CheckNumber normalises one box as it is
 * edited. GoLotto checks login and IsNotRepeat before SendLotto posts all six values to
 * LottoChoose.php, and SetInfo shows each reply and clears the boxes on success. _inputNumber must
 * hold at least six inputs, since indexes 0 to 5 are used directly.
 */
using UnityEngine;
using System.Collections;

public class Lotto : MonoBehaviour {

    public MainControl _MainControl;

    public UIInput[] _inputNumber;

    string strAPIConnect;
    string strJson;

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
    public void GoLotto() {
        string strID = PlayerPrefs.GetString("ID");

        // An empty "ID" means no member is stored, so the member screen opens instead of a
        // request.
        if (strID != string.Empty)
        {
            if (IsNotRepeat())
            {
                _MainControl._BolLoading = true;
                SendLotto(strID);
            }
            else {
                _MainControl.SetMessageBox("號碼有重複！請重新檢查。");
            }
        }
        else {
            _MainControl.BtnMember();
            _MainControl.SetMessageBox("請先登入會員");
        }

       
    }
    void SendLotto(string strID) {

        strAPIConnect = PlayerPrefs.GetString("APIConnect");

        WWWForm form = new WWWForm();

        form.AddField("ID", strID);
        form.AddField("Number1", _inputNumber[0].value);
        form.AddField("Number2", _inputNumber[1].value);
        form.AddField("Number3", _inputNumber[2].value);
        form.AddField("Number4", _inputNumber[3].value);
        form.AddField("Number5", _inputNumber[4].value);
        form.AddField("Number6", _inputNumber[5].value);
        WWW w = new WWW(strAPIConnect + "LottoChoose.php", form);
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
            if (dat.State == "1")
            {
                _inputNumber[0].value = string.Empty;
                _inputNumber[1].value = string.Empty;
                _inputNumber[2].value = string.Empty;
                _inputNumber[3].value = string.Empty;
                _inputNumber[4].value = string.Empty;
                _inputNumber[5].value = string.Empty;
            }
            // The Msg is shown for every element; the boxes are cleared only on State "1".
            _MainControl.SetMessageBox(dat.Msg);
        }

        _MainControl._BolLoading = false;
        _MainControl._BolStoragePoint = true;
    }
    /// <summary>
    /// 邊界判斷
    /// </summary>
    public void CheckNumber() {
        // Works on UIInput.current, the input raising the event, so one method serves all six
        // boxes. Values are clamped to 1 to 49 and written with two digits: "0" or "-3" become
        // "01", "50" becomes "49", "7" or "007" become "07", and "23" stays. Non-numeric text is
        // left trimmed.
        UIInput.current.value = UIInput.current.value.Trim();
        int inum;
        if (!int.TryParse(UIInput.current.value, out inum))
            return;
        if (inum > 49)
            UIInput.current.value = "49";
        else if (inum < 1)
            UIInput.current.value = "01";
        else if(inum >=1 && inum<=9)
        {
            UIInput.current.value = "0" + inum;
        }
    }
    /// <summary>
    /// true沒重複
    /// </summary>
    /// <returns></returns>
    bool IsNotRepeat() {
        string strNumber;

        int boxRepeat;

        for (int i = 0; i < 6; i++)
        {
            strNumber = _inputNumber[i].value;
            boxRepeat = 0;
            // Each non-empty value is counted against all six boxes, itself included, so a count
            // of two or more means a duplicate. Empty boxes keep the count at 0 and may repeat.
            // Values are compared as text, so "5" and "05" differ unless CheckNumber padded them.
            // Example: "05","12","05" gives 2 at i = 0.
            if (strNumber != string.Empty)
            {
                for (int ii = 0; ii < 6; ii++)
                {
                    if (strNumber == _inputNumber[ii].value)
                    {
                        boxRepeat++;
                    }
                }
            }
            if (boxRepeat >= 2)
            {
                return false;
            }

        }
        return true;
    }
}
