/*
 * Fetches the player's mission list from the server and builds one card per mission under a scroll
 * grid. It keeps each mission's fields in parallel lists whose index matches the card's name.
 * Create clears the grid and posts the request, and Load then passes the response to SetInfo or
 * SetInfo3 depending on the type given. SetInfo first asks MainControl to check installs for every
 * mission that has a BundleID. If any mission has one, SetInfo builds nothing and leaves the
 * loading flag set, and SetInfo2 later rebuilds from the same stored JSON using
 * MainControl._bundleIDList. GoMissionKeep runs a separate request whose response is read by
 * GetKeep.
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
/// As a MonoBehaviour it runs its requests as coroutines on its own GameObject, so disabling or
/// destroying that object stops a pending Load or LoadKeep.
/// </summary>
public class CreateMission :MonoBehaviour
{
    /// <summary>
    /// Shared controller: this class reads and clears its loading flag, resets and reads its bundle
    /// list, shows its message box and wires its click handlers onto each card.
    /// </summary>
    public MainControl _MainControl;

    /// <summary>
    /// Parent of every card; delectitem destroys all its children, and its UIWrapContent is
    /// re-sorted after each build.
    /// </summary>
    public GameObject _Grid;
    /// <summary>
    /// Its UIScrollView is reset after each build so the new list shows from its start.
    /// </summary>
    public GameObject _ScrollView;
    /// <summary>
    /// Parallel lists, one entry per card in build order: the card named "3" has its mission id,
    /// icon URL, info, link, bundle id and on/out times at index 3 of each list.
    /// </summary>
    public ArrayList _MissionIdList;
    public ArrayList _IconList;
    public ArrayList _InfoList;
    public ArrayList _LinkList;
    public ArrayList _BundleList;
    /// <summary>
    /// Each entry is a two-element array of OnTime then OutTime, both the raw strings from the
    /// response.
    /// </summary>
    public List<string[]> _TimedList;

    /// <summary>
    /// Base URL read from PlayerPrefs on every request; the endpoint file name is appended
    /// directly, so the stored value must end with a path separator.
    /// </summary>
    private string strAPIConnect;
    /// <summary>
    /// Body of the most recent successful response; Load and LoadKeep both overwrite it, and
    /// SetInfo2 re-parses whatever it holds when called.
    /// </summary>
    private string strJson;
    /// <summary>
    /// Type passed to the last Create; only "1" routes the response to SetInfo, and any other value
    /// routes it to SetInfo3.
    /// </summary>
    private string strType;
    /// <summary>
    /// Number of missions in the last SetInfo response that had a BundleID; zero means SetInfo
    /// built the cards itself, and any other value means it left the build to SetInfo2.
    /// </summary>
    public int i_BundleCount;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 創建任務列表
    /// </summary>
    public void Create(string Type)
    {
        // Old cards are cleared before the request is sent, so the grid is empty even if the
        // request later fails.
        delectitem();
        strType = Type;

        strAPIConnect = PlayerPrefs.GetString("APIConnect");

        // The server receives the player's ID from PlayerPrefs and the same Type that later picks
        // the parser.
        WWWForm form = new WWWForm();
        form.AddField("ID", PlayerPrefs.GetString("ID"));
        form.AddField("Type", Type);

        // The request starts when the WWW is constructed; the coroutine only waits for it to
        // finish.
        WWW w = new WWW(strAPIConnect + "NewMission.php", form);
        StartCoroutine(Load(w));
    }

    /// <summary>
    /// 讀取列表
    /// </summary>
    IEnumerator Load(WWW w)
    {
        // Resumes once the download has finished, whether it succeeded or not.
        yield return w;
        if (w.error == null)
        {
            strJson = w.text;

            if (strType == "1")//進來
            {
                SetInfo();
            }
            else//換帳號
            {
                SetInfo3();
            }

        }
        else
        {
            // On a network error no cards are built, so the loading flag is cleared here and a
            // message box is shown instead.
            _MainControl._BolLoading = false;
            _MainControl.SetMessageBox("請確認網路是否順暢");
        }
    }

    /// <summary>
    /// 排序資料（進來）
    /// </summary>
    void SetInfo()
    {
        // All six lists are replaced with new empty ones rather than cleared, so a list object
        // obtained earlier keeps its old entries.
        _MissionIdList = new ArrayList();
        _IconList = new ArrayList();
        _InfoList = new ArrayList();
        _LinkList = new ArrayList();
        _BundleList = new ArrayList();
        _TimedList = new List<string[]>();

        UILabel Title, LTitle;
        UIButton UIBtn;
        WebImage Icon;
        GameObject Tag;
        DateTime NowDT, OnDT;

        // Cut-off for the Tag marker: a mission whose OnTime is more than seven days before now
        // hides its Tag, while one that went on six days ago keeps it.
        NowDT = System.DateTime.Now.AddDays(-7);

        int i = 0;
        // Counters and MainControl's bundle list are reset before any install check starts, so
        // entries from an earlier load don't carry over into SetInfo2's filter.
        i_BundleCount = 0;

        _MainControl.i_Bundle = 0;
        _MainControl._bundleIDList.Clear();

        // The response must be a JSON array; each element maps by key onto JsonData, and keys
        // missing from an element leave that field null, which the BundleID checks rely on.
        JsonData[] json = JsonReader.Deserialize<JsonData[]>(strJson);

        foreach (JsonData data in json)
        {
            // Each mission with a BundleID starts an install check. Once any has been queued, no
            // cards are built here and the list is expected to be built later through SetInfo2.
            if (data.BundleID != null)
            {
                _MainControl.GoisAppInstalled(data.BundleID);
                i_BundleCount++;
            }
        }

        foreach (JsonData data in json)
        {
            // Cards are built here only when no mission has a BundleID.
            if (i_BundleCount == 0)
            {
                // Each card is a fresh instance of the ItemList prefab from Resources, named by
                // its index so it can be found by path below and matched to the lists.
                GameObject clone = (GameObject)Instantiate(Resources.Load("ItemList"));
                clone.name = i + "";
                // Parenting must happen before the lookups below, because they find the card's
                // children by their full path under the grid.
                clone.transform.parent = _Grid.transform;//宣告給格子
                // The prefab's Btn child is hidden for missions, leaving the card itself as the
                // button.
                GameObject.Find("MissionList/CenterInfo/MissionItem/Scroll View/Grid/" + clone.name + "/Btn").SetActive(false);
                Icon = GameObject.Find("MissionList/CenterInfo/MissionItem/Scroll View/Grid/" + clone.name + "/Icon").GetComponent<WebImage>();
                UIBtn = GameObject.Find("MissionList/CenterInfo/MissionItem/Scroll View/Grid/" + clone.name).GetComponent<UIButton>();
                Title = GameObject.Find("MissionList/CenterInfo/MissionItem/Scroll View/Grid/" + clone.name + "/Title").GetComponent<UILabel>();
                LTitle = GameObject.Find("MissionList/CenterInfo/MissionItem/Scroll View/Grid/" + clone.name + "/LittleTitle").GetComponent<UILabel>();
                Tag = GameObject.Find("MissionList/CenterInfo/MissionItem/Scroll View/Grid/" + clone.name + "/Tag");
                Title.text = data.Name;
                LTitle.text = data.LittleTitle;

                _MissionIdList.Add(data.MissionId);
                _IconList.Add(data.Icon);
                _InfoList.Add(data.Info);
                _LinkList.Add(data.Link);
                // A missing BundleID is stored as an empty string so every list gets one entry per
                // card and the indexes stay aligned.
                if (data.BundleID == null)
                {
                    _BundleList.Add("");
                }
                else
                {
                    _BundleList.Add(data.BundleID);
                }
                _TimedList.Add(new string[2] { data.OnTime, data.OutTime });
                clone.transform.localScale = new Vector3(1f, 1f, 1f);
                // Every card shares the same click handler on MainControl.
                EventDelegate.Add(UIBtn.onClick, _MainControl.BtnMissionInfo);

                if (data.Icon != "")
                {
                    Icon.Replace(data.Icon);
                }
                // An empty or unparsable OnTime reads as DateTime.MinValue, as a missing one does.
                DateTime.TryParse(data.OnTime, out OnDT);
                // Compare is negative when OnDT is earlier than the cut-off; an OnTime that fails
                // to parse stays at MinValue and so always hides the Tag.
                if (DateTime.Compare(OnDT, NowDT) < 0)
                {
                    Tag.SetActive(false);
                }

                // Only the first three cards (i = 0 to 2) start active, and UIWrapContent recycles
                // them as the view scrolls.
                if (i > 2)
                {
                    clone.SetActive(false);
                }

                // i only advances when a card is built, so card names run 0, 1, 2 and so on with
                // no gaps.
                i++;
            }

        }

        // When install checks were queued, the grid stays empty and _BolLoading stays set;
        // SetInfo2 is what clears it for that case.
        if (i_BundleCount == 0)
        {
            _Grid.GetComponent<UIWrapContent>().SortBasedOnScrollMovement();
            _ScrollView.GetComponent<UIScrollView>().ResetPosition();

            _MainControl._BolLoading = false;
        }
    }

    /// <summary>
    /// 排序任務（是否已安裝）
    /// </summary>
    public void SetInfo2()
    {
        // Lists are rebuilt from scratch, but the grid itself isn't cleared here, so this relies
        // on Create having emptied it and SetInfo having built nothing.
        _MissionIdList = new ArrayList();
        _IconList = new ArrayList();
        _InfoList = new ArrayList();
        _LinkList = new ArrayList();
        _BundleList = new ArrayList();
        _TimedList = new List<string[]>();

        UILabel Title, LTitle;
        UIButton UIBtn;
        WebImage Icon;
        GameObject Tag;
        DateTime NowDT, OnDT;

        NowDT = System.DateTime.Now.AddDays(-7);

        int i = 0;

        // Re-parses the stored response instead of fetching it again, so the mission set matches
        // what SetInfo saw as long as no LoadKeep response has replaced strJson since.
        JsonData[] json = JsonReader.Deserialize<JsonData[]>(strJson);

        foreach (JsonData data in json)
        {
            // A mission with a bundle is shown when that bundle appears in _bundleIDList and the
            // mission is not kept, a mission with no BundleID always. Kept missions are handled below.
            if ((_MainControl._bundleIDList.Contains(data.BundleID) && data.MissionKeep == "0") || data.BundleID == null)
            {
                // Example: a mission whose bundle is in _bundleIDList and whose MissionKeep is "0"
                // gets a card here, while the same mission with a bundle missing from the list
                // gets none.
                GameObject clone = (GameObject)Instantiate(Resources.Load("ItemList"));
                clone.name = i + "";
                clone.transform.parent = _Grid.transform;//宣告給格子
                GameObject.Find("MissionList/CenterInfo/MissionItem/Scroll View/Grid/" + clone.name + "/Btn").SetActive(false);
                Icon = GameObject.Find("MissionList/CenterInfo/MissionItem/Scroll View/Grid/" + clone.name + "/Icon").GetComponent<WebImage>();
                UIBtn = GameObject.Find("MissionList/CenterInfo/MissionItem/Scroll View/Grid/" + clone.name).GetComponent<UIButton>();
                Title = GameObject.Find("MissionList/CenterInfo/MissionItem/Scroll View/Grid/" + clone.name + "/Title").GetComponent<UILabel>();
                LTitle = GameObject.Find("MissionList/CenterInfo/MissionItem/Scroll View/Grid/" + clone.name + "/LittleTitle").GetComponent<UILabel>();
                Tag = GameObject.Find("MissionList/CenterInfo/MissionItem/Scroll View/Grid/" + clone.name + "/Tag");
                Title.text = data.Name;
                LTitle.text = data.LittleTitle;

                _MissionIdList.Add(data.MissionId);
                _IconList.Add(data.Icon);
                _InfoList.Add(data.Info);
                _LinkList.Add(data.Link);
                if (data.BundleID == null)
                {
                    _BundleList.Add("");
                }
                else
                {
                    _BundleList.Add(data.BundleID);
                }
                _TimedList.Add(new string[2] { data.OnTime, data.OutTime });
                clone.transform.localScale = new Vector3(1f, 1f, 1f);
                EventDelegate.Add(UIBtn.onClick, _MainControl.BtnMissionInfo);

                if (data.Icon != "")
                {
                    Icon.Replace(data.Icon);
                }
                DateTime.TryParse(data.OnTime, out OnDT);
                if (DateTime.Compare(OnDT, NowDT) < 0)
                {
                    Tag.SetActive(false);
                }

                if (i > 2)
                {
                    clone.SetActive(false);
                }

                i++;
            }
            // A kept mission gets a card from this block whether or not its bundle is in
            // _bundleIDList; it shares the counter i, so names stay sequential across both blocks.
            if (data.MissionKeep == "1")
            {
                GameObject clone = (GameObject)Instantiate(Resources.Load("ItemList"));
                clone.name = i + "";
                clone.transform.parent = _Grid.transform;//宣告給格子
                GameObject.Find("MissionList/CenterInfo/MissionItem/Scroll View/Grid/" + clone.name + "/Btn").SetActive(false);
                Icon = GameObject.Find("MissionList/CenterInfo/MissionItem/Scroll View/Grid/" + clone.name + "/Icon").GetComponent<WebImage>();
                UIBtn = GameObject.Find("MissionList/CenterInfo/MissionItem/Scroll View/Grid/" + clone.name).GetComponent<UIButton>();
                Title = GameObject.Find("MissionList/CenterInfo/MissionItem/Scroll View/Grid/" + clone.name + "/Title").GetComponent<UILabel>();
                LTitle = GameObject.Find("MissionList/CenterInfo/MissionItem/Scroll View/Grid/" + clone.name + "/LittleTitle").GetComponent<UILabel>();
                Tag = GameObject.Find("MissionList/CenterInfo/MissionItem/Scroll View/Grid/" + clone.name + "/Tag");
                Title.text = data.Name;
                LTitle.text = data.LittleTitle;

                _MissionIdList.Add(data.MissionId);
                _IconList.Add(data.Icon);
                _InfoList.Add(data.Info);
                _LinkList.Add(data.Link);
                if (data.BundleID == null)
                {
                    _BundleList.Add("");
                }
                else
                {
                    _BundleList.Add(data.BundleID);
                }
                _TimedList.Add(new string[2] { data.OnTime, data.OutTime });
                clone.transform.localScale = new Vector3(1f, 1f, 1f);
                EventDelegate.Add(UIBtn.onClick, _MainControl.BtnMissionInfo);

                if (data.Icon != "")
                {
                    Icon.Replace(data.Icon);
                }
                DateTime.TryParse(data.OnTime, out OnDT);
                if (DateTime.Compare(OnDT, NowDT) < 0)
                {
                    Tag.SetActive(false);
                }

                if (i > 2)
                {
                    clone.SetActive(false);
                }

                i++;
            }

        }

        // Sorting and clearing the loading flag run unconditionally here, closing the load that
        // SetInfo left open.
        _Grid.GetComponent<UIWrapContent>().SortBasedOnScrollMovement();
        _ScrollView.GetComponent<UIScrollView>().ResetPosition();

        _MainControl._BolLoading = false;
    }

    /// <summary>
    /// 排序資料（換帳號）
    /// </summary>
    void SetInfo3()
    {
        // Used for any type other than "1": there are no install checks and no filtering, and
        // every mission in the response gets a card in response order.
        _MissionIdList = new ArrayList();
        _IconList = new ArrayList();
        _InfoList = new ArrayList();
        _LinkList = new ArrayList();
        _BundleList = new ArrayList();
        _TimedList = new List<string[]>();

        UILabel Title, LTitle;
        UIButton UIBtn;
        WebImage Icon;
        GameObject Tag;
        DateTime NowDT, OnDT;

        NowDT = System.DateTime.Now.AddDays(-7);

        int i = 0;

        JsonData[] json = JsonReader.Deserialize<JsonData[]>(strJson);

        foreach (JsonData data in json)
        {
            GameObject clone = (GameObject)Instantiate(Resources.Load("ItemList"));
            clone.name = i + "";
            clone.transform.parent = _Grid.transform;//宣告給格子
            GameObject.Find("MissionList/CenterInfo/MissionItem/Scroll View/Grid/" + clone.name + "/Btn").SetActive(false);
            Icon = GameObject.Find("MissionList/CenterInfo/MissionItem/Scroll View/Grid/" + clone.name + "/Icon").GetComponent<WebImage>();
            UIBtn = GameObject.Find("MissionList/CenterInfo/MissionItem/Scroll View/Grid/" + clone.name).GetComponent<UIButton>();
            Title = GameObject.Find("MissionList/CenterInfo/MissionItem/Scroll View/Grid/" + clone.name + "/Title").GetComponent<UILabel>();
            LTitle = GameObject.Find("MissionList/CenterInfo/MissionItem/Scroll View/Grid/" + clone.name + "/LittleTitle").GetComponent<UILabel>();
            Tag = GameObject.Find("MissionList/CenterInfo/MissionItem/Scroll View/Grid/" + clone.name + "/Tag");
            Title.text = data.Name;
            LTitle.text = data.LittleTitle;

            _MissionIdList.Add(data.MissionId);
            _IconList.Add(data.Icon);
            _InfoList.Add(data.Info);
            _LinkList.Add(data.Link);
            if (data.BundleID == null)
            {
                _BundleList.Add("");
            }
            else
            {
                _BundleList.Add(data.BundleID);
            }
            _TimedList.Add(new string[2] { data.OnTime, data.OutTime });
            clone.transform.localScale = new Vector3(1f, 1f, 1f);
            EventDelegate.Add(UIBtn.onClick, _MainControl.BtnMissionInfo);

            if (data.Icon != "")
            {
                Icon.Replace(data.Icon);
            }
            DateTime.TryParse(data.OnTime, out OnDT);
            if (DateTime.Compare(OnDT, NowDT) < 0)
            {
                Tag.SetActive(false);
            }

            if (i > 2)
            {
                clone.SetActive(false);
            }

            i++;
        }

        _Grid.GetComponent<UIWrapContent>().SortBasedOnScrollMovement();
        _ScrollView.GetComponent<UIScrollView>().ResetPosition();

        _MainControl._BolLoading = false;
    }

    /// <summary>
    /// 是否要移除候選項目
    /// </summary>
    public void GoMissionKeep(string MissionId)
    {
        // Unlike Create, this does not clear the grid or touch the mission lists; it only sends
        // the player's ID and one mission id to MissionKeep.php.
        strAPIConnect = PlayerPrefs.GetString("APIConnect");

        WWWForm form = new WWWForm();
        form.AddField("ID", PlayerPrefs.GetString("ID"));
        form.AddField("MissionId", MissionId);

        WWW w = new WWW(strAPIConnect + "MissionKeep.php", form);
        StartCoroutine(LoadKeep(w));
    }

    /// <summary>
    /// 讀取是否移除候選
    /// </summary>
    IEnumerator LoadKeep(WWW w)
    {
        yield return w;
        if (w.error == null)
        {
            // The keep response overwrites strJson, so a later SetInfo2 would parse this response
            // rather than the mission list.
            strJson = w.text;
            GetKeep();
        }
        else
        {
            _MainControl._BolLoading = false;
            _MainControl.SetMessageBox("請確認網路是否順暢");
        }
    }

    /// <summary>
    /// 判斷是否要進入候選
    /// </summary>
    void GetKeep()
    {
        // The response is also read as an array of JsonData, but only the State field is used.
        JsonData[] json = JsonReader.Deserialize<JsonData[]>(strJson);

        foreach (JsonData data in json)
        {
            // MissionUrl runs once per element whose State is "1", so a response with two such
            // elements calls it twice and an empty array never calls it.
            if (data.State == "1")
            {
                _MainControl.MissionUrl();
            }
        }
        // The loading flag is cleared after the loop whatever the States were.
        _MainControl._BolLoading = false;
    }

    /// <summary>
    /// 清除所有項目
    /// </summary>
    void delectitem()
    {
        // Destroying while iterating the grid's transform works because GameObject.Destroy defers
        // removal to the end of the frame, so the child list doesn't change mid-loop.
        foreach (Transform child in _Grid.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        // Asks Unity to release assets that nothing references any more; this runs asynchronously,
        // and the following GC.Collect forces a managed collection right away.
        Resources.UnloadUnusedAssets();

        //把垃圾回收了  
        System.GC.Collect();
    }

    //讀取Json內容
    public class JsonData
    {
        /// <summary>
        /// 任務ID
        /// </summary>
        public string MissionId;
        /// <summary>
        /// 任務名
        /// </summary>
        public string Name;
        /// <summary>
        /// 任務簡名
        /// </summary>
        public string LittleName;
        /// <summary>
        /// 可得鑽石
        /// </summary>
        public string DragonDiamond;
        /// <summary>
        /// 檢查是否安裝apk
        /// </summary>
        public string BundleID;
        /// <summary>
        /// 任務副標簡述
        /// </summary>
        public string LittleTitle;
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
        /// 任務開始時間
        /// </summary>
        public string OnTime;
        /// <summary>
        /// 任務結束時間
        /// </summary>
        public string OutTime;
        /// <summary>
        /// 遊戲說明
        /// </summary>
        public string Info;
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
        /// 是否待移除候選
        /// </summary>
        public string MissionKeep;
        /// <summary>
        /// 送出是否成功
        /// </summary>
        public string State;
    }
}
