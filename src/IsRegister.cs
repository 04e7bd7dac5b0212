/*
 * Looks up a member by phone: Login posts the number to IsRegister.php, Load waits for the reply,
 * and SetInfo copies the member's fields into PlayerPrefs, where other screens read them back,
 * such as "ID" for requests and "Phone" for verification.
 */
using UnityEngine;
using System.Collections;

public class IsRegister : MonoBehaviour {

    public MainControl _MainControl;

    public UIInput _inputPhone;

    string strAPIConnect;
    string strJson;
    public class JsonData
    {
        public string State;
        public string Name;
        public string Phone;
        public string Point;
        public string ID;
        public string DragonDiamond;
        public string DumplingPoint;

    }
    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
	}
	public void Login(string strPhone) {
        // Does not raise the loading flag itself, though SetInfo and the error path clear it.
        strAPIConnect = PlayerPrefs.GetString("APIConnect");

        WWWForm form = new WWWForm();
        form.AddField("Phone", strPhone);
        WWW w = new WWW(strAPIConnect + "IsRegister.php", form);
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
        JsonData[] json = JsonFx.Json.JsonReader.Deserialize<JsonData[]>(strJson);

        foreach (JsonData dat in json)
        {
            // Only State "1" has an effect; any other State leaves PlayerPrefs, the input and the
            // screen unchanged and shows no message.
            if (dat.State == "1")
            {
                PlayerPrefs.SetString("ID", dat.ID);
                PlayerPrefs.SetString("Phone", dat.Phone);
                PlayerPrefs.SetString("Name", dat.Name);
                PlayerPrefs.SetString("Point", dat.Point);
                PlayerPrefs.SetString("DragonDiamond", dat.DragonDiamond);
                PlayerPrefs.SetString("DumplingPoint", dat.DumplingPoint);
                _inputPhone.value = string.Empty;
                // The values are saved before BtnLogin runs, so anything it reads from PlayerPrefs
                // already holds the new member.
                _MainControl.BtnLogin();
               
            }
        }
        _MainControl._BolLoading = false;
        System.GC.Collect();
    }
    
}
