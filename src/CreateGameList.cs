/*
 * Builds the game list screen from server data in one of two orderings. Create resets the scroll
 * view, destroys old rows and posts the type to GameInfo.php. Load hands the response to SetInfo
 * or, on error, clears MainControl's loading flag and shows a message. SetInfo skips GameId "1"
 * and clones an "ItemList" row for each remaining game. It fills each row's title, icon, subtitle
 * and tag according to strType, records the game's details in parallel lists, and wires every row
 * to MainControl.BtnGameListChildInfo before clearing the loading flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class CreateGameList : MonoBehaviour
{
    public MainControl _MainControl;
    public GameObject _Grid;
    public GameObject _ScrollView;

    /// <summary>
    /// One game record; every field is a string, so OnTime and DownloadCount are compared as text
    /// rather than parsed.
    /// </summary>
    public class JsonData
    {
        public string GameId;
        public string Name;
        public string OnTime;
        public string DownloadCount;
        public string Info;
        public string Link;
        public string Icon;
        public string Image;
        public string Image2;
        public string Image3;
        public string GooglePlay;
        public string APK;
        public string Version;
        public string Size;
    }

    string strAPIConnect;
    string strJson;
    /// <summary>
    /// Holds the type passed to Create until SetInfo runs later in the coroutine. Values other than
    /// "Time" and "Count" leave each row's subtitle and tag as the prefab has them.
    /// </summary>
    string strType;
    public ArrayList _IconList;
    public ArrayList _InfoList;
    public ArrayList _LinkList;
    public ArrayList _VersionList;
    public ArrayList _SizeList;
    public List<string[]> _ImageList;
    public List<string[]> _DownLoadList;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Resets the scroll view's position and clip offset, then calls delectitem, which repeats the
    /// same reset after destroying the rows.
    /// </summary>
    void Init()
    {
        _ScrollView.transform.localPosition = new Vector3(0, 0, 0);
        _ScrollView.GetComponent<UIPanel>().clipOffset = new Vector2(0, 0);
        delectitem();
    }

    public void Create(string type)
    {
        Init();
        strType = type;
        strAPIConnect = PlayerPrefs.GetString("APIConnect");
        WWWForm form = new WWWForm();
        form.AddField("Type", type);
        WWW w = new WWW(strAPIConnect + "GameInfo.php", form);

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
        // The lists are replaced on every response, so entries from an earlier type never remain
        // and index i matches clone name i.
        _IconList = new ArrayList();
        _InfoList = new ArrayList();
        _LinkList = new ArrayList();
        _VersionList = new ArrayList();
        _SizeList = new ArrayList();
        _ImageList = new List<string[]>();
        _DownLoadList = new List<string[]>();

        UILabel TitleLabel;
        UILabel LittleTitleLabel;
        UIButton bt;
        UISprite spr_Tag;
        WebImage Icon;
        // i counts only games that are shown, so the skipped GameId "1" leaves no gap. Example:
        // records with IDs 1, 5 and 7 produce clones "0" and "1" for games 5 and 7.
        int i = 0;
        JsonData[] _jsondata = JsonFx.Json.JsonReader.Deserialize<JsonData[]>(strJson);
        foreach (JsonData item in _jsondata)
        {
            if (item.GameId != "1")
            {
                GameObject clone = (GameObject)Instantiate(Resources.Load("ItemList"));
                clone.name = i + string.Empty;
                clone.transform.parent = _Grid.transform;
                // Children are found by full path under GameList/CenterInfo/GameItem/Scroll
                // View/Grid using the clone's index name, so that hierarchy must exist and be
                // active for GameObject.Find to succeed.
                GameObject.Find("GameList/CenterInfo/GameItem/Scroll View/Grid/" + clone.name + "/Btn").SetActive(false);
                Icon = GameObject.Find("GameList/CenterInfo/GameItem/Scroll View/Grid/" + clone.name + "/Icon").GetComponent<WebImage>();
                bt = clone.GetComponent<UIButton>();
                TitleLabel = GameObject.Find("GameList/CenterInfo/GameItem/Scroll View/Grid/" + clone.name + "/Title").GetComponent<UILabel>();
                LittleTitleLabel = GameObject.Find("GameList/CenterInfo/GameItem/Scroll View/Grid/" + clone.name + "/LittleTitle").GetComponent<UILabel>();
                spr_Tag = GameObject.Find("GameList/CenterInfo/GameItem/Scroll View/Grid/" + clone.name + "/Tag").GetComponent<UISprite>();
                TitleLabel.text = item.Name;
                if (item.Icon != string.Empty)
                {
                    Icon.Replace(item.Icon);
                    Icon.OnDestroy();
                }

                if (strType == "Time")
                {
                    // The literal "0000-00-00" gets the alternative text instead of a date.
                    if (item.OnTime == "0000-00-00")
                    {
                        LittleTitleLabel.text = "近期開放，敬請期待。";
                    }
                    else
                    {
                        LittleTitleLabel.text = "上架時間： " + item.OnTime;
                    }

                    // In both orderings only the first three shown games (i from 0 to 2) keep a
                    // tag: "new" for Time and "hot" for Count. Later rows hide it.
                    if (i > 2)
                    {
                        spr_Tag.gameObject.SetActive(false);
                    }
                    else
                    {
                        spr_Tag.spriteName = "new";
                    }
                }
                else if (strType == "Count")
                {
                    // A download count of exactly "0" gets the same alternative text as the unset
                    // date.
                    if (item.DownloadCount == "0")
                    {
                        LittleTitleLabel.text = "近期開放，敬請期待。";
                    }
                    else
                    {
                        LittleTitleLabel.text = "下載次數： " + item.DownloadCount;
                    }

                    if (i > 2)
                    {
                        spr_Tag.gameObject.SetActive(false);
                    }
                    else
                    {
                        spr_Tag.spriteName = "hot";
                    }
                }

                _IconList.Add(item.Icon);
                _InfoList.Add(item.Info);
                _LinkList.Add(item.Link);
                _VersionList.Add(item.Version);
                _SizeList.Add(item.Size);
                _ImageList.Add(new string[] { item.Image, item.Image2, item.Image3 });
                _DownLoadList.Add(new string[] { item.GooglePlay, item.APK });
                clone.transform.localScale = new Vector3(1, 1, 1);

                // Every row gets the same handler; a row is told apart only by its clone name,
                // which matches its index in the lists above.
                EventDelegate.Add(bt.onClick, this._MainControl.BtnGameListChildInfo);
                i++;
            }
        }
        _Grid.GetComponent<UIWrapContent>().SortBasedOnScrollMovement();
        _ScrollView.GetComponent<UIScrollView>().ResetPosition();
        // The loading flag is cleared here once the rows are built; after a failed request, Load
        // clears it instead.
        _MainControl._BolLoading = false;
    }

    /// <summary>
    /// Destroys all grid children, unloads unreferenced assets and forces a collection. It then
    /// puts the scroll view back at the origin with a zero clip offset.
    /// </summary>
    public void delectitem()
    {
        foreach (Transform trans in _Grid.transform)
        {
            Destroy(trans.gameObject);
        }
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        _ScrollView.transform.localPosition = new Vector3(0, 0, 0);
        _ScrollView.GetComponent<UIPanel>().clipOffset = new Vector2(0, 0);
    }
}
