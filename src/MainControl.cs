/*
 * Runs the NGUI front end of a single-scene Android app. It covers a home page with a rotating
 * banner and activity details, a member panel that slides in beside it, and prize, game list,
 * mission and point-storage pages, all sharing one message box. Most handlers read
 * UIButton.current.name, either to pick a menu or as an integer index into lists held by the
 * Create* components, and then fill the shared detail view with that item's images, text and
 * links. Requests go through helper components, while _BolLoading shows the loading overlay, and
 * Update locks input by changing the camera's event mask. i_MainLevel remembers which list opened
 * the detail view, so BtnBackHome can return to it. The stored "Phone" and "ID" values gate every
 * action that needs a logged-in member.
 */
using UnityEngine;
using System;
using System.Timers;
using System.Collections;
using System.Text.RegularExpressions;
using GoogleMobileAds.Api;
using JsonFx.Json;
using MyCard.Purchase;

public class MainControl : MonoBehaviour {
	
	#region public variables
	public UIRoot _root;
	public UICamera _Camera;
	// Search Box
	public UISprite _SprHomeBG;
	public UIGrid _GridHomeChild;
	public UICenterOnChild _centerHomeBanner;
	// Control Other Script
	public CreateHomeBanner _CreateHomeBanner;
	public CreateActivityInfo _CreateActivityInfo;
	public CreatePrizes _CreatePrizes;
	public CreateGameList _CreateGameList;
	public CreateMission _CreateMission;
	public TurnPoint _TurnPoint;
	public QueryPoint _QueryPoint;
	public ProblemService _ProblemService;
	public MissionGift _MissionGift;
	public PrizesGift _PrizesGift;
	public EverydayPoint _EverydayPoint;
	public Authenticate _Authenticate;
	public QueryBid _QueryBid;
	public QueryLotto _QueryLotto;
	public Lotto _Lotto;
	public CreateDumpling _CreateDumpling;
	public Register _Register;
	public IsRegister _IsRegister;
	public MyCard_SDK_Plugin _MyCard_SDK_Plugin;
	// Image Box
	public WebImage _ImageHomeIcon;
	public WebImage _ImageHomeChild1;
	public WebImage _ImageHomeChild2;
	public WebImage _ImageHomeChild3;
	public WebImage _ImageHomeMissionIcon;
	public WebImage _ImageHomeBidIcon;
	public WebImage _ImageHomeLottoIcon;
	public WebImage _ImageTeach;

	// Object Box
	public GameObject _ObjHome;
	public GameObject _ObjHomeEvent;
	public GameObject _ObjHomeMission;
	public GameObject _ObjHomeChild;
	public GameObject _ObjHomeChildScrollView1;
	public GameObject _ObjHomeChildScrollView2;
	public GameObject _ObjHomeChildScrollViewMission;
	public GameObject _ObjHomeChildScrollViewBid;
	public GameObject _ObjHomeChildScrollViewLotto;
	public GameObject _ObjHomeChildLabUrl;
	public GameObject _ObjHomeChildBtnExchange;
	public GameObject _ObjHomeChildBtnMission;
	public GameObject _ObjHomeChildLabDumpling;
	public GameObject _ObjPrizes;
	public GameObject _ObjGameList;
	public GameObject _ObjGameListItem;
	public GameObject _ObjGameListConstellation;
	public GameObject _ObjMission;
	public GameObject _ObjStoragePoint;
	public GameObject _ObjStoragePointStore;
	public GameObject _ObjStoragePointTurn;
	public GameObject _ObjStoragePointAuthenticate;
	public GameObject _ObjStoragePointAuthenticate1;
	public GameObject _ObjStoragePointAuthenticateModify;
	public GameObject _ObjStoragePointAuthenticateSendSMS;
	public GameObject _ObjMember;
	public GameObject _ObjMemberInLogin;
	public GameObject _ObjMemberInLogout;
	public GameObject _ObjMemberLogin;
	public GameObject _ObjMemberRegister;
	public GameObject _ObjMemberSMS;
	public GameObject _ObjMemberInfo;
	public GameObject _ObjMemberReturn;
	public GameObject _ObjMemberQueryPoint;
	public GameObject _ObjMemberFixPwd;
	public GameObject _ObjMemberForget;
	public GameObject _ObjBack;
	public GameObject _ObjLogo;
	public GameObject _ObjTitle;
	public GameObject _ObjMemberTitle;
	public GameObject _ObjMessageBox;
	public GameObject _ObjMessageBoxBtnOk;
	public GameObject _ObjMessageBoxInputCode;
	public GameObject _ObjMessageBoxIsBuy;
	public GameObject _ObjLoading;
	public GameObject _ObjChoosePoint;
	public GameObject _ObjTurnTeach;
	public GameObject _ObjTopBarMember;
	public GameObject _ObjMemberCheckInfo;
	public GameObject _ObjQueryBid;
	public GameObject _ObjQueryLotto;
	
	// Label Box
	public UILabel _labTitle;
	public UILabel _labMemberTitle;
	public UILabel _labMemberInfo;
	public UILabel _labActivityInfo;
	public UILabel _labActivitySizeVersion;
	public UILabel _labPrizesInfo;
	public UILabel _labGameInfo;
	public UILabel _labMessage;
	public UILabel _labGamePoint;
	public UILabel _labTopBarLabMember;
	public UILabel _labActivityMissionInfo;
	public UILabel _labActivityBidInfo;
	public UILabel _labActivityBidSizeVersion;
	public UILabel _labActivityLottoInfo;
	public UILabel _labActivityLottoSizeVersion;
	
	// Input Box
	public UIInput _inputMessageCode;
	
	// Botton Box
	public UIButton btnMission;
	public UIButton _btnMessageOK;
	
	// popItem
	public UIPopupList _PopDumpling;
	
	// Rigidbody2D
	public Rigidbody2D _Rb2dHome;
	public Rigidbody2D _Rb2dMember;
	#endregion
	
	#region private variables
	/// <summary>
	/// Horizontal velocity that FixedUpdate gives both sliding panels: -5 while the member panel
	/// opens, +5 while it closes, and 0 once Update clamps them at an end stop.
	/// </summary>
	private float _fSpeed;
	/// <summary>
	/// Starts true so the loading overlay shows from launch; FirstIn clears it when no stored login
	/// exists, and Update mirrors it onto _ObjLoading every frame.
	/// </summary>
	public bool _BolLoading = true;
	/// <summary>
	/// True while the member panel is slid in; BtnMember flips it only after acting on the old
	/// value.
	/// </summary>
	private bool _BolMemberOpen;
	/// <summary>
	/// Agreement checkbox state, toggled by BtnRegisterCheck and required by BtnGoRegister before
	/// registering.
	/// </summary>
	private bool _BolRegisterCheck;
	/// <summary>
	/// Set by BtnStoragePoint after a payment starts, so the next opening of the member panel logs
	/// in again and refreshes the shown balances.
	/// </summary>
	public bool _BolStoragePoint;
	/// <summary>
	/// Raised by BtnGetMissionGift just before an install check; GetAndroidAPP consumes it to claim
	/// the mission instead of counting a bundle.
	/// </summary>
	public bool _BolGetMissionOpen;
	public bool _BolTurnPointOpen;
	
	/// <summary>
	/// Patterns used with Regex.IsMatch; each is anchored with ^ and $, so the whole input must
	/// match.
	/// </summary>
	public struct RegularExp
	{
		public const string Email = @"^[\w-]+(\.[\w-]+)*@[\w-]+(\.[\w-]+)+$";
		/// <summary>
		/// Exactly ten digits that start with "09": "0912345678" matches, while "912345678" and
		/// "09123456789" do not.
		/// </summary>
		public const string Mobile = @"^[0]{1}[9]{1}[0-9]{8}$";
		/// <summary>
		/// Digits only, with at least one non-zero digit: "007" and "10" match, while "0" and "" do
		/// not.
		/// </summary>
		public const string PlusInteger = @"^[0-9]*[1-9][0-9]*$";
	}
	
	/// <summary>
	/// Timestamp of the last payment started in BtnStoragePoint, used to build the transaction id.
	/// </summary>
	private DateTime dt1 = new DateTime();
	/// <summary>
	/// Links and download targets of the item currently shown in the detail view. They are set when
	/// an item opens and read later by BtnHomeUrl, MissionUrl, BtnDownGoogle and BtnDownAPK.
	/// </summary>
	private string strFBUrl;
	private string strUrl;
	private string strGooglePlay;
	private string strAPK;
	/// <summary>
	/// Current mission and gift ids plus the mission's app bundle, kept between opening an item and
	/// pressing its claim or exchange button.
	/// </summary>
	private string strMissionId;
	private string strGiftId;
	private string strMissionBundleID;
	private string strGiftNeedDiamond;
	/// <summary>
	/// Packages reported to GetAndroidAPP while the mission list is visible.
	/// </summary>
	public ArrayList _bundleIDList = new ArrayList ();
	
