/*
 * Claims a mission reward: GetGift posts the stored ID and a mission id to NewGetMission.php, Load
 * waits for the reply, and GetInfo maps each State to a message. States "1" and "2" pass a code as
 * the second SetMessageBox argument, and State "3" reports a count. The loading flag is cleared
 * and _BolStoragePoint set after every parsed reply.
 */
using UnityEngine;
using System.Collections;

public class MissionGift : MonoBehaviour
{

    public MainControl _MainControl;

    string strAPIConnect;
    string strJson;
    public class JsonData
    {
        public string State;
        public string GiftName;
        public string GiftCode;
        public string MissionInfo;
        public string MissionGift;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// 領取禮包
    /// </summary>
    /// <param name="MissionId"></param>
    public void GetGift(string MissionId)
    {
        strAPIConnect = PlayerPrefs.GetString("APIConnect");

        WWWForm form = new WWWForm();
        form.AddField("ID", PlayerPrefs.GetString("ID"));
        form.AddField("MissionId", MissionId);
        WWW w = new WWW(strAPIConnect + "NewGetMission.php", form);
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
        JsonData[] json = JsonFx.Json.JsonReader.Deserialize<JsonData[]>(strJson);

        foreach (JsonData dat in json)
        {
            if (dat.State == "1")
            {   //成功領取，獲得序號
                // A new claim is described by GiftName and GiftCode; a repeat claim (State "2") by
                // MissionInfo and MissionGift.
                _MainControl.SetMessageBox("恭喜你獲得禮包，內容為：" + dat.GiftName + "，請點選序號並複製使用！", dat.GiftCode);

            }
            else if (dat.State == "2")
            {   //已經領取過
                _MainControl.SetMessageBox("你已領取過此禮包，內容為：" + dat.MissionInfo + "，請點選序號並複製使用！", dat.MissionGift);
            }

            else if (dat.State == "0")
            {   //伺服器已經無序號
                _MainControl.SetMessageBox("禮包已發送完畢，謝謝您的支持。");

            }
            else if (dat.State == "3")
            {
                // Within State "3", a non-null MissionInfo marks an earlier claim and its fields
                // are used. Otherwise GiftName and GiftCode are joined before the unit, so
                // GiftName "A" with GiftCode "10" reads as A10.
                if (dat.MissionInfo != null)
                {
                    _MainControl.SetMessageBox("你已領取過此龍鑽，內容為：" + dat.MissionInfo + dat.MissionGift + "顆");
                }
                else
                {
                    _MainControl.SetMessageBox("恭喜你獲得龍鑽，內容為：" + dat.GiftName + dat.GiftCode + "顆");
                }

            }
        }

        _MainControl._BolLoading = false;
        _MainControl._BolStoragePoint = true;
    }
}
