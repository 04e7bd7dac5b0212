/*
 * Redeems a prize by id: GetGift posts the stored ID, the gift id and MainControl's query code and
 * finish date, plus a dumpling type for some ids, to GetGift.php. Load waits for the reply, and
 * GetInfo maps States "0" to "6" to messages. _BolStoragePoint is set only on a new success: State
 * "1", or State "4" with a GiftName.
 */
using UnityEngine;
using System.Collections;

public class PrizesGift : MonoBehaviour {

    public MainControl _MainControl;

    string strAPIConnect;
    string strJson;
    public class JsonData
    {
        public string State;
        public string GiftName;
        public string GiftCode;
        public string GiftInfo;
        public string Gift;
        public string DumplingPoint;
    }

    
    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
	}
    /// <summary>
    /// 領取禮包
    /// </summary>
    /// <param name="GiftId"></param>
    public void GetGift(string GiftId)
    {
        strAPIConnect = PlayerPrefs.GetString("APIConnect");

        WWWForm form = new WWWForm();
        form.AddField("ID", PlayerPrefs.GetString("ID"));
        form.AddField("GiftId", GiftId);
        form.AddField("QueryCode", _MainControl.strQueryCode);
        form.AddField("QueryFinishDate", _MainControl.strFinishDate);
        // DumplingType is added only for gift ids "20" and "21"; other ids post just the four
        // fields above.
        if (GiftId == "20" || GiftId == "21")
        {
            form.AddField("DumplingType", _MainControl.strDumplingType);
        }
        WWW w = new WWW(strAPIConnect + "GetGift.php", form);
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
    /// 完成任務之後，伺服器回來的消息
    /// </summary>
    void GetInfo()
    {
        string strMsg = string.Empty;
        JsonData[] json = JsonFx.Json.JsonReader.Deserialize<JsonData[]>(strJson);

        foreach (JsonData dat in json)
        {
            if (dat.State == "1")
            {   //成功領取，獲得序號
                _MainControl._BolStoragePoint = true;
                strMsg = "恭喜你獲得禮包，內容為：" + dat.GiftName + "，請點選序號並複製使用！";
                // The extra line is added only when DumplingPoint is exactly "1", so the count it
                // shows is always 1. Any other value, or null, leaves the message as it is.
                if (dat.DumplingPoint == "1"){
                    strMsg += "\n\n額外獲得金粽"+ dat.DumplingPoint+"顆";
                }
                _MainControl.SetMessageBox(strMsg, dat.GiftCode);
            }
            else if (dat.State == "2")
            {   //已經領取過
                _MainControl.SetMessageBox("你已領取過此禮包，內容為：" + dat.GiftInfo + "，請點選序號並複製使用！",dat.Gift);
            }

            else if (dat.State == "0")
            {   //伺服器已經無序號
                _MainControl.SetMessageBox("禮包已發送完畢，謝謝您的支持。");

            }
            else if (dat.State == "3")
            {//龍鑽不足
                _MainControl.SetMessageBox("龍鑽不足，天天登入可以領龍鑽哦！");
            }
            else if (dat.State == "4")
            {
                // In State "4" a non-null GiftName means a new exchange, described by GiftName and
                // GiftCode; otherwise GiftInfo and Gift describe an earlier one.
                if (dat.GiftName != null)
                {
                    _MainControl._BolStoragePoint = true;
                    _MainControl.SetMessageBox("兌換成功，獲得" + dat.GiftName+ dat.GiftCode + "點");
                }
                else
                {
                    _MainControl.SetMessageBox("已兌換過，內容為" + dat.GiftInfo + dat.Gift + "點");
                }

            }
            else if (dat.State == "5")
            {
                _MainControl.SetMessageBox("活動尚未開始哦！");
            }
            else if (dat.State == "6")
            {
                _MainControl.SetMessageBox("金粽不足！\n趕快換福袋抽金粽！！");
            }
        }

        // States outside "0" to "6" show nothing, and the loading flag is cleared for every parsed
        // reply.
        _MainControl._BolLoading = false;
    }
}