	/// <summary>
	/// When this differs from the empty string, BtnCloseMessageBox opens it as a URL instead of
	/// closing the box.
	/// </summary>
	public string strMessageUrl;
	public string strFinishDate;
	/// <summary>
	/// Active mission and gift tab names; both start at "1" to match the tab each page opens on.
	/// </summary>
	private string strMissionList = "1";
	private string strGiftList = "1";
	
	/// <summary>
	/// Which list opened the detail view: 2 for missions, 3 for prizes, 4 for the game list, and 0
	/// otherwise. BtnBackHome uses it.
	/// </summary>
	private int i_MainLevel;
	/// <summary>
	/// Count of bundles confirmed by the install callbacks; reaching _CreateMission.i_BundleCount
	/// triggers SetInfo2.
	/// </summary>
	public int i_Bundle;
	
	/// <summary>
	/// "1" only on prize tab 3. That tab redeems immediately without a confirmation and records
	/// each gift's finish date.
	/// </summary>
	public string strQueryCode = "0";
	/// <summary>
	/// One-based dumpling option; BtnGetGift reads _NeedDumpling at this value minus one, so "1"
	/// reads index 0.
	/// </summary>
	public string strDumplingType = "1";
	public string strDumplingNeed = "0";
	
	/// <summary>
	/// Step direction of the banner carousel, +1 or -1, reversed at either end by MoveHomeBanner.
	/// </summary>
	private int i_MoveBanner = 1;
	#endregion
	
	#region create everything
	/// <summary>
	/// Seeds the preference keys later code reads: a random code taken from the current millisecond
	/// (0 to 999), the API base from the APIConnect environment variable with a fixed fallback, and
	/// the platform name. BtnLogout calls it again after wiping all preferences, so these keys
	/// exist again.
	/// </summary>
	void Awake ()
	{
		// set RandomCode
		PlayerPrefs.SetInt ("RandomCode", System.DateTime.Now.Millisecond);
		// Set API connect
		PlayerPrefs.SetString ("APIConnect", Environment.GetEnvironmentVariable ("APIConnect") ?? "http://203.0.113.10/lorletix/");
		// Set Plat
		PlayerPrefs.SetString ("Plat", "Android");
	}
	#endregion

	
	#region start
	/// <summary>
	/// The banner ad and the home banner are created first, then push registration is requested.
	/// </summary>
	void Start ()
	{
		//Home在首頁的Banner
		AdBanner ();
		// call Create script
		_CreateHomeBanner.Create ();
		//註冊Push
		RegisterPushNotification ();
	}

	/// <summary>
	/// Starts push registration through the Android plugin only when no id is stored yet; the id is
	/// stored later when it arrives in GCM_message.
	/// </summary>
	void RegisterPushNotification()
	{
		string strPushId = PlayerPrefs.GetString ("PushRegister");
		if (strPushId == string.Empty)
		{
			AndroidJavaClass myObject = new AndroidJavaClass ("com.lorletix.mobileAPK.UnityMainFuntion");
			myObject.CallStatic ("StartGCM", SystemInfo.deviceUniqueIdentifier);
		}
	}
	
	// Android Buffer ID
	void GCM_message(string str)
	{
		// A non-empty registration id is saved so later launches skip registration. An empty one
		// restarts registration, which repeats until an id arrives.
		if (str != string.Empty)
		{
			PlayerPrefs.SetString ("PushRegister", str);
		}
		else
		{
			// if can't get RegisterID then startGCM
			RegisterPushNotification();
		}
	}

	/// <summary>
	/// Asks the Android plugin whether a package is installed. The answer comes back asynchronously
	/// through the string callbacks below, not as a return value.
	/// </summary>
	public void GoisAppInstalled(string strBundleID)
	{
		AndroidJavaClass myObject = new AndroidJavaClass ("com.lorletix.mobileAPK.UnityMainFuntion");
		myObject.CallStatic ("isAppInstalled", strBundleID);
	}

	/// <summary>
	/// Install-check answer. "yes" marks the mission button as done with the task_02 sprite and
	/// counts one more confirmed bundle; when the count equals the mission list's bundle count, the
	/// mission list is refreshed with SetInfo2. Any other answer leaves the state as it is.
	/// </summary>
	void isAppInstalled(string strIs)
	{
		// Set mission button if user had install app
		if (strIs == "yes")
		{
			btnMission.normalSprite = "task_02";
			i_Bundle ++;
			if (_CreateMission.i_BundleCount == i_Bundle)
			{
				_CreateMission.SetInfo2 ();
			}
		}
		else
		{
			
		}
	}

	/// <summary>
	/// Package report. If a mission claim is waiting, it claims the mission through GoMissionKeep
	/// and clears the flag, so only one claim is made per press. Otherwise, while the mission list
	/// is visible, the package is recorded and counted like an install confirmation.
	/// </summary>
	void GetAndroidAPP(string strPackage)
	{
		if (_BolGetMissionOpen)
		{
			_BolLoading = true;
			_CreateMission.GoMissionKeep(strMissionId);
			_BolGetMissionOpen = false;
		}
		// add package to list
		else if (NGUITools.GetActive(_ObjMission))
		{
			i_Bundle ++;
			_bundleIDList.Add (strPackage);	
			if (_CreateMission.i_BundleCount == i_Bundle)
			{
				_CreateMission.SetInfo2 ();
			}
		}
	}
		
	#endregion

	
	#region Update
	void Update()
	{
		// Keeps the home background as tall as the root's manual height, so it fills the screen
		// whatever the aspect ratio.
		if (_root.manualHeight != _SprHomeBG.height)
		{
			_SprHomeBG.height = _root.manualHeight;
		}
		
		// Animation
		if (_Rb2dHome.transform.localPosition.x < -322)
		{
			// End stop for the slide: the home panel never travels past -322, and at that point
			// the member panel is snapped to 0, fully shown, and the motion stops.
			_fSpeed = 0;
			_Rb2dHome.transform.localPosition = new Vector3 (-322f, 0f, 0f);
			_Rb2dMember.transform.localPosition = new Vector3 (0f, 0f, 0f);
		}
		else if (_Rb2dHome.transform.localPosition.x > 0)
		{
			// Opposite end stop: the home panel rests at 0 and the member panel is parked
			// off-screen at 320.
			_fSpeed = 0;
			_Rb2dHome.transform.localPosition = new Vector3 (0f, 0f, 0f);
			_Rb2dMember.transform.localPosition = new Vector3 (320f, 0f, 0f);
		}
		
		// Loading Anmiation
		if (_BolLoading) {
			// The overlay follows _BolLoading every frame, so callers only need to set the flag.
			_ObjLoading.SetActive (true);	
		} else {
			_ObjLoading.SetActive (false);
		}
		
		// Lock UI
		if (NGUITools.GetActive (_ObjMessageBox) || NGUITools.GetActive (_ObjMemberCheckInfo) ||
		    NGUITools.GetActive (_ObjQueryBid) || NGUITools.GetActive (_ObjQueryLotto) ||
		    NGUITools.GetActive (_TurnPoint._objChooseGameServer)) {
			// Event mask 256 is 1 << 8, so while any dialog is up, only UI on layer 8 gets
			// touches. This check comes first, so dialogs win over the loading overlay.
			_Camera.eventReceiverMask.value = 256;
		} else if (NGUITools.GetActive (_ObjLoading)) {
			// Mask 0 blocks all input while the loading overlay shows.
			_Camera.eventReceiverMask.value = 0;
		} else if (NGUITools.GetActive (_ObjChoosePoint) || NGUITools.GetActive (_ObjTurnTeach)) {
			// Mask 512 is 1 << 9, so only layer 9 reacts while the point chooser or turn tutorial
			// is open.
			_Camera.eventReceiverMask.value = 512;
		} else
		{
			// -1 sets every bit, so every layer receives input again.
			_Camera.eventReceiverMask.value = -1;
		}
		
		// Change Grid Width
		if (_ImageHomeChild1.bol_End)
		{
			// Once the first detail image has loaded, the grid cells are sized to its shape: 325
			// wide for a landscape image and 185 for a portrait or square one. The grid is then
			// repositioned.
			if (_ImageHomeChild1.i_width > _ImageHomeChild1.i_height)
			{
				_GridHomeChild.cellWidth = 325;
			}
			else
			{
				_GridHomeChild.cellWidth = 185;
			}
			_GridHomeChild.repositionNow = true;
		}
	}
	#endregion
	
	/// <summary>
	/// The velocity is applied in the physics step, so both panels move together at _fSpeed until
	/// Update clamps them.
	/// </summary>
	void FixedUpdate() 
	{
		//Home		
		_Rb2dHome.velocity = new Vector2 (_fSpeed, 0f);
		_Rb2dMember.velocity = new Vector2 (_fSpeed, 0f);
	}
	
