/*
 * Performs the daily check-in: GetEveryDay posts the stored ID to EveryDay.php, Load waits for the
 * reply, and GetInfo turns each State code into a message. Only State "1" sets
 * MainControl._BolStoragePoint. The loading flag is cleared after parsing or on a network error,
 * though GetEveryDay does not raise it itself.
 */
using UnityEngine;
using System.Collections;

public class EverydayPoint : MonoBehaviour {

    public MainControl _MainControl;

    string strAPIConnect;
    string strJson;
    public class JsonData
    {
        public string State;
        public string Point;
    }
    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
	}
    /// <summary>
    /// 每日簽到
    /// </summary>
    public void GetEveryDay() {
        strAPIConnect = PlayerPrefs.GetString("APIConnect");

        WWWForm form = new WWWForm();
        form.AddField("ID", PlayerPrefs.GetString("ID"));
        WWW w = new WWW(strAPIConnect + "EveryDay.php", form);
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
            {
                // Point is compared as text: "0" gives the no-reward message, and any other value
                // is put into the reward message as the count, so "3" reads as three.
                if (dat.Point == "0")
                {
                    _MainControl.SetMessageBox("銘謝惠顧！\n天天登入，博手氣吧～");
                }
                else {
                    _MainControl.SetMessageBox("恭喜你獲得" + dat.Point + "顆龍鑽，好好的利用它吧！！");
                }
                _MainControl._BolStoragePoint = true;
            }
            else if (dat.State == "2")
            {   //簽到過 #2
                _MainControl.SetMessageBox("今日已經簽到囉！趕快去看看遊戲消息吧。");
            }

            else if (dat.State == "0")
            {   //無此人 #0
                _MainControl.SetMessageBox("無此會員，請重新確認。");

            }
            else if (dat.State == "3")
            {   //資料庫關閉 #3
                _MainControl.SetMessageBox("系統錯誤，請重新再試。");
            }
        }

        // States outside "0" to "3" show no message but still reach this line.
        _MainControl._BolLoading = false;
    }
}
