/*
 * Fetches the gift list from the server and builds one card per gift under a scroll grid,
 * recording each gift's fields in parallel lists indexed by the card's name. Create clears the
 * grid, resets the scroll position and posts the player's ID and a type. Load stores the response,
 * and SetInfo parses it, fills the lists, sets each card's labels and buttons by GiftId, then
 * re-sorts the grid and clears MainControl's loading flag. A failed request only clears the flag
 * and shows a message box.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using JsonFx.Json;
using System.Text;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using UnityEngine.Networking;
using UnityEngine;

/// <summary>
/// MonoBehaviour whose request runs as a coroutine on its own GameObject; the public lists are
/// replaced on each successful load.
/// </summary>
public class CreatePrizes : MonoBehaviour
{
    /// <summary>
    /// Supplies the loading flag, the message box and the two click handlers wired onto each card.
    /// </summary>
    public MainControl _MainControl;

    /// <summary>
    /// Parent of the gift cards; delectitem empties it and its UIWrapContent re-sorts it after each
    /// build.
    /// </summary>
    public GameObject _Grid;
    /// <summary>
    /// delectitem resets it to local position and clip offset zero, so a new list opens at the top.
    /// </summary>
    public GameObject _ScrollView;

    #region 被宣告變數

    /// <summary>
    /// Base URL from PlayerPrefs, with NewGift.php appended directly.
    /// </summary>
    private string strAPIConnect;
    /// <summary>
    /// Response body, kept only between Load and SetInfo.
    /// </summary>
    private string strJson;
    /// <summary>
    /// Type from the last Create; with "1", a gift whose GiftId is "999" shows its remaining count.
    /// </summary>
    private string strType;

    #endregion

    #region 宣告變數
    /// <summary>
    /// 禮物代號
    /// </summary>
    public ArrayList _GiftIdList;
    /// <summary>
    /// 禮物種類代號
    /// </summary>
    public ArrayList _GiftTypeList;
    /// <summary>
    /// 領取禮物需要的鑽石
    /// </summary>
    public ArrayList _GiftNeedDiamondList;
    /// <summary>
    /// 任務名
    /// </summary>
    public ArrayList _NameList;
    /// <summary>
    /// ICON網址
    /// </summary>
    public ArrayList _IconList;
    /// <summary>
    /// 遊戲說明
    /// </summary>
    public ArrayList _InfoList;
    /// <summary>
    /// 遊戲Facebook網址
    /// </summary>
    public ArrayList _FBLinkList;
    /// <summary>
    /// 下載網址
    /// </summary>
    public ArrayList _LinkList;
    /// <summary>
    /// 版號
    /// </summary>
    public ArrayList _VersionList;
    /// <summary>
    /// 大小
    /// </summary>
    public ArrayList _SizeList;
    /// <summary>
    /// 到期時間
    /// </summary>
    public ArrayList _FinishDateList;
    /// <summary>
    /// 遊戲、任務圖網址
    /// </summary>
    public List<string[]> _ImageList;
    /// <summary>
    /// 是否為Google Play、另外說明檔
    /// </summary>
    public List<string[]> _DownLoadList;
    #endregion
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Runs before each request, so the old cards and scroll offset are cleared even if the request
    /// fails.
    /// </summary>
    private void Init()
    {
        delectitem();
    }

    /// <summary>
    /// 創建禮物清單
    /// </summary>
    public void Create(string type)
    {
        Init();
        strType = type;

        strAPIConnect = PlayerPrefs.GetString("APIConnect");

        WWWForm form = new WWWForm();
        form.AddField("ID", PlayerPrefs.GetString("ID"));
        form.AddField("Type", type);

        // The request starts on construction, and Load only waits for it.
        WWW w = new WWW(strAPIConnect + "NewGift.php", form);
        StartCoroutine(Load(w));
    }

    /// <summary>
    /// 請求讀取
    /// </summary>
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
            // On error the grid stays empty from Init, and only the loading flag and message box
            // are handled.
            _MainControl._BolLoading = false;
            _MainControl.SetMessageBox("請確認網路是否順暢");
        }

    }

    /// <summary>
    /// 排序資料
    /// </summary>
    void SetInfo()
    {
        // Thirteen lists are recreated empty. Each gets one entry per card except _FinishDateList,
        // which only gets one for gifts that carry a FinishDate, so its indexes match card names
        // only while every gift has one.
        _GiftIdList = new ArrayList();
        _GiftTypeList = new ArrayList();
        _GiftNeedDiamondList = new ArrayList();
        _NameList = new ArrayList();
        _IconList = new ArrayList();
        _InfoList = new ArrayList();
        _FBLinkList = new ArrayList();
        _LinkList = new ArrayList();
        _VersionList = new ArrayList();
        _SizeList = new ArrayList();
        _FinishDateList = new ArrayList();
        _ImageList = new List<string[]>();
        _DownLoadList = new List<string[]>();
        UILabel Title, LTitle, NeedPoint, LastCount;
        UIButton UIBtn, UIBtn2;
        WebImage Icon;
        GameObject Tag;
        DateTime NowDT;

        // Cut-off for the Tag: a gift whose FinishDate is more than seven days before now hides
        // it.
        NowDT = System.DateTime.Now.AddDays(-7);

        int i = 0;

        JsonData[] json = JsonReader.Deserialize<JsonData[]>(strJson);

        foreach (JsonData data in json)
        {
            // Cards come from the ItemList prefab, are named by index and are looked up by path
            // under the Prizes grid, so parenting must come before the lookups.
            GameObject clone = (GameObject)Instantiate(Resources.Load("ItemList"));
            clone.name = i + "";
            clone.transform.parent = _Grid.transform;//宣告給格子
            Icon = GameObject.Find("Prizes/CenterInfo/GameItem/Scroll View/Grid/" + clone.name + "/Icon").GetComponent<WebImage>();
            UIBtn = GameObject.Find("Prizes/CenterInfo/GameItem/Scroll View/Grid/" + clone.name).GetComponent<UIButton>();//UIButton
            UIBtn2 = GameObject.Find("Prizes/CenterInfo/GameItem/Scroll View/Grid/" + clone.name + "/Btn").GetComponent<UIButton>();//UIButton
            Title = GameObject.Find("Prizes/CenterInfo/GameItem/Scroll View/Grid/" + clone.name + "/Title").GetComponent<UILabel>();
            LTitle = GameObject.Find("Prizes/CenterInfo/GameItem/Scroll View/Grid/" + clone.name + "/LittleTitle").GetComponent<UILabel>();
            NeedPoint = GameObject.Find("Prizes/CenterInfo/GameItem/Scroll View/Grid/" + clone.name + "/NeedPoint").GetComponent<UILabel>();
            Tag = GameObject.Find("Prizes/CenterInfo/GameItem/Scroll View/Grid/" + clone.name + "/Tag");
            LastCount = GameObject.Find("Prizes/CenterInfo/GameItem/Scroll View/Grid/" + clone.name + "/LastCount").GetComponent<UILabel>();
            Title.text = data.Name;
            LTitle.text = data.LittleTitle;
            // The diamond requirement is prefixed with a fixed label; for GiftId "0" it is blanked
            // again below.
            NeedPoint.text = "龍鑽需求：" + data.GiftNeedDiamond;
            // Other gifts, or any gift when the type isn't "1", keep the LastCount label's prefab
            // text.
            if (data.GiftId == "999" && strType == "1")
            {
                LastCount.text = "剩餘數量：" + data.LastCount;
            }



            _GiftIdList.Add(data.GiftId);
            _GiftTypeList.Add(data.GiftType);
            _GiftNeedDiamondList.Add(data.GiftNeedDiamond);
            _NameList.Add(data.Name);
            _IconList.Add(data.Icon);
            _InfoList.Add(data.Info);
            _LinkList.Add(data.Link);
            _FBLinkList.Add(data.FBLink);
            _VersionList.Add(data.Version);
            _SizeList.Add(data.Size);
            // Images are grouped as a three-element array and download info as GooglePlay then
            // APK, one array per card.
            _ImageList.Add(new string[3] { data.Image, data.Image2, data.Image3 });
            _DownLoadList.Add(new string[2] { data.GooglePlay, data.APK });
            if (data.FinishDate != null)
            {
                _FinishDateList.Add(data.FinishDate);
                // Convert.ToDateTime throws on a FinishDate it cannot parse, which ends the loop
                // before the grid is sorted or the loading flag cleared.
                if (DateTime.Compare(Convert.ToDateTime(data.FinishDate), NowDT) < 0)
                {
                    Tag.SetActive(false);
                }
            }
            else if (i > 2)
            {
                Tag.SetActive(false);
            }
            if (data.Icon != "")
            {
                Icon.Replace(data.Icon);
                Icon.OnDestroy();
            }

            clone.transform.localScale = new Vector3(1f, 1f, 1f);

            // Any GiftId other than "0" gets both handlers: clicking the card calls
            // BtnPrizesChildInfo and clicking its Btn child calls BtnGetGift.
            if (data.GiftId != "0")
            {
                // UIBtn is the card's own button, so setting its name to i leaves the card's name
                // unchanged.
                UIBtn.name = i + "";
                EventDelegate.Add(UIBtn.onClick, _MainControl.BtnPrizesChildInfo);
                EventDelegate.Add(UIBtn2.onClick, _MainControl.BtnGetGift);
                UIBtn2.name = clone.name;//設成大格子的名子，為方便讀取
            }
            else
            {
                // GiftId "0" keeps only the details handler; its claim button is hidden and the
                // requirement text emptied.
                UIBtn.name = i + "";
                EventDelegate.Add(UIBtn.onClick, _MainControl.BtnPrizesChildInfo);
                UIBtn2.gameObject.SetActive(false);
                NeedPoint.text = string.Empty;
            }
            // GiftId "20" and "21" hide both the claim button and the requirement label; every
            // other gift re-activates the label, so a GiftId "0" card shows an empty active label.
            if (data.GiftId == "20" || data.GiftId == "21")
            {
                UIBtn2.gameObject.SetActive(false);
                NeedPoint.gameObject.SetActive(false);
            }
            else
            {
                NeedPoint.gameObject.SetActive(true);
            }
            i++;
        }
        // Sorting, scroll reset and clearing the loading flag run once, after all cards exist.
        _Grid.GetComponent<UIWrapContent>().SortBasedOnScrollMovement();
        _ScrollView.GetComponent<UIScrollView>().ResetPosition();
        _MainControl._BolLoading = false;
    }

    /// <summary>
    /// 刪除禮物清單
    /// </summary>
    public void delectitem()
    {
        // GameObject.Destroy defers removal to the end of the frame, so the transform's child list
        // doesn't change while this loop walks it.
        foreach (Transform child in _Grid.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        Resources.UnloadUnusedAssets();

        //把垃圾回收了  
        System.GC.Collect();

        // Resets the panel's scroll state to zero so the next list starts from the top rather than
        // where the old one was scrolled.
        _ScrollView.transform.localPosition = new Vector3(0, 0);
        _ScrollView.GetComponent<UIPanel>().clipOffset = new Vector2(0, 0);
    }

    //讀取Json內容
    public class JsonData
    {
        /// <summary>
        /// 禮物代號
        /// </summary>
        public string GiftId;
        /// <summary>
        /// 禮物種類代號
        /// </summary>
        public string GiftType;
        /// <summary>
        /// 領取禮物需要的鑽石
        /// </summary>
        public string GiftNeedDiamond;
        /// <summary>
        /// 任務名
        /// </summary>
        public string Name;
        /// <summary>
        /// 任務副標簡述
        /// </summary>
        public string LittleTitle;
        /// <summary>
        /// 遊戲說明
        /// </summary>
        public string Info;
        /// <summary>
        /// ICON網址
        /// </summary>
        public string Icon;
        /// <summary>
        /// 第一張圖網址
        /// </summary>
        public string Image;
        /// <summary>
        /// 第二張圖網址
        /// </summary>
        public string Image2;
        /// <summary>
        /// 第三張圖網址
        /// </summary>
        public string Image3;
        /// <summary>
        /// 遊戲Facebook網址
        /// </summary>
        public string FBLink;
        /// <summary>
        /// 下載連結
        /// </summary>
        public string Link;
        /// <summary>
        /// 是否為Google Play
        /// </summary>
        public string GooglePlay;
        /// <summary>
        /// 另外說明檔
        /// </summary>
        public string APK;
        /// <summary>
        /// 版號
        /// </summary>
        public string Version;
        /// <summary>
        /// 大小
        /// </summary>
        public string Size;
        /// <summary>
        /// 到期時間
        /// </summary>
        public string FinishDate;
        /// <summary>
        /// 剩餘數量
        /// </summary>
        public string LastCount;
    }
}