	#region Banner
	private void AdBanner()
	{
		// A smart-size banner is loaded at the bottom of the screen with a default request and no
		// targeting.
		BannerView bannerView = new BannerView("ca-app-pub-0000000000000000/0000000000", AdSize.SmartBanner, AdPosition.Bottom);
		AdRequest request = new AdRequest.Builder().Build();
		bannerView.LoadAd(request);
	}
	#endregion
	
	#region Navigation Home Banner
	#region HomeBanner Close & Open & Update
	
	/// <summary>
	/// Steps the home carousel one slide, but only while the home page is visible. Slide objects
	/// must be named by their integer index under the fixed grid path. The direction bounces
	/// between the ends: with 4 slides, i_Count is 3; centred on "2" and moving +1 gives 3, which
	/// flips the direction to -1, and the next steps go to 2, 1 and then 0, which flips it back to
	/// +1.
	/// </summary>
	void MoveHomeBanner()
	{
		if (NGUITools.GetActive (_ObjHome))
		{
			_centerHomeBanner.Recenter ();
			Transform tCenter;
			int i_Count = _CreateHomeBanner.count - 1;
			int i_Num = int.Parse (_centerHomeBanner.centeredObject.name) + i_MoveBanner;
			if (i_Num == 0)
			{
				i_MoveBanner = 1;
			}
			else if (i_Num == i_Count)
			{
				i_MoveBanner = -1;
			}
			tCenter = GameObject.Find ("Home/Banner/Scroll View/Grid/" + i_Num).transform;
			_CreateHomeBanner._Grid.GetComponent<UICenterOnChild> ().CenterOn (tCenter);
		}
	}
	#endregion
	#endregion
	
	#region navigation Menu game meun
	#region game Meun Close & Open & Update
	/// <summary>
	/// Resets every page to hidden and shows the default detail scroll view again. It clears the
	/// title and the prize and game list items, then tears down the detail view, so each menu opens
	/// from a known state.
	/// </summary>
	void CloseGameMeun()
	{
		// Object Box
		_ObjHome.SetActive (false);
		_ObjHomeChild.SetActive (false);
		_ObjHomeChildScrollView1.SetActive (true);
		_ObjHomeChildScrollViewMission.SetActive (false);
		_ObjHomeChildScrollViewBid.SetActive (false);
		_ObjHomeChildScrollViewLotto.SetActive (false);
		_ObjPrizes.SetActive (false);
		_ObjGameList.SetActive (false);
		_ObjMission.SetActive (false);
		_ObjStoragePoint.SetActive (false);
		_ObjBack.SetActive (false);
		_ObjLogo.SetActive (false);
		
		// Label Box
		_labTitle.text = string.Empty;
		
		_CreatePrizes.delectitem ();
		_CreateGameList.delectitem ();
		
		HomeChildBack ();
	}
	/// <summary>
	/// Every menu button first resets all pages; the button's name then picks the page. The pages
	/// for "2", "3" and "4" start their list requests and show the loading overlay until those
	/// requests finish.
	/// </summary>
	public void BtnGameMeun ()
	{
		CloseGameMeun ();
		switch (UIButton.current.name)
		{
		case "Logo":
			// call Create script
			if (_BolMemberOpen)
			{
				// Closing the member panel first lets BtnBackHome skip its member branch.
				BtnMember ();
			}
			BtnBackHome ();
			break;
		case "2":
			strMissionList = "1";
			_ObjMission.SetActive (true);
			_CreateMission.Create ("1");
			_ObjBack.SetActive (true);
			_labTitle.text = "任務在手";
			_BolLoading = true;
			break;
		case "3":
			strGiftList = "1";
			strQueryCode = "0";
			_ObjPrizes.SetActive (true);
			_CreatePrizes.Create ("1");
			_ObjBack.SetActive (true);
			_labTitle.text = "獎品專區";
			_BolLoading = true;
			break;
		case "4":
			_ObjGameList.SetActive (true);
			_CreateGameList.Create ("Count");
			_ObjBack.SetActive (true);
			_labTitle.text = "遊戲資訊";
			_BolLoading = true;
			break;
		case "5":
			BtnStoragePointMeun ("5");
			break;
		case "6":
			// The point-transfer page opens only while _BolTurnPointOpen is set; otherwise a
			// maintenance message is shown and the home page returns.
			if (_BolTurnPointOpen)
			{
				BtnStoragePointMeun ("6");
			}
			else
			{
				SetMessageBox("轉點功能維護中！\n敬請見諒！");
				BtnBackHome ();
			}
			break;
		}
	}
	
	/// <summary>
	/// Back button. Inside the member panel, it leaves a member subpage for the member info, or
	/// closes the panel. Otherwise i_MainLevel says which list opened the detail view, so that list
	/// is reopened and the level is reset to 0. With no level set, it returns to the home page.
	/// </summary>
	public void BtnBackHome ()
	{
		// Check Member Open
		if (_BolMemberOpen)
		{
			// Check Member childAct
			if (NGUITools.GetActive (_ObjMemberReturn) || NGUITools.GetActive (_ObjMemberQueryPoint) || NGUITools.GetActive (_ObjMemberFixPwd))
			{
				_QueryPoint.labInfo.text = string.Empty;
				_ObjMemberQueryPoint.SetActive (false);
				_ObjMemberReturn.SetActive (false);
				_ObjMemberFixPwd.SetActive (false);
				_ObjMemberInfo.SetActive (true);
			}
			else
			{
				BtnMember ();
			}
		}
		else if (i_MainLevel == 4)
		{
			_ObjHomeChild.SetActive (false);
			HomeChildBack ();
			_ObjGameList.SetActive (true);
			_labTitle.text = "遊戲資訊";
			i_MainLevel = 0;
		}
		else if (i_MainLevel == 3)
		{
			_ObjHomeChild.SetActive (false);
			HomeChildBack ();
			_ObjPrizes.SetActive (true);
			_labTitle.text = "獎品專區";
			i_MainLevel = 0;
		}
		else if (i_MainLevel == 2)
		{
			_ObjHomeChild.SetActive (false);
			HomeChildBack ();
			_ObjMission.SetActive (true);
			_labTitle.text = "任務在手";
			i_MainLevel = 0;
		}
		else
		{
			// Open main meun
			CloseGameMeun ();
			_ObjHome.SetActive (true);
			_ObjLogo.SetActive (true);
		}
	}
	#endregion
	#endregion
	
	#region navigation Member meun
	#region Member Open & Logout
	/// <summary>
	/// Toggles the member panel by setting the slide direction; Update then clamps the panels at
	/// their end stops. Every check inside sees the state from before the toggle, because the flag
	/// flips only at the end.
	/// </summary>
	public void BtnMember ()
	{
		_ObjTitle.SetActive (false);
		_ObjMemberTitle.SetActive (false);
		
		// The default detail scroll view must not show under the member panel when a bid or lotto
		// view is active. The mission view is left untouched.
		if (NGUITools.GetActive (_ObjHomeChildScrollViewBid) || NGUITools.GetActive (_ObjHomeChildScrollViewLotto))
		{
			_ObjHomeChildScrollView1.SetActive (false);
		}
		else if (NGUITools.GetActive (_ObjHomeChildScrollViewMission))
		{
			// Do nothing~~
		}
		else
		{
			_ObjHomeChildScrollView1.SetActive (true);
			
		}
		
		// if member meun open
		if (_BolMemberOpen)
		{
			// Closing: slide right and put the normal title back; on the home page, the logo
			// returns in place of the Back button.
			_fSpeed = 5;
			_ObjTitle.SetActive (true);
			if (NGUITools.GetActive (_ObjHome))
			{
				_ObjLogo.SetActive (true);
				_ObjBack.SetActive (false);
			}
		}
		else
		{
			// Opening: slide left and show the member title. A pending payment triggers a fresh
			// login, so the shown balances update.
			_fSpeed = -5;
			_ObjMemberTitle.SetActive (true);
			// check storagepoint
			if (_BolStoragePoint)
			{
				string strPhone = PlayerPrefs.GetString ("Phone");
				_BolLoading = true;
				_IsRegister.Login (strPhone);
			}
			// close homeControl Y scrollview
			if (NGUITools.GetActive (_ObjHomeChildScrollView1))
			{
				_ObjHomeChildScrollView1.SetActive (false);
			}
			// display back and logo when inside homechild ScrollView
			if (NGUITools.GetActive (_ObjMemberReturn) || NGUITools.GetActive (_ObjMemberQueryPoint) || NGUITools.GetActive (_ObjMemberFixPwd))
			{
				_ObjLogo.SetActive (false);
				_ObjBack.SetActive (true);
			}
		}
		_BolMemberOpen = !_BolMemberOpen;
	}
	#endregion
	#endregion
	
