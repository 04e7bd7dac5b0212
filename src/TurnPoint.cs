/*
 * Drives a point-transfer screen step by step: game classes, then the chosen class's servers, then
 * the player's accounts on that server. Each step sends a WWW request to an endpoint under the
 * PlayerPrefs "APIConnect" base URL and runs it as a coroutine. The coroutine stores the response
 * in strJson and calls the matching Set method, which parses it into JsonData entries and fills
 * popups, lists or grid items. Popup and button callbacks chain the steps, and Turn finally posts
 * the chosen ids and the point amount once BtnCheck accepts them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using JsonFx.Json;
using UnityEngine;

public class TurnPoint : MonoBehaviour {
    /// <summary>
    /// One shape for entries of every endpoint's JSON array, and each response fills only the
    /// fields it uses. Ratio starts as an empty list, so an entry without Ratio adds no tiers in
    /// SetGameServer.
    /// </summary>
    public class JsonData {
        public string GameClassId;
        public string GameClassName;
        public string GameServerId;
        public string GameServerName;
        public string State;
        public string Account;
        public string Name;
        public string API;
        public string Msg;
        public string ImgTeach;
        public string LabTeach1;
        public string LabTeach2;
        public List<RatioClass> Ratio = new List<RatioClass>();
    }

    public class RatioClass {
        public string MinPoint;
        public string Ratio;
    }
    public MainControl _MainControl;
    public UIPopupList _popGameClass;
    public UIPopupList _popGameAccount;
    public UILabel _labPointRatio;
    public UILabel _labTeach;
    public UILabel _labShowServerName;
    public GameObject _objChooseGameServer;
    public GameObject _Grid;
    public GameObject _ScrollView;
    /// <summary>
    /// _GameClassIdList, _APIList and _ImgTeachList follow the order of _popGameClass.items, so a
    /// popup item's index selects its id. _GameServerIdList lines up with grid item names and
    /// _GameAccountIdList with _popGameAccount.items in the same way.
    /// </summary>
    public ArrayList _GameClassIdList;
    public ArrayList _GameServerIdList;
    public ArrayList _GameAccountIdList;
    public ArrayList _APIList;
    public ArrayList _ImgTeachList;
    /// <summary>
    /// Each entry is {MinPoint, Ratio, GameServerId}, rebuilt by every SetGameServer call.
    /// </summary>
    public List<string[]> _RatioList;
    /// <summary>
    /// strJson holds only the latest response, because each Load coroutine overwrites it and
    /// immediately calls its Set method.
    /// </summary>
    string strAPIConnect, strJson;
    public string str_GameClassId, str_GameServerId, str_Account, str_Point;
    private float f_Ratio;

    void Start() {

    }

    void Update() {

    }

    /// <summary>
    /// The ratio comes from the chosen server's last list entry whose MinPoint is at or below
    /// ChoosePoint, and is 0 when there is none. With tiers [0,1] and [1000,1.2], 1500 points gives
    /// 1.2 × 1500 = 1800. _RatioList exists only after SetGameServer has run.
    /// </summary>
    public void CheckRatioPoint(int ChoosePoint) {
        // Stored before the tier lookup, so BtnCheck sees an amount even when no tier matches and
        // the label shows 0. Turn posts this raw amount, not the ratio-adjusted one.
        str_Point = ChoosePoint.ToString();
        f_Ratio = 0;
        for(int i = 0; i < _RatioList.Count; i++) {
            // Server ids are compared as strings, and int.Parse throws if a MinPoint is not an
            // integer.
            if(_RatioList[i][2] == str_GameServerId && int.Parse(_RatioList[i][0]) <= ChoosePoint) {
                f_Ratio = float.Parse(_RatioList[i][1]);
            }
        }
        _labPointRatio.text = "轉入該遊戲中的點數為\n" + f_Ratio * ChoosePoint + "";
    }

    #region GetGameClass

    /// <summary>
    /// Detaching both popup handlers and clearing every id ensures that a new GetGameClass starts
    /// clean. GetGameServer is attached again only after SetGameClass has filled the new class
    /// list.
    /// </summary>
    void Init() {
        //popGameClass 取消監聽
        EventDelegate.Remove(_popGameClass.onChange, new EventDelegate.Callback(GetGameServer));

        //popGameAccount 取消監聽
        EventDelegate.Remove(_popGameAccount.onChange, new EventDelegate.Callback(GetAccount));

        //popGameClass 、 popGameAccount 清除資料
        _popGameClass.items.Clear();
        _popGameAccount.items.Clear();

        //初始化
        str_GameClassId = string.Empty;
        str_GameServerId = string.Empty;
        str_Point = string.Empty;
        str_Account = string.Empty;
        _popGameClass.value = string.Empty;
        _labShowServerName.text = string.Empty;
        _popGameAccount.value = string.Empty;
        _MainControl._labGamePoint.text = string.Empty;
        _labPointRatio.text = string.Empty;
    }

    /// <summary>
    /// The loading flag raised here is lowered by SetGameClass on success, or by LoadGameClass on a
    /// request error.
    /// </summary>
    public void GetGameClass() {
        //初始化
        Init();
        //讀取畫面開啟
        _MainControl._BolLoading = true;
        //讀取遊戲類別資料
        strAPIConnect = PlayerPrefs.GetString("APIConnect");
        WWW www = new WWW(strAPIConnect + "GameClass.php");
        StartCoroutine(LoadGameClass(www));
    }

    IEnumerator LoadGameClass(WWW w) {
        yield return w;
        // A request error skips parsing and shows a message box, and every Load coroutine follows
        // this pattern.
        if(w.error == null) {
            strJson = w.text;
            SetGameClass();
        } else {
            _MainControl._BolLoading = false;
            _MainControl.SetMessageBox("請確認網路是否順暢");
        }
    }

    void SetGameClass() {
        //初始化
        _GameClassIdList = new ArrayList();
        _APIList = new ArrayList();
        _ImgTeachList = new ArrayList();

        JsonData[] json = JsonReader.Deserialize<JsonData[]>(strJson);
        foreach(JsonData d in json) {
            // 0 不顯示
            if(d.GameClassId != "0") {
                //  抓取JSON的物件放入 List
                _GameClassIdList.Add(d.GameClassId);
                _APIList.Add(d.API);
                _ImgTeachList.Add(d.ImgTeach);
                _popGameClass.items.Add(d.GameClassName);
            }
        }

        //popGameClass 註冊監聽  onChange -> GetGameServer
        EventDelegate.Add(_popGameClass.onChange, new EventDelegate.Callback(GetGameServer));

        //讀取畫面 關閉
        _MainControl._BolLoading = false;
        GC.Collect();
    }
    #endregion

    #region GetGameServer

    /// <summary>
    /// Runs when the class popup changes. It opens the server chooser and empties the old grid
    /// before requesting the new class's servers.
    /// </summary>
    void GetGameServer() {
        //開啟 選擇伺服器
        OpenCloseChooseGameServer();
        //讀取畫面開啟
        _MainControl._BolLoading = true;
        //刪除所有伺服器名稱
        delectGameServeritem();
        // SelectAccount reuses the strAPIConnect read here without reading it again.
        strAPIConnect = PlayerPrefs.GetString("APIConnect");

        // UIPopupList.current is the popup that changed, and its selected item's index finds the
        // class id because SetGameClass filled both in the same order.
        str_GameClassId = _GameClassIdList[UIPopupList.current.items.IndexOf(UIPopupList.current.value)].ToString();
        WWWForm form = new WWWForm();
        form.AddField("GameListId", str_GameClassId);
        WWW www = new WWW(strAPIConnect + "GameServer.php", form);
        StartCoroutine(LoadGameServer(www));
    }

    IEnumerator LoadGameServer(WWW w) {
        yield return w;
        if(w.error == null) {
            strJson = w.text;
            SetGameServer();
        } else {
            _MainControl._BolLoading = false;
            _MainControl.SetMessageBox("請確認網路是否順暢");
        }
    }

    /// <summary>
    /// A new server list invalidates the previously picked server and account, so both are cleared
    /// before the grid is rebuilt.
    /// </summary>
    void SetGameServer() {
        //初始化
        _GameServerIdList = new ArrayList();

        _RatioList = new List<string[]>();

        _labShowServerName.text = string.Empty;
        _popGameAccount.items.Clear();
        _popGameAccount.value = string.Empty;
        str_GameServerId = string.Empty;
        str_Account = string.Empty;

        UILabel label;
        UIButton button;
        int i = 0;
        JsonData[] json = JsonReader.Deserialize<JsonData[]>(strJson);
        foreach(JsonData d in json) {
            //  抓取JSON的物件放入 List
            _GameServerIdList.Add(d.GameServerId);

            //下載 Prefab
            GameObject go = (GameObject)Instantiate(Resources.Load("ChooseItem"));
            //改名為 i
            go.name = i + "";
            //改 scroll view 位置
            go.transform.parent = _Grid.transform;
            //抓取物件 Label 及 Button
            label = GameObject.Find("ChooseGameServer/Scroll View/Grid/" + go.name + "/Label").GetComponent<UILabel>();
            // These path lookups work because the instance was just named by its index and
            // parented under _Grid. btnGetGameServerId later reads that same index name back.
            button = GameObject.Find("ChooseGameServer/Scroll View/Grid/" + go.name).GetComponent<UIButton>();
            label.text = d.GameServerName;
            //監聽 按下選擇伺服器時，開啟 connect 帳號
            EventDelegate.Add(button.onClick, new EventDelegate.Callback(btnGetGameServerId));
            go.transform.localScale = new Vector3(1f, 1f, 1f);

            //宣告 Ratio 物件
            foreach(RatioClass r in d.Ratio) {
                // Tiers from every server in the response are appended in response order into one
                // list, each with its server's id.
                _RatioList.Add(new string[] { r.MinPoint, r.Ratio, d.GameServerId });
            }

            //伺服器數量加
            i++;
        }
        GC.Collect();

        //Scroll View 排序
        _Grid.GetComponent<UIWrapContent>().SortBasedOnScrollMovement();
        _ScrollView.GetComponent<UIScrollView>().ResetPosition();

        _labPointRatio.text = string.Empty;
        _MainControl._labGamePoint.text = string.Empty;
        str_Point = string.Empty;
        _MainControl._BolLoading = false;
    }

    /// <summary>
    /// Every server item button calls this method. UIButton.current is the pressed button, and its
    /// name is the index that selects the id from _GameServerIdList.
    /// </summary>
    public void btnGetGameServerId() {
        _labShowServerName.text = UIButton.current.GetComponentInChildren<UILabel>().text;
        Debug.Log(UIButton.current.name);
        //關閉 選擇伺服器
        OpenCloseChooseGameServer();
        //取得當前伺服器的ID
        str_GameServerId = _GameServerIdList[int.Parse(UIButton.current.name)].ToString();
        //讀取畫面來
        _MainControl._BolLoading = true;
        SelectAccount();
    }

    //讀取前刪除
    void delectGameServeritem() {
        foreach(Transform child in _Grid.transform) {
            Destroy(child.gameObject);
        }
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }
    /// <summary>
    /// 關閉 選擇伺服器
    /// </summary>
    public void OpenCloseChooseGameServer() {
        // GetGameServer opens the chooser and btnGetGameServerId closes it, so the state depends
        // on these calls alternating.
        if(NGUITools.GetActive(_objChooseGameServer)) {
            _objChooseGameServer.SetActive(false);
        } else {
            _objChooseGameServer.SetActive(true);
        }
    }

    #endregion

    #region SelectAccount

    /// <summary>
    /// Clears the account choice and the point amount, then requests the accounts for the stored
    /// Phone, class and server.
    /// </summary>
    void SelectAccount() {
        //清除資料
        _popGameAccount.items.Clear();
        _popGameAccount.value = string.Empty;
        str_Account = string.Empty;
        str_Point = string.Empty;

        WWWForm form = new WWWForm();
        form.AddField("Phone", PlayerPrefs.GetString("Phone"));
        form.AddField("GameClassID", str_GameClassId);
        form.AddField("ServerID", str_GameServerId);

        WWW www = new WWW(strAPIConnect + "SelectAccount.php", form);
        StartCoroutine(LoadSelectAccount(www));
    }

    IEnumerator LoadSelectAccount(WWW w) {
        yield return w;
        if(w.error == null) {
            strJson = w.text;
            SetSelectAccount();
        } else {
            _MainControl._BolLoading = false;
            _MainControl.SetMessageBox("請確認網路是否順暢");
        }
    }

    void SetSelectAccount() {

        _GameAccountIdList = new ArrayList();
        JsonData[] json = JsonReader.Deserialize<JsonData[]>(strJson);
        foreach(JsonData d in json) {
            _popGameAccount.items.Add(d.Name);
            _GameAccountIdList.Add(d.Account);
        }
        _MainControl._BolLoading = false;
        _labPointRatio.text = string.Empty;
        _MainControl._labGamePoint.text = string.Empty;
        // GetAccount is attached only after the account list is filled.
        EventDelegate.Add(_popGameAccount.onChange, new EventDelegate.Callback(GetAccount));
    }

    void GetAccount() {
        // Skips the empty value that Init, SetGameServer and SelectAccount assign, since it
        // matches no item index.
        if(UIPopupList.current.value != string.Empty) {
            str_Account = _GameAccountIdList[UIPopupList.current.items.IndexOf(UIPopupList.current.value)].ToString();
        }
    }
    #endregion

    #region Turn

    public void BtnCheck() {
        //  取得 ID
        string strID = PlayerPrefs.GetString("ID");
		
		// Account, point and server must all be set before anything is posted. The class id is not
		// checked here, though Turn posts it.
		if(str_Account == string.Empty || str_Point == string.Empty || str_GameServerId == string.Empty) {
			_MainControl.SetMessageBox("資料未完整");
		}
		else {
		
			// An empty stored ID means no member is logged in, so no transfer is posted.
			if(strID == string.Empty) {
				_MainControl.SetMessageBox("請先登入會員");
			}
			else {
				// Turn
            	Turn();
			}
}
    }

    void Turn() {
        _MainControl._BolLoading = true;
        strAPIConnect = PlayerPrefs.GetString("APIConnect");
        WWWForm form = new WWWForm();
        form.AddField("ID", PlayerPrefs.GetString("ID"));
        form.AddField("Phone", PlayerPrefs.GetString("Phone"));
        form.AddField("uid", str_Account);
        form.AddField("gametype", str_GameClassId);
        form.AddField("serverid", str_GameServerId);
        form.AddField("point", str_Point);
        WWW www = new WWW(strAPIConnect + "TurnPoint.php", form);
        StartCoroutine(LoadTurn(www));
    }

    IEnumerator LoadTurn(WWW w) {
        yield return w;
        if(w.error == null) {
            strJson = w.text;
            SetTurn();
        } else {
            _MainControl._BolLoading = false;
            _MainControl.SetMessageBox("請確認網路是否順暢");
        }
    }

    void SetTurn() {
        JsonData[] json = JsonReader.Deserialize<JsonData[]>(strJson);
        // Each returned entry's Msg is shown in a message box whatever its State.
        foreach(JsonData d in json) {
            if(d.State == "1") {
                _MainControl.SetMessageBox(d.Msg);
            } else {
                _MainControl.SetMessageBox(d.Msg);
            }
        }
        _MainControl._BolLoading = false;
        _MainControl._BolStoragePoint = true;
        GC.Collect();
    }
    #endregion
}
