/*
 * Fills MainControl's dumpling popup with the gifts returned for a given gift ID. Create raises
 * the loading flag and posts GiftID to DumplingList.php. Load passes the response to SetInfo,
 * which rebuilds the popup items and the parallel _NeedDumpling list, selects the first item and
 * clears the flag. PopChange reads UIPopupList.current and stores the selection as a one-based
 * string in MainControl.strDumplingType.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class CreateDumpling : MonoBehaviour
{
    public MainControl _MainControl;

    public class JsonData
    {
        public string GiftName;
        public string GiftCount;
        public string NeedDumpling;
    }

    string strAPIConnect;
    string strJson;
    public ArrayList _NeedDumpling;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Create(string GiftID)
    {
        _MainControl._BolLoading = true;
        strAPIConnect = PlayerPrefs.GetString("APIConnect");
        WWWForm form = new WWWForm();
        form.AddField("GiftID", GiftID);
        WWW w = new WWW(strAPIConnect + "DumplingList.php", form);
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
        _MainControl._PopDumpling.items.Clear();
        _MainControl._PopDumpling.value = string.Empty;
        _MainControl.strDumplingType = "1";
        _NeedDumpling = new ArrayList();
        JsonData[] _jsondata = JsonFx.Json.JsonReader.Deserialize<JsonData[]>(strJson);
        foreach (JsonData item in _jsondata)
        {
            _MainControl._PopDumpling.items.Add(item.GiftName + " 需要金粽：" + item.NeedDumpling);
            _NeedDumpling.Add(item.NeedDumpling);
        }
        _MainControl._PopDumpling.value = _MainControl._PopDumpling.items[0];

        _MainControl._BolLoading = false;
    }

    public void PopChange()
    {
        // Example: with three items and the second selected, IndexOf gives 1 and the type becomes
        // "2". SetInfo sets "1" to match the first item it selects.
        _MainControl.strDumplingType = (UIPopupList.current.items.IndexOf(UIPopupList.current.value) + 1).ToString();
    }
}