	#region FristIn Method
	/// <summary>
	/// Auto login when a phone is stored and the SMS code is not "0". Because an unset code reads
	/// as "", not "0", a stored phone alone is enough. Without a phone, the overlay is just
	/// cleared. Either way, the banner starts rotating after 1 second and then every 4 seconds.
	/// </summary>
	public void FirstIn()
	{
		string strPhone = PlayerPrefs.GetString ("Phone");
		string strSMSCode = PlayerPrefs.GetString ("SMScode");
		// checked auto login
		if (strPhone == string.Empty || strSMSCode == "0")
		{
			// stop loading, let user click Member then start login
			_BolLoading = false;
		}
		else
		{
			_IsRegister.Login (strPhone);
		}
		
		
		//home Banner 定時播放
		InvokeRepeating ("MoveHomeBanner", 1f, 4f);
	}
	#endregion
	
	#region BtnChooseMeun
	
	#region send Problem Botton Event
	public void BtnSendProblem()
	{
		// Trimming first means input made only of whitespace counts as empty and is not sent.
		if (_ProblemService._inputProblemInfo.value.Trim().Length == 0)
		{
			SetMessageBox ("回報問題不得空白");
		}
		else 
		{
			_ProblemService.SendProblem ();
		}
	}
	#endregion
	
	#region Member meun
	// when click login, meun change to login
	public void BtnLogin()
	{
		// Logged-in view of the member panel. It builds the info text from the stored member
		// fields and passes the member's ID and name to the payment plugin, so later transactions
		// carry them. It also swaps the top-bar login button for a greeting.
		_ObjMemberRegister.SetActive (false);
		_ObjMemberSMS.SetActive (false);
		_ObjMemberLogin.SetActive (true);
		_labMemberTitle.text = "會員專區";
		
		string strName = PlayerPrefs.GetString ("Name");
		string strId = PlayerPrefs.GetString ("ID");
		string strPoint = PlayerPrefs.GetString ("Point");
		string strDragonDiamond = PlayerPrefs.GetString ("DragonDiamond");
		string strDumlingPoint = PlayerPrefs.GetString ("DumplingPoint");
		
		_ObjMemberInLogin.SetActive (true);
		_ObjMemberInLogout.SetActive (false);
		_labMemberInfo.text = "會員名稱：" + strName + "\n\n會員ID：" + strId + "\n\n行動龍點數：" + strPoint
			+ "\n\n龍鑽：" + strDragonDiamond  + "\n\n金粽：" + strDumlingPoint;
		
		_MyCard_SDK_Plugin.Character_ID = strId;
		_MyCard_SDK_Plugin.Character_Name = strName;
		
		_ObjTopBarMember.SetActive (false);
		_labTopBarLabMember.text = "你好，\n" + strName;
	}

	//when bool Register true
	public void BtnSMS()
	{
		// Shows only the SMS code page, hiding login and register.
		_ObjMemberLogin.SetActive (false);
		_ObjMemberRegister.SetActive (false);
		_ObjMemberSMS.SetActive (true);
	}

	public void BtnGoSMS()
	{
		// The code must be exactly 6 characters long; its content is not checked here.
		if (_Register._inputSMS.value.Length == 6)
		{
			_Register.SMS ();
			_BolLoading = true;
		}
		else
		{
			SetMessageBox ("請確認認證碼是否正確");
		}	
	}

	public void BtnSMSback()
	{
		_ObjMemberLogin.SetActive (true);
		_ObjMemberSMS.SetActive (false);
	}

	public void BtnGoLogin()
	{
		// The empty password is checked first; then the phone must pass IsMobile before the login
		// request is sent.
		if (_Register._inputLoginPassword.value == string.Empty)
		{
			SetMessageBox ("未輸入密碼");
		}
		else if (IsMobile (_Register._inputLoginPhone.value))
		{
			_Register.GoLogin ();
			_BolLoading = true;
		}
		else
		{
			SetMessageBox ("帳號錯誤");
		}
	}
	//Logout botton Event
	public void BtnLogout()
	{
		// Logout clears the top bar and every stored preference. It then reruns Awake, so
		// RandomCode, APIConnect and Plat exist again for later requests.
		_labTopBarLabMember.text = string.Empty;
		_ObjMemberInLogin.SetActive (false);
		_ObjMemberInLogout.SetActive (true);
		_ObjTopBarMember.SetActive (true);
		PlayerPrefs.DeleteAll ();
		Awake ();
	}
	// if not Register, when set Register Meun, else meun back to login
	public void BtnRegister()
	{
		// Toggles between the login and register forms, retitling the panel to match.
		if (NGUITools.GetActive (_ObjMemberRegister))
		{
			_ObjMemberRegister.SetActive (false);
			_ObjMemberLogin.SetActive (true);
			_labMemberTitle.text = "會員專區";
		}
		else
		{
			_ObjMemberRegister.SetActive (true);
			_ObjMemberLogin.SetActive (false);
			_labMemberTitle.text = "會員註冊";
		}
	}

	public void BtnGoRegister()
	{
		// Checks run in order and only the first failure is shown: nickname, password match,
		// password length of at least 6, terms accepted, and a valid phone.
		if(_Register._inputName.value == string.Empty)
		{
			SetMessageBox ("未輸入暱稱");
		}
		else if (_Register._inputRegisterPassword.value != _Register._inputRegisterPassword2.value)
		{
			SetMessageBox ("密碼與確認密碼不相符");
		}
		else if (_Register._inputRegisterPassword.value.Length < 6)
		{
			SetMessageBox ("密碼不到六碼");
		}
		else if (!_BolRegisterCheck)
		{
			SetMessageBox ("未同意行動龍會員條款");
		}
		else if (IsMobile (_Register._inputRegisterPhone.value))
		{
			_BolLoading = true;
			_Register.GoRegister ();
		}
		else
		{
			SetMessageBox ("帳號錯誤，請重新確認");
		}
	}

	/// <summary>
	/// Flips the terms-accepted flag on each press of the checkbox.
	/// </summary>
	public void BtnRegisterCheck()
	{
		_BolRegisterCheck = !_BolRegisterCheck;
	}
	
	public void BtnOpenMemberCheckInfo()
	{
		_ObjMemberCheckInfo.SetActive (true);
	}

	// if not forget, meun change to forget  else meun back to login
	public void BtnForget()
	{
		// Toggles between the login and forgotten-password forms, like BtnRegister.
		if (NGUITools.GetActive (_ObjMemberForget))
		{
			_ObjMemberForget.SetActive (false);
			_ObjMemberLogin.SetActive (true);
			_labMemberTitle.text = "會員專區";
		}
		else
		{
			_ObjMemberForget.SetActive (true);
			_ObjMemberLogin.SetActive (false);
			_labMemberTitle.text = "忘記密碼";
		}
	}

	#endregion
	
