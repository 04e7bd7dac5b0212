/*
 * Builds the horizontally scrolling home banner from server data, then starts the activity list.
 * Create requests HomeBanner.php from the base address in PlayerPrefs. On success, Load runs
 * SetInfo and then calls MainControl's CreateActivityInfo.Create, so the activity list loads only
 * after the banner succeeds; on failure, it clears the loading flag and shows a message. SetInfo
 * clones a "BannerItem" per record and loads its banner image. It stores the record's fields in
 * parallel lists and wires its click handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class CreateHomeBanner : MonoBehaviour {
    public MainControl _MainControl;
    public GameObject _Grid;
    public GameObject _ScrollView;
    public class JsonData
    {
        public string BannerID;
        public string Name;
        public string BannerImage;
        public string Icon;
        public string Image;
        public string Image2;
        public string Image3;
        public string Link;
        public string FBLink;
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
    /// Counts banners as they are created and serves as each clone's name, so after SetInfo it
    /// equals the number of banners.
    /// </summary>
    public int count;
    /// <summary>
    /// These lists are renewed by each SetInfo, so indices match the clone names.
    /// </summary>
    public ArrayList _NameList = new ArrayList();
    public ArrayList _IconList = new ArrayList();
    public ArrayList _InfoList = new ArrayList();
    public ArrayList _FBLinkList = new ArrayList();
    public ArrayList _LinkList = new ArrayList();
    public ArrayList _VersionList = new ArrayList();
    public ArrayList _SizeList = new ArrayList();
    public List<string[]> _ImageList = new List<string[]>();
    public List<string[]> _DownLoadList = new List<string[]>();

    // Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Create()
    {
        strAPIConnect = PlayerPrefs.GetString("APIConnect");
        WWW w = new WWW(strAPIConnect + "HomeBanner.php");

        StartCoroutine(Load(w));
    }

    IEnumerator Load(WWW w)
    {
        yield return w;
        if (w.error == null)
        {
            strJson = w.text;
            SetInfo();
            // The activity request is chained here rather than started alongside the banner
            // request, so a banner failure also leaves the activity list unloaded.
            _MainControl._CreateActivityInfo.Create();
        }
        else
        {
            _MainControl._BolLoading = false;
            _MainControl.SetMessageBox("請確認網路是否順暢");
        }
    }

    void SetInfo()
    {
        count = 0;
        _NameList = new ArrayList();
        _IconList = new ArrayList();
        _InfoList = new ArrayList();
        _FBLinkList = new ArrayList();
        _LinkList = new ArrayList();
        _VersionList = new ArrayList();
        _SizeList = new ArrayList();
        _ImageList = new List<string[]>();
        _DownLoadList = new List<string[]>();
        WebImage Icon;
        UIButton bt;
        JsonData[] _jsondata = JsonFx.Json.JsonReader.Deserialize<JsonData[]>(strJson);
        foreach (JsonData item in _jsondata)
        {
            GameObject clone = (GameObject)Instantiate(Resources.Load("BannerItem"));
            clone.name = count + string.Empty;
            clone.transform.parent = _Grid.transform;
            // The WebImage sits on the clone root and is found again by scene path under
            // Home/Banner/Scroll View/Grid. BannerImage goes to Replace even when it is empty.
            Icon = GameObject.Find("Home/Banner/Scroll View/Grid/" + clone.name).GetComponent<WebImage>();
            bt = clone.GetComponent<UIButton>();
            Icon.Replace(item.BannerImage);
            clone.transform.localScale = new Vector3(1, 1, 1);

            _NameList.Add(item.Name);
            _IconList.Add(item.Icon);
            _InfoList.Add(item.Info);
            _FBLinkList.Add(item.FBLink);
            _LinkList.Add(item.Link);
            _VersionList.Add(item.Version);
            _SizeList.Add(item.Size);
            // Each image entry holds Image, Image2 and Image3 in that order, and each download
            // entry holds the GooglePlay and APK values.
            _ImageList.Add(new string[] { item.Image, item.Image2, item.Image3 });
            _DownLoadList.Add(new string[] { item.GooglePlay, item.APK });

            // Only BannerID "999" gets the separate handler; any other ID, including a missing
            // one, uses BtnHomeBanner.
            if (item.BannerID == "999")
            {
                EventDelegate.Add(bt.onClick, this._MainControl.BtnHomeBannerBid);
            }
            else
            {
                EventDelegate.Add(bt.onClick, this._MainControl.BtnHomeBanner);
            }
            count++;
        }
        // The scroll view is reset and set to horizontal movement before the wrap content sorts,
        // because SortBasedOnScrollMovement lays children out along the scroll view's movement
        // axis. Sorting first would arrange the banners on the old axis.
        _ScrollView.GetComponent<UIScrollView>().ResetPosition();
        _ScrollView.GetComponent<UIScrollView>().movement = UIScrollView.Movement.Horizontal;
        _Grid.GetComponent<UIWrapContent>().SortBasedOnScrollMovement();
    }
}
