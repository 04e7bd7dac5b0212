/*
 * Builds the scrolling activity list on the home screen from server data. Create empties the grid
 * through delectitem, requests ActivityInfo.php from the base address in PlayerPrefs, and starts
 * the Load coroutine. On success, Load passes the response to SetInfo; on error, it clears
 * MainControl's loading flag and shows a message. SetInfo clones one "ItemList" prefab per record
 * and fills its labels, icon, tag and click handler. It stores the record's other fields in
 * parallel public lists indexed by position, then finishes by calling MainControl.FirstIn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;

public class CreateActivityInfo : MonoBehaviour
{
    public MainControl _MainControl;
    public GameObject _Grid;
    public GameObject _ScrollView;

    /// <summary>
    /// One activity record. All values arrive as strings, including ActivityId and OnTime, which
    /// SetInfo compares or parses itself.
    /// </summary>
    public class JsonData
    {
        public string ActivityId;
        public string Name;
        public string LittleTitle;
        public string Icon;
        public string Image;
        public string Image2;
        public string Image3;
        public string FBLink;
        public string Link;
        public string OnTime;
        public string OutTime;
        public string Info;
        public string GooglePlay;
        public string APK;
        public string Version;
        public string Size;
    }

    string strAPIConnect;
    string strJson;
    /// <summary>
    /// These lists are renewed by each SetInfo, so indices line up with the fresh clone names.
    /// </summary>
    public ArrayList _IconList = new ArrayList();
    public ArrayList _InfoList = new ArrayList();
    public ArrayList _FBLinkList = new ArrayList();
    public ArrayList _LinkList = new ArrayList();
    public ArrayList _VersionList = new ArrayList();
    public ArrayList _SizeList = new ArrayList();
    public List<string[]> _ImageList = new List<string[]>();
    public List<string[]> _DownLoadList = new List<string[]>();
    public List<string[]> _TimedList = new List<string[]>();

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Create()
    {
        // Old rows are removed before the request starts. SetInfo later finds children by paths
        // built from index names such as "0", and names from an earlier run would otherwise
        // collide with the new clones.
        delectitem();
        
        strAPIConnect = PlayerPrefs.GetString("APIConnect");
        WWW w = new WWW(strAPIConnect + "ActivityInfo.php");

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
        UILabel TitleLabel;
        UILabel LittleTitleLabel;
        UIButton bt;
        WebImage Icon;
        GameObject obj_Tag;
        System.DateTime _TimeNow, _OnTime;
        // The cutoff is seven days before now. An activity whose OnTime is earlier than the cutoff
        // loses its tag, apart from the IDs excepted below. Example: an OnTime ten days ago falls
        // before the cutoff and hides the tag, while one three days ago keeps it.
        _TimeNow = System.DateTime.Now.AddDays(-7);
        int i = 0;
        _IconList = new ArrayList();
        _InfoList = new ArrayList();
        _FBLinkList = new ArrayList();
        _LinkList = new ArrayList();
        _VersionList = new ArrayList();
        _SizeList = new ArrayList();
        _ImageList = new List<string[]>();
        _DownLoadList = new List<string[]>();
        _TimedList = new List<string[]>();
        JsonData[] _jsondata = JsonFx.Json.JsonReader.Deserialize<JsonData[]>(strJson);
        foreach (JsonData item in _jsondata)
        {
            // Each clone is named by its zero-based position, which is also its index in every
            // list below. Its children are then found by a full scene path built from that name,
            // so the hierarchy Home/CenterInfo/Events/Scroll View/Grid must exist and be active
            // for GameObject.Find to succeed.
            GameObject clone = (GameObject)Instantiate(Resources.Load("ItemList"));
            clone.name = i + string.Empty;
            clone.transform.parent = _Grid.transform;
            // Every row's Btn child is hidden.
            GameObject.Find("Home/CenterInfo/Events/Scroll View/Grid/" + clone.name + "/Btn").SetActive(false);
            Icon = GameObject.Find("Home/CenterInfo/Events/Scroll View/Grid/" + clone.name + "/Icon").GetComponent<WebImage>();
            bt = GameObject.Find("Home/CenterInfo/Events/Scroll View/Grid/" + clone.name).GetComponent<UIButton>();
            TitleLabel = GameObject.Find("Home/CenterInfo/Events/Scroll View/Grid/" + clone.name + "/Title").GetComponent<UILabel>();
            LittleTitleLabel = GameObject.Find("Home/CenterInfo/Events/Scroll View/Grid/" + clone.name + "/LittleTitle").GetComponent<UILabel>();
            obj_Tag = GameObject.Find("Home/CenterInfo/Events/Scroll View/Grid/" + clone.name + "/Tag");
            TitleLabel.text = item.Name;
            LittleTitleLabel.text = item.LittleTitle;

            _IconList.Add(item.Icon);
            _InfoList.Add(item.Info);
            _FBLinkList.Add(item.FBLink);
            _LinkList.Add(item.Link);
            _VersionList.Add(item.Version);
            _SizeList.Add(item.Size);
            // Each image entry holds Image, Image2 and Image3 in that order, each download entry
            // holds the GooglePlay and APK pair, and each timed entry holds the OnTime and OutTime
            // pair.
            _ImageList.Add(new string[] { item.Image, item.Image2, item.Image3 });
            _DownLoadList.Add(new string[] { item.GooglePlay, item.APK });
            _TimedList.Add(new string[] { item.OnTime, item.OutTime });
            clone.transform.localScale = new Vector3(1, 1, 1);
            // The click handler is chosen by ID: "996" and "997" each get their own MainControl
            // method, and every other ID gets the general one.
            if (item.ActivityId == "996")
            {
                EventDelegate.Add(bt.onClick, this._MainControl.BtnHomeChildInfoBid);
            }
            else if (item.ActivityId == "997")
            {
                EventDelegate.Add(bt.onClick, this._MainControl.BtnHomeChildInfoLotto);
            }
            else
            {
                EventDelegate.Add(bt.onClick, this._MainControl.BtnHomeChildInfo);
            }
            // With an empty Icon the WebImage keeps whatever image the prefab has.
            if (item.Icon != string.Empty)
            {
                Icon.Replace(item.Icon);
            }

            // An empty or unparsable OnTime reads as DateTime.MinValue, as a missing one does.
            System.DateTime.TryParse(item.OnTime, out _OnTime);
            // The tag rules are checked in order. An entry older than the cutoff hides its tag
            // unless its ID is "999" or "996". "999" gets the "top" sprite. Any other ID of 996 or
            // more gets "hot". Everything else keeps the prefab's sprite. Example: ID "997" with
            // an old OnTime hides the tag, while "996" with the same OnTime falls through to the
            // third branch and shows "hot".
            if (System.DateTime.Compare(_OnTime, _TimeNow) < 0 && item.ActivityId != "999" && item.ActivityId != "996")
            {
                obj_Tag.SetActive(false);
            }
            else if (item.ActivityId == "999")
            {
                obj_Tag.GetComponent<UISprite>().spriteName = "top";
            }
            else if (int.Parse(item.ActivityId) >= 996)
            {
                obj_Tag.GetComponent<UISprite>().spriteName = "hot";
            }

            // Only the first three rows (i = 0, 1, 2) start active; later clones are created but
            // deactivated.
            if (i > 2)
            {
                clone.SetActive(false);
            }
            i++;
        }
        // Once all clones are parented, the wrap content re-sorts its children and the scroll view
        // returns to its start position.
        _Grid.GetComponent<UIWrapContent>().SortBasedOnScrollMovement();
        _ScrollView.GetComponent<UIScrollView>().ResetPosition();
        _MainControl.FirstIn();
    }

    /// <summary>
    /// Destroys every child of the grid, then asks Unity to unload unreferenced assets and forces a
    /// garbage collection. Destroy takes effect at the end of the frame.
    /// </summary>
    public void delectitem()
    {
        foreach (Transform trans in _Grid.transform)
        {
            Destroy(trans.gameObject);
        }
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
}