	#region Home meun
	#region Home Info
	/// <summary>
	/// Shows one home section by button name: "Item1" shows the event section and "Item3" the
	/// mission section. "Item2" and unknown names leave both hidden.
	/// </summary>
	public void BtnHomeMeun ()
	{
		_ObjHomeEvent.SetActive (false);
		_ObjHomeMission.SetActive (false);
		switch (UIButton.current.name)
		{
		case "Item1":
			_ObjHomeEvent.SetActive (true);
			break;
		case "Item2":
			break;
		case "Item3":
			_ObjHomeMission.SetActive (true);
			break;
		}
	}
	#endregion
	#region Activity Info
	public void BtnHomeChildInfo()
	{
		// The button name is the item's index in the activity lists; a name that is not a number
		// makes int.Parse throw FormatException. An activity with empty info text just opens its
		// link outside the app instead of showing details.
		int i_Num = int.Parse (UIButton.current.name);
		if (_CreateActivityInfo._InfoList [i_Num].ToString () == string.Empty)
		{
			strUrl = _CreateActivityInfo._LinkList[i_Num].ToString ();
			Application.OpenURL (strUrl);
		}
		else
		{
			_labTitle.text = UIButton.current.GetComponentInChildren<UILabel>().text;
			_ObjHome.SetActive (false);
			_ObjHomeChild.SetActive (true);
			_ObjLogo.SetActive (false);
			_ObjBack.SetActive (true);
			// The image list entry must hold at least three images; download entry 0 is the store
			// link and entry 1 is the APK link.
			_ImageHomeIcon.Replace(_CreateActivityInfo._IconList[i_Num].ToString ());
			_ImageHomeChild1.Replace(_CreateActivityInfo._ImageList[i_Num][0]);
			_ImageHomeChild2.Replace(_CreateActivityInfo._ImageList[i_Num][1]);
			_ImageHomeChild3.Replace(_CreateActivityInfo._ImageList[i_Num][2]);
			strFBUrl = _CreateActivityInfo._FBLinkList[i_Num].ToString ();
			strUrl = _CreateActivityInfo._LinkList[i_Num].ToString ();
			strGooglePlay = _CreateActivityInfo._DownLoadList[i_Num][0];
			strAPK = _CreateActivityInfo._DownLoadList[i_Num][1];
			string strInfo = _CreateActivityInfo._InfoList[i_Num].ToString ();
			// The stored text uses the two characters "/n" as line breaks, and they are turned
			// into real newlines here.
			strInfo = strInfo.Replace ("/n", "\n");
			_labActivityInfo.text = strInfo;
			_labActivitySizeVersion.text = "版本：" + _CreateActivityInfo._VersionList[i_Num].ToString () + "\n檔案大小：" + _CreateActivityInfo._SizeList[i_Num].ToString () + "M";
			// Scrolls the detail view back to the top for the new item.
			_ObjHomeChildScrollView1.GetComponent<UIScrollView> ().ResetPosition ();
		}
	}
	/// <summary>
	/// Like BtnHomeChildInfo, but fills the bid layout and always shows details. It has no
	/// link-only case and sets no detail images.
	/// </summary>
	public void BtnHomeChildInfoBid()
	{
		_ObjHomeChildScrollView1.SetActive (false);
		_ObjHomeChildScrollViewBid.SetActive (true);
		_labTitle.text = UIButton.current.GetComponentInChildren<UILabel>().text;
		_ObjHome.SetActive (false);
		_ObjHomeChild.SetActive (true);
		_ObjLogo.SetActive (false);
		_ObjBack.SetActive (true);
		int i_Num = int.Parse (UIButton.current.name);
		_ImageHomeBidIcon.Replace(_CreateActivityInfo._IconList[i_Num].ToString ());
		strFBUrl = _CreateActivityInfo._FBLinkList[i_Num].ToString ();
		strUrl = _CreateActivityInfo._LinkList[i_Num].ToString ();
		strGooglePlay = _CreateActivityInfo._DownLoadList[i_Num][0];
		strAPK = _CreateActivityInfo._DownLoadList[i_Num][1];
		string strInfo = _CreateActivityInfo._InfoList[i_Num].ToString ();
		strInfo = strInfo.Replace ("/n", "\n");
		_labActivityBidInfo.text = strInfo;
		_labActivityBidSizeVersion.text = "版本：" + _CreateActivityInfo._VersionList[i_Num].ToString () + "\n檔案大小：" + _CreateActivityInfo._SizeList[i_Num].ToString () + "M";
		_ObjHomeChildScrollViewBid.GetComponent<UIScrollView> ().ResetPosition ();
	}
	/// <summary>
	/// Same as the bid variant, but uses the lotto layout and labels.
	/// </summary>
	public void BtnHomeChildInfoLotto()
	{
		_ObjHomeChildScrollView1.SetActive (false);
		_ObjHomeChildScrollViewLotto.SetActive (true);
		_labTitle.text = UIButton.current.GetComponentInChildren<UILabel>().text;
		_ObjHome.SetActive (false);
		_ObjHomeChild.SetActive (true);
		_ObjLogo.SetActive (false);
		_ObjBack.SetActive (true);
		int i_Num = int.Parse (UIButton.current.name);
		_ImageHomeLottoIcon.Replace(_CreateActivityInfo._IconList[i_Num].ToString ());
		strFBUrl = _CreateActivityInfo._FBLinkList[i_Num].ToString ();
		strUrl = _CreateActivityInfo._LinkList[i_Num].ToString ();
		strGooglePlay = _CreateActivityInfo._DownLoadList[i_Num][0];
		strAPK = _CreateActivityInfo._DownLoadList[i_Num][1];
		string strInfo = _CreateActivityInfo._InfoList[i_Num].ToString ();
		strInfo = strInfo.Replace ("/n", "\n");
		_labActivityLottoInfo.text = strInfo;
		_labActivityLottoSizeVersion.text = "版本：" + _CreateActivityInfo._VersionList[i_Num].ToString () + "\n檔案大小：" + _CreateActivityInfo._SizeList[i_Num].ToString () + "M";
		_ObjHomeChildScrollViewLotto.GetComponent<UIScrollView> ().ResetPosition ();
	}
	/// <summary>
	/// Fills the standard detail view from the home banner lists. The title comes from the banner's
	/// name list, not from the button's label.
	/// </summary>
	public void BtnHomeBanner()
	{
		_ObjHome.SetActive (false);
		_ObjHomeChild.SetActive (true);
		_ObjLogo.SetActive (false);
		_ObjBack.SetActive (true);
		int i_Num = int.Parse (UIButton.current.name);
		_labTitle.text = _CreateHomeBanner._NameList[i_Num].ToString ();
		_ImageHomeIcon.Replace(_CreateHomeBanner._IconList[i_Num].ToString ());
		_ImageHomeChild1.Replace(_CreateHomeBanner._ImageList[i_Num][0]);
		_ImageHomeChild2.Replace(_CreateHomeBanner._ImageList[i_Num][1]);
		_ImageHomeChild3.Replace(_CreateHomeBanner._ImageList[i_Num][2]);
		strFBUrl = _CreateHomeBanner._FBLinkList[i_Num].ToString ();
		strUrl = _CreateHomeBanner._LinkList[i_Num].ToString ();
		strGooglePlay = _CreateHomeBanner._DownLoadList[i_Num][0];
		strAPK = _CreateHomeBanner._DownLoadList[i_Num][1];
		string strInfo = _CreateHomeBanner._InfoList[i_Num].ToString ();
		strInfo = strInfo.Replace ("/n", "\n");
		_labActivityInfo.text = strInfo;
		_labActivitySizeVersion.text = "版本：" + _CreateHomeBanner._VersionList[i_Num].ToString () + "\n檔案大小：" + _CreateHomeBanner._SizeList[i_Num].ToString () + "M";
		_ObjHomeChildScrollView1.GetComponent<UIScrollView> ().ResetPosition ();
	}
	/// <summary>
	/// Bid layout variant of BtnHomeBanner.
	/// </summary>
	public void BtnHomeBannerBid()
	{
		_ObjHomeChildScrollView1.SetActive (false);
		_ObjHomeChildScrollViewBid.SetActive (true);
		_ObjHome.SetActive (false);
		_ObjHomeChild.SetActive (true);
		_ObjLogo.SetActive (false);
		_ObjBack.SetActive (true);
		int i_Num = int.Parse (UIButton.current.name);
		_labTitle.text = _CreateHomeBanner._NameList[i_Num].ToString ();
		_ImageHomeBidIcon.Replace(_CreateHomeBanner._IconList[i_Num].ToString ());
		strFBUrl = _CreateHomeBanner._FBLinkList[i_Num].ToString ();
		strUrl = _CreateHomeBanner._LinkList[i_Num].ToString ();
		strGooglePlay = _CreateHomeBanner._DownLoadList[i_Num][0];
		strAPK = _CreateHomeBanner._DownLoadList[i_Num][1];
		string strInfo = _CreateHomeBanner._InfoList[i_Num].ToString ();
		strInfo = strInfo.Replace ("/n", "\n");
		_labActivityBidInfo.text = strInfo;
		_labActivityBidSizeVersion.text = "版本：" + _CreateHomeBanner._VersionList[i_Num].ToString () + "\n檔案大小：" + _CreateHomeBanner._SizeList[i_Num].ToString () + "M";
		_ObjHomeChildScrollViewBid.GetComponent<UIScrollView> ().ResetPosition ();
	}
	/// <summary>
	/// Tears down the detail view. It stops each scroll view's spring so no motion continues, and
	/// puts the second scroll view back at the origin. It then calls OnDestroy on each image
	/// holder, clears the info texts, and finally unloads unused assets and forces a collection.
	/// </summary>
	private void HomeChildBack()
	{
		_ObjHomeChildBtnExchange.SetActive (false);
		_ObjHomeChildLabDumpling.SetActive (false);
		_ObjHomeChildLabUrl.SetActive (true);
		// Drag moblie
		_ObjHomeChildScrollView1.GetComponent<SpringPanel>().enabled = false;
		_ObjHomeChildScrollViewMission.GetComponent<SpringPanel>().enabled = false;
		_ObjHomeChildScrollViewBid.GetComponent<SpringPanel>().enabled = false;
		_ObjHomeChildScrollViewLotto.GetComponent<SpringPanel>().enabled = false;
		_ObjHomeChildScrollView2.GetComponent<SpringPanel>().enabled = false;
		_ObjHomeChildScrollView2.transform.localPosition = new Vector3 (0, 0, 0);
		
		// NGUITexture = null
		_ImageHomeChild1.OnDestroy ();
		_ImageHomeChild2.OnDestroy ();
		_ImageHomeChild3.OnDestroy ();
		_ImageHomeIcon.OnDestroy ();
		_ImageHomeMissionIcon.OnDestroy ();
		// labactinfo = string.Empty
		_labActivityInfo.text = string.Empty;
		_labActivityMissionInfo.text = string.Empty;
		//clear memory
		Resources.UnloadUnusedAssets ();
		GC.Collect ();
	}

