/*
 * Fetches a remote set of feature switches at startup and applies them to the home screen. Start
 * calls GetControl, which reads the base address saved in PlayerPrefs under "APIConnect", requests
 * ControlHome.php from it and hands the request to the Load coroutine. On success, SetControl
 * deserializes the response into a JsonData array. For each record it either shows an update
 * prompt or toggles buttons and MainControl flags. On a network error, Load clears MainControl's
 * loading flag and shows a message instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class ControlHome : MonoBehaviour {
    public MainControl _MainControl;
    public GameObject _ObjBtn1;
    public GameObject _ObjBtn2;
    public GameObject _ObjBtn3;
    public GameObject _ObjBtn4;
    public GameObject _ObjBtn5;
    public GameObject _ObjBtn6;
    public GameObject _ObjAPK;

    /// <summary>
    /// One switch record from the JSON array. Every field is a string, and the switches compare
    /// against "1", so any other value, including null for a missing key, counts as off.
    /// </summary>
    public class JsonData
    {
        public string Open;
        public string APKopen;
        public string APKVersion;
        public string Announcement;
        public string TurnPointOpen;
        public string TodayOpen;
        public string MissionOpen;
        public string GiftOpen;
        public string GameOpen;
    }

    string strAPIConnect;
    string strJson;

    // Use this for initialization
    void Start()
    {
        GetControl();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void GetControl()
    {
        // The script name is appended straight onto the stored value, so that value must carry its
        // own trailing separator. GetString returns an empty string when the key is missing.
        strAPIConnect = PlayerPrefs.GetString("APIConnect");
        WWW w = new WWW(strAPIConnect + "ControlHome.php");

        StartCoroutine(Load(w));
    }

    IEnumerator Load(WWW w)
    {
        // Yielding the WWW suspends the coroutine until the download finishes, so error and text
        // are read only once they are final.
        yield return w;
        if (w.error == null)
        {
            strJson = w.text;
            SetControl();
        }
        else
        { 
            _MainControl._BolLoading = false;
            _MainControl.SetMessageBox("請確認網路是否順暢");
        }
    }

    void SetControl()
    {
        JsonData[] _jsondata = JsonFx.Json.JsonReader.Deserialize<JsonData[]>(strJson);
        // Records are applied in order, so with several records the later ones overwrite button
        // states set by earlier ones, and each record can open its own message box.
        foreach (JsonData item in _jsondata)
        {
            // Only an exact "1.9" applies the switches. Any other value, null included, sets
            // MainControl's message URL and shows the update prompt, and the buttons keep their
            // scene state.
            if (item.APKVersion != "1.9")
            {
                _MainControl.strMessageUrl = "https://downloads.example/apk/MobileAPK.apk";
                _MainControl.SetMessageBox("請更新最新版本的行動龍，體驗最佳服務。");
            }
            else
            {
                if (item.Announcement != string.Empty)
                {
                    _MainControl.SetMessageBox(item.Announcement);
                }

                // Open drives buttons 5 and 6 together.
                if (item.Open == "1")
                {
                    _ObjBtn5.SetActive(true);
                    _ObjBtn6.SetActive(true);
                }
                else
                {
                    _ObjBtn5.SetActive(false);
                    _ObjBtn6.SetActive(false);
                }

                if (item.TurnPointOpen == "1")
                {
                    _MainControl._BolTurnPointOpen = true;
                }
                else
                {
                    _MainControl._BolTurnPointOpen = false;
                }

                // This switch has no else branch, so a value other than "1" leaves _ObjAPK as it
                // was; it can be turned on here but never off.
                if (item.APKopen == "1")
                {
                    _ObjAPK.SetActive(true);
                }

                if (item.TodayOpen == "1")
                {
                    _ObjBtn1.SetActive(true);
                }
                else
                {
                    _ObjBtn1.SetActive(false);
                }

                if (item.MissionOpen == "1")
                {
                    _ObjBtn2.SetActive(true);
                }
                else
                {
                    _ObjBtn2.SetActive(false);
                }

                if (item.GiftOpen == "1")
                {
                    _ObjBtn3.SetActive(true);
                }
                else
                {
                    _ObjBtn3.SetActive(false);
                }

                if (item.GameOpen == "1")
                {
                    _ObjBtn4.SetActive(true);
                }
                else
                {
                    _ObjBtn4.SetActive(false);
                }
            }
        }
    }
}