	/// <summary>
	/// The button named "FBUrl" opens the item's social link; any other name opens its main link.
	/// </summary>
	public void BtnHomeUrl()
	{
		if (UIButton.current.name == "FBUrl")
		{
			Application.OpenURL (strFBUrl);
		}
		else
		{
			Application.OpenURL (strUrl);
		}
	}
	#endregion
	#endregion
	
	#region PrizesMeun
	#region Meun choose
	/// <summary>
	/// Switches the prize tab. Only tab "3" sets strQueryCode to "1", which changes how BtnGetGift
	/// redeems.
	/// </summary>
	public void BtnPrizesMeun()
	{
		_BolLoading = true;
		switch (UIButton.current.name)
		{
		case "1":
			_CreatePrizes.Create ("1");
			strGiftList = "1";
			strQueryCode = "0";
			break;
		case "2":
			_CreatePrizes.Create ("2");
			strGiftList = "2";
			strQueryCode = "0";
			break;
		case "3":
			_CreatePrizes.Create ("3");
			strGiftList = "3";
			strQueryCode = "1";
			break;
		}
	}
	#endregion
	#region Gift Info
	// Item OnClick Botton Event
	public void BtnPrizesChildInfo()
	{
		// Prize item tapped. Gift id "0" marks a placeholder and only shows a notice. Type "1"
		// gifts use the full detail layout with an exchange button; every other type reuses the
		// mission layout and its button. Either way, the gift id and its diamond cost are kept for
		// BtnGetGift.
		i_MainLevel = 3;
		int i_Num = int.Parse (UIButton.current.name);
		// Check Break link
		if (_CreatePrizes._GiftIdList [i_Num].ToString () == "0")
		{
			SetMessageBox ("敬請期待");
		}
		// Check item type == 1
		else if (_CreatePrizes._GiftTypeList [i_Num].ToString () == "1")
		{
			_ObjHomeChildScrollView1.SetActive (true);
			_ObjHomeChildScrollViewMission.SetActive (false);
			_ObjPrizes.SetActive (false);
			_ObjHomeChild.SetActive (true);
			_ObjHomeChildBtnExchange.SetActive (true);
			UIButton button = _ObjHomeChildBtnExchange.GetComponent<UIButton>();
			EventDelegate.Add (button.onClick, BtnGetGift);
			// 兌換按鈕
			_labTitle.text = _CreatePrizes._NameList[i_Num].ToString ();
			// strGiftId
			strGiftId = _CreatePrizes._GiftIdList[i_Num].ToString ();
			strGiftNeedDiamond = _CreatePrizes._GiftNeedDiamondList [i_Num].ToString ();
			
			// Set GiftType
			if (strGiftList == "1" || strGiftList == "2")
			{
				// The exchange sprite depends on the tab: tabs 1 and 2 share one look and tab 3
				// has its own.
				button.normalSprite = "exchange_button";
			}
			else if (strGiftList == "3")
			{
				button.normalSprite = "exchange_button2";
			}
			
			// GiftId = 20 and 21
			if (strGiftId == "20" || strGiftId == "21")
			{
				// 限時道具
				if (strGiftList == "1")
				{
					_ObjHomeChildLabDumpling.SetActive (true);
					_CreateDumpling.Create (strGiftId);
				}
				else
				{
					_ObjHomeChildLabDumpling.SetActive (false);
				}
			}
			else
			{
				_ObjHomeChildLabDumpling.SetActive (false);
			}
			
			// set info everywhere
			_ImageHomeIcon.Replace(_CreatePrizes._IconList[i_Num].ToString ());
			_ImageHomeChild1.Replace(_CreatePrizes._ImageList[i_Num][0]);
			_ImageHomeChild2.Replace(_CreatePrizes._ImageList[i_Num][1]);
			_ImageHomeChild3.Replace(_CreatePrizes._ImageList[i_Num][2]);
			// Set finishDate
			if (strQueryCode == "1")
			{
				strFinishDate = _CreatePrizes._FinishDateList[i_Num].ToString ();
			}
			strFBUrl = _CreatePrizes._FBLinkList[i_Num].ToString ();
			strGooglePlay = _CreatePrizes._DownLoadList[i_Num][0];
			strAPK = _CreatePrizes._DownLoadList[i_Num][1];
			string strInfo = _CreatePrizes._InfoList[i_Num].ToString ();
			strInfo = strInfo.Replace ("/n", "\n");
			_labActivityInfo.text = strInfo;
			_labActivitySizeVersion.text = "版本：" + _CreatePrizes._VersionList[i_Num].ToString () + "\n檔案大小：" + _CreatePrizes._SizeList[i_Num].ToString () + "M";
			_ObjHomeChildScrollView1.GetComponent<UIScrollView> ().ResetPosition ();
		}
		// other gift Type shows mission view
		else
		{
			_ObjHomeChildScrollView1.SetActive (false);
			_ObjHomeChildScrollViewMission.SetActive (true);
			_labTitle.text = _CreatePrizes._NameList[i_Num].ToString ();
			// strGiftId
			strGiftId = _CreatePrizes._GiftIdList[i_Num].ToString ();
			strGiftNeedDiamond = _CreatePrizes._GiftNeedDiamondList [i_Num].ToString ();
			_ObjPrizes.SetActive (false);
			_ObjHomeChild.SetActive (true);
			// Use mission info
			// reset onclick
			btnMission.onClick.Clear ();
			EventDelegate.Add (btnMission.onClick, BtnGetGift);
			_ImageHomeMissionIcon.Replace(_CreatePrizes._IconList[i_Num].ToString ());
			// Set finishDate
			if (strQueryCode == "1")
			{
				strFinishDate = _CreatePrizes._FinishDateList[i_Num].ToString ();
			}
			// set GiftType Button
			if (strGiftList == "1" || strGiftList == "2")
			{
				btnMission.normalSprite = "exchange_01";
			}
			else if (strGiftList == "3")
			{
				btnMission.normalSprite = "exchange_02";
			}
			string strInfo = _CreatePrizes._InfoList[i_Num].ToString ();
			strInfo = strInfo.Replace ("/n", "\n");
			_labActivityMissionInfo.text = strInfo;
			_ObjHomeChildScrollViewMission.GetComponent<UIScrollView> ().ResetPosition ();
		}
		// The main link is set after the branches, so even placeholder items update it.
		strUrl = _CreatePrizes._LinkList[i_Num].ToString ();
	}

	// Botton Event to getGift
	public void BtnGetGift()
	{
		// Redeems a gift, but only with a stored phone; otherwise it opens the member panel and
		// asks for login. The detail buttons "BtnExchange" and "BtnGoMission" use the kept
		// strGiftId. Any other name is a list index, which reselects the gift. On tab 3 the
		// request goes out at once; on other tabs the confirm button is rewired to BtnYesGetGift
		// and a confirmation shows the cost.
		string strPhone = PlayerPrefs.GetString ("Phone");
		if (strPhone != string.Empty)
		{
			// get gift by button
			if (UIButton.current.name == "BtnExchange" || UIButton.current.name == "BtnGoMission")
			{
				if (strQueryCode == "1")
				{
					_BolLoading = true;
					_PrizesGift.GetGift (strGiftId);
				}
				else
				{
					// btnmassage remove past event then set is by eventdelegate
					_btnMessageOK.onClick.RemoveAt (0);
					// The OK button's first handler is dropped and replaced, so confirming redeems
					// this gift rather than running an earlier action.
					EventDelegate.Add (_btnMessageOK.onClick, BtnYesGetGift);
					// 20 & 21 need dumpling points
					if (strGiftId == "20" || strGiftId == "21")
					{
						// Dumpling gifts show the cost of the chosen option; for example,
						// strDumplingType "2" shows _NeedDumpling[1].
						SetIsBuyMessage ("確認兌換此品項\n『" + _labTitle.text + "』\n金粽需求：" + _CreateDumpling._NeedDumpling [int.Parse (strDumplingType) - 1]);
					}
					// 滿天星 提額卡
					else if (strGiftId == "18" || strGiftId == "19")
					{
						// Gifts 18 and 19 add the note that a diamond shortfall is paid from
						// points.
						SetIsBuyMessage ("確認兌換此品項\n『" + _labTitle.text + "』\n龍鑽需求：" + strGiftNeedDiamond	+ "\n\n龍鑽不足的部分，會以行動龍點數扣點。");
					}
					else
					{
						SetIsBuyMessage ("確認兌換此品項\n『" + _labTitle.text + "』\n龍鑽需求：" + strGiftNeedDiamond);
					}
				}
			}
			// get gift by Items
			else
			{
				int i_Num = int.Parse (UIButton.current.name);
				strGiftId = _CreatePrizes._GiftIdList[i_Num].ToString ();
				if (strQueryCode == "1")
				{
					_BolLoading = true;
					strFinishDate = _CreatePrizes._FinishDateList[i_Num].ToString ();
					_PrizesGift.GetGift (strGiftId);
				}
				else
				{
					// btnmassage remove past event then set is by eventdelegate
					_btnMessageOK.onClick.RemoveAt (0);
					EventDelegate.Add (_btnMessageOK.onClick, BtnYesGetGift);
					// 18 & 19 if diamond is enought do not active 扣除行動龍點數1點
					if (strGiftId == "18" || strGiftId == "19")
					{
						SetIsBuyMessage ("確認兌換此品項\n『" + _CreatePrizes._NameList[i_Num].ToString () + "』\n龍鑽需求：" + _CreatePrizes._GiftNeedDiamondList[i_Num].ToString ()
						                 + "\n\n龍鑽不足的部分，會以行動龍點數扣點。");
					}
					else
					{
						SetIsBuyMessage ("確認兌換此品項\n『" + _CreatePrizes._NameList[i_Num].ToString () + "』\n龍鑽需求：" + _CreatePrizes._GiftNeedDiamondList[i_Num].ToString ());
					}
				}
			}
		}
		else
		{
			BtnMember ();
			SetMessageBox ("請先登入會員");
		}
	}

	/// <summary>
	/// Confirmed redemption: closes the box first, then sends the request for the kept gift id.
	/// </summary>
	public void BtnYesGetGift()
	{
		BtnCloseMessageBox ();
		_BolLoading = true;
		_PrizesGift.GetGift (strGiftId);
	}
	#endregion
	#endregion
	
	#region GameListMeun
	#region Meun choose
	/// <summary>
	/// "Count" and "Time" rebuild the game list in different orders. Tab "3" starts no request, so
	/// the overlay it just raised is cleared again.
	/// </summary>
	public void BtnGameListMeun()
	{
		_BolLoading = true;
		switch (UIButton.current.name)
		{
		case "1":
			_CreateGameList.Create ("Count");
			break;
		case "2":
			_CreateGameList.Create ("Time");
			break;
		case "3":
			SetMessageBox ("尚未開放");
			_BolLoading = false;
			break;
		}
	}
	#endregion
	#region GameInfo
	// Item OnClick Botton Event
	public void BtnGameListChildInfo()
	{
		// Level 4 makes Back return to the game list. The link label stays hidden, and the list's
		// link fills the social link used by BtnHomeUrl.
		i_MainLevel = 4;
		_ObjHomeChildLabUrl.SetActive (false);
		_ObjGameList.SetActive (false);
		_ObjHomeChild.SetActive (true);
		int i_Num = int.Parse (UIButton.current.name);
		_ImageHomeIcon.Replace(_CreateGameList._IconList[i_Num].ToString ());
		_ImageHomeChild1.Replace(_CreateGameList._ImageList[i_Num][0]);
		_ImageHomeChild2.Replace(_CreateGameList._ImageList[i_Num][1]);
		_ImageHomeChild3.Replace(_CreateGameList._ImageList[i_Num][2]);
		strFBUrl = _CreateGameList._LinkList[i_Num].ToString ();
		strGooglePlay = _CreateGameList._DownLoadList[i_Num][0];
		strAPK = _CreateGameList._DownLoadList[i_Num][1];
		string strInfo = _CreateGameList._InfoList[i_Num].ToString ();
		strInfo = strInfo.Replace ("/n", "\n");
		_labActivityInfo.text = strInfo;
		_labActivitySizeVersion.text = "版本：" + _CreateGameList._VersionList[i_Num].ToString () + "\n檔案大小：" + _CreateGameList._SizeList[i_Num].ToString () + "M";
		_ObjHomeChildScrollView1.GetComponent<UIScrollView> ().ResetPosition ();
	}
	#endregion
	#endregion

	#region MissionMeun
	#region Meun
	// MissionList Botton Event
	// change mission list when clicked
	public void BtnGoMission()
	{
		// get Click button name and set strMissionList
		strMissionList = UIButton.current.name;
		// The pressed tab's name is both the stored list id and the argument to Create;
		// BtnMissionInfo later compares it with "2".
		_BolLoading = true;
		_CreateMission.Create (strMissionList);
	}
	#endregion
	#region MissionInfo
	// Item OnClick Botton Event
	public void BtnMissionInfo()
	{
		// Opens a mission in the mission layout with level 2 for Back, and rewires the shared
		// button to BtnGetMissionGift. The sprite starts as task_01 (not yet done). List "2"
		// missions show task_02 at once. Missions with a bundle ask the plugin, and the async
		// answer may switch the sprite later. Missions without a bundle stay on task_01.
		_ObjHomeChildScrollView1.SetActive (false);
		_ObjHomeChildScrollViewMission.SetActive (true);
		i_MainLevel = 2;
		// set label
		_labTitle.text = UIButton.current.GetComponentInChildren<UILabel>().text;
		// gameobject
		_ObjMission.SetActive (false);
		_ObjHomeChild.SetActive (true);
		_ObjLogo.SetActive (false);
		_ObjBack.SetActive (true);
		// set your info
		int i_Num = int.Parse (UIButton.current.name);
		// reset onclick
		btnMission.onClick.Clear ();
		EventDelegate.Add (btnMission.onClick, BtnGetMissionGift);
		
		strMissionBundleID = _CreateMission._BundleList [i_Num].ToString ();	
		// set mission buutton enabled is default
		btnMission.normalSprite = "task_01";
		// mission2 no need to check install app
		if (strMissionList == "2")
		{
			btnMission.normalSprite = "task_02";
		}
		// if not mission 2 then check it
		else if (strMissionBundleID != string.Empty)
		{
			GoisAppInstalled (strMissionBundleID);
		}
		// no this mission can complete all time
		else
		{
			btnMission.normalSprite = "task_01";
		}
		
		strMissionId = _CreateMission._MissionIdList[i_Num].ToString ();
		_ImageHomeMissionIcon.Replace(_CreateMission._IconList[i_Num].ToString ());
		string strInfo = _CreateMission._InfoList[i_Num].ToString ();
		// if string '/n' Replace "\n"
		strInfo = strInfo.Replace ("/n", "\n");
		_labActivityMissionInfo.text = strInfo;
		strUrl = _CreateMission._LinkList[i_Num].ToString ();
		_ObjHomeChildScrollViewMission.GetComponent<UIScrollView> ().ResetPosition ();
	}
	
	// Set missionGift
	public void BtnGetMissionGift()
	{
		// Requires a stored phone. A mission whose app is still unconfirmed (bundle set and sprite
		// still task_01) re-checks the install with _BolGetMissionOpen raised, so GetAndroidAPP
		// makes the claim. Otherwise the gift is requested directly.
		string strPhone = PlayerPrefs.GetString ("Phone");
		if (strPhone != string.Empty)
		{
			if (strMissionBundleID != string.Empty && btnMission.normalSprite == "task_01")
			{
				_BolGetMissionOpen = true;
				GoisAppInstalled (strMissionBundleID);
			}
			else
			{
				_BolLoading = true;
				_MissionGift.GetGift (strMissionId);
			}
		}
		else
		{
			BtnMember ();
			SetMessageBox ("請先登入會員");
		}
	}
	
	/// <summary>
	/// Opens the current item's main link; missions and prizes set it when opened.
	/// </summary>
	public void MissionUrl()
	{
		Application.OpenURL (strUrl);
	}
	#endregion
	#endregion
	
	#region StoragePointMeun
	#region Meun choose
	/// <summary>
	/// Opens the storage page for logged-in members, hiding all three subpages before showing the
	/// chosen one: "5" shows the store, and "6" runs the authentication check. Without a login, the
	/// home page comes back with the member panel and a login prompt.
	/// </summary>
	public void BtnStoragePointMeun(string strId)
	{
		string strPhone = PlayerPrefs.GetString ("Phone");
		if (strPhone != string.Empty)
		{
			_ObjStoragePoint.SetActive (true);
			_ObjStoragePointStore.SetActive (false);
			_ObjStoragePointTurn.SetActive (false);
			_ObjStoragePointAuthenticate.SetActive (false);
			_ObjBack.SetActive (true);
			switch (strId)
			{
			case "5":
				_labTitle.text = "儲值";
				_ObjStoragePointStore.SetActive (true);
				break;
			case "6":
				StoragePointTurn ();
				break;
			}
		}
		else
		{
			_ObjHome.SetActive (true);
			_ObjLogo.SetActive (true);
			BtnMember ();
			SetMessageBox ("請先登入會員");
		}
	}
	// check Authenticate
	private void StoragePointTurn()
	{
		// The transfer subpage does not open here; that is left to the authentication check.
		_Authenticate.CheckAuthenticate ();
	}
	
	// close Authenticat button
	public void BtnCloseAuthenticate()
	{
		// Leaves the modify and SMS steps and returns to the first authentication page.
		_ObjStoragePointAuthenticateModify.SetActive (false);
		_ObjStoragePointAuthenticateSendSMS.SetActive (false);
		_ObjStoragePointAuthenticate1.SetActive (true);
	}
	// open modify
	public void BtnOpenModify()
	{
		// modify if close
		_ObjStoragePointAuthenticate1.SetActive (false);
		// Shows the modify form in place of the first authentication page.
		_ObjStoragePointAuthenticateModify.SetActive (true);
	}
	#endregion
	#region Storage point botton control
	// Send Storage to Mycard
	public void BtnStoragePoint()
	{
		// Needs a stored ID. The button name is the point amount. The transaction id joins the
		// amount, a timestamp (4-digit year, month, day, 12-hour hour, minutes, seconds, AM/PM
		// designator) and the member ID; for amount "50" and ID "A1" it is "50", then the
		// timestamp, then "A1".
		string strID = PlayerPrefs.GetString ("ID");
		if (strID != string.Empty)
		{
			// Makes the next opening of the member panel refresh the balances after payment.
			_BolStoragePoint = true;
			dt1 = DateTime.Now;
			string strPoint = UIButton.current.name;
			// get TransactionId = strPoint + time + (AccountId)
			string TransactionId = strPoint + dt1.ToString ("yyyyMMddhhmmsstt") + strID;
			// go pay by storege
			_MyCard_SDK_Plugin.MakeTransaction (TransactionId, strPoint, "行動龍" + strPoint + "點", "1");
		}
		else
		{
			SetMessageBox ("請先登入會員");
		}
	}
	#endregion
	#region Turn point botton control
	/// <summary>
	/// Toggles the point chooser, which opens only once a game account is selected in the transfer
	/// popup.
	/// </summary>
	public void BtnOpenCloseChoosePoint()
	{
		if (NGUITools.GetActive (_ObjChoosePoint))
		{
			_ObjChoosePoint.SetActive (false);
		}
		else if (_TurnPoint._popGameAccount.value != string.Empty)
		{
			_ObjChoosePoint.SetActive (true);
		}
		else
		{
			SetMessageBox ("未選擇遊戲");
		}
	}

	public void BtnChoosePoint()
	{
		// The button name is the point amount, shown as is and parsed for the ratio check, so it
		// must be numeric.
		_labGamePoint.text = UIButton.current.name;
		_ObjChoosePoint.SetActive (false);
		_TurnPoint.CheckRatioPoint (int.Parse (UIButton.current.name));
	}
	#endregion
	#endregion
	
	#region EveryDay Point
	// Map to Member center()MemberIsRegister.cs
	// EveryDayPoint layer2 valid || layer1 store
	public void GoEveryDay()
	{
		// Daily point claim behind the same login gate as the storage page.
		string strPhone = PlayerPrefs.GetString ("Phone");
		if (strPhone != string.Empty)
		{
			_BolLoading = true;
			_EverydayPoint.GetEveryDay ();
		}
		else
		{
			_ObjHome.SetActive (true);
			_ObjLogo.SetActive (true);
			BtnMember ();
			SetMessageBox ("請先登入會員");
		}
	}
	#endregion
	
	#region MessageBox
	// CloseMessageBox
	public void BtnCloseMessageBox()
	{
		// if WebService message is url then go to url
		if (strMessageUrl != string.Empty)
		{
			// While a URL is set, pressing OK opens it and leaves the box up; only the other
			// branch hides every message-box part, including the terms panel.
			Application.OpenURL (strMessageUrl);
		}
		else
		{
			_ObjMessageBox.SetActive (false);
			_ObjMessageBoxBtnOk.SetActive (false);
			_ObjMessageBoxInputCode.SetActive (false);
			_ObjMessageBoxIsBuy.SetActive (false);
			_ObjMemberCheckInfo.SetActive (false);
		}
	}
	
	// NormalMessage
	public void SetMessageBox(string strMessage)
	{
		// display messageBox only button
		_ObjMessageBox.SetActive (true);
		// Plain notice: the box with only the OK button. Parts shown by another variant stay as
		// they are until BtnCloseMessageBox hides them.
		_ObjMessageBoxBtnOk.SetActive (true);
		_labMessage.text = strMessage;
	}
	// SetMessageBox with Code
	public void SetMessageBox(string strMessage, string strCode)
	{
		// Notice that also shows a code field prefilled with strCode.
		_ObjMessageBox.SetActive (true);
		_ObjMessageBoxBtnOk.SetActive (true);
		_ObjMessageBoxInputCode.SetActive (true);
		_labMessage.text = strMessage;
		_inputMessageCode.value = strCode;
	}
	// SetIsBuyMessage
	private void SetIsBuyMessage(string strMessage)
	{
		// Confirmation variant: shows the yes/no group instead of OK, so callers must rewire
		// _btnMessageOK first.
		_ObjMessageBox.SetActive (true);
		_ObjMessageBoxIsBuy.SetActive (true);
		_labMessage.text = strMessage;
	}
	#endregion
	
	#region Bid
	#region button Open and close method
	/// <summary>
	/// Toggles the bid query panel; the query runs only when it opens.
	/// </summary>
	public void OpenCloseQueryBid()
	{
		if (NGUITools.GetActive (_ObjQueryBid))
		{
			_ObjQueryBid.SetActive (false);
		}
		else
		{
			_ObjQueryBid.SetActive (true);
			_QueryBid.Query ();
		}
	}
	#endregion
	
	#region Bid but control
	// Set Botton Event
	public void BtnGetLotto()
	{
		// Rewires the confirm button to BtnYesGetLotto, then asks for confirmation before buying.
		_btnMessageOK.onClick.RemoveAt (0);
		EventDelegate.Add (_btnMessageOK.onClick, BtnYesGetLotto);
		SetIsBuyMessage ("確認扣除一點龍鑽購買樂透?\n\n注意：龍鑽不足時，會扣除行動龍點數1點");
	}

	/// <summary>
	/// Closes the confirmation, then places the lotto purchase.
	/// </summary>
	public void BtnYesGetLotto()
	{
		BtnCloseMessageBox ();
		_Lotto.GoLotto ();
	}
	#endregion
	#endregion
	
	#region Lotto
	#region next Method Step
	/// <summary>
	/// Toggles the lotto query panel; the query runs only when it opens.
	/// </summary>
	public void OpenCloseQueryLotto()
	{
		if (NGUITools.GetActive (_ObjQueryLotto))
		{
			_ObjQueryLotto.SetActive (false);
		}
		else
		{
			_ObjQueryLotto.SetActive (true);
			_QueryLotto.GoQuery ();
		}
	}
	#endregion
	#endregion

	#region Member meun Method
	
	/// <summary>
	/// Member subpage for problem reports. Info gives way to the report view with Back shown, which
	/// BtnBackHome recognises, and past reports are loaded.
	/// </summary>
	public void BtnProblemReturn()
	{
		_ObjMemberInfo.SetActive (false);
		_ObjMemberReturn.SetActive (true);
		_ObjLogo.SetActive (false);
		_ObjBack.SetActive (true);
		_ProblemService.QueryProblem ();
	}

	// queryPoint method
	public void BtnQueryPoint()
	{
		// Member point history: the overlay shows until the query finishes.
		_BolLoading = true;
		_ObjMemberInfo.SetActive (false);
		_ObjMemberQueryPoint.SetActive (true);
		_ObjLogo.SetActive (false);
		_ObjBack.SetActive (true);
		_QueryPoint.Query ();
	}
	/// <summary>
	/// Password change subpage; BtnBackHome returns from it to the member info.
	/// </summary>
	public void BtnFixPwd()
	{
		_ObjMemberInfo.SetActive (false);
		_ObjMemberFixPwd.SetActive (true);
		_ObjLogo.SetActive (false);
		_ObjBack.SetActive (true);
	}
	
	#endregion
	
	#region Download all page URL
	// GooglePlay
	public void BtnDownGoogle()
	{
		// An empty store link means the item isn't listed yet, so a notice replaces opening it.
		if (strGooglePlay == string.Empty)
		{
			SetMessageBox ("尚未上架，敬請期待。");
		}
		else
		{
			Application.OpenURL (strGooglePlay);
		}
	}
	// APK
	public void BtnDownAPK()
	{
		// Same empty check for the direct APK link.
		if (strAPK == string.Empty)
		{
			SetMessageBox ("尚未上架，敬請期待。");
		}
		else
		{
			Application.OpenURL (strAPK);
		}
	}
	#endregion
	
	#region Regex
	/// <summary>
	/// True only for whole-string matches of RegularExp.Mobile, so surrounding spaces make it fail.
	/// </summary>
	public bool IsMobile (string input)
	{
		return Regex.IsMatch (input, RegularExp.Mobile);
	}
	
	/// <summary>
	/// True for digit strings with at least one non-zero digit; leading zeros pass, so "05" is
	/// accepted.
	/// </summary>
	public bool IsPlusInt (string input)
	{
		return Regex.IsMatch (input, RegularExp.PlusInteger);
	}
	#endregion
	#endregion
}
