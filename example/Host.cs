// The host: does the Unity engine's part for the app. It builds the scene as Unity's loader would,
// starts the web API stand-in when no APIConnect is set, runs the frames and takes the typed
// commands of ../shared/PLAN.md (tap, type, pick, show, wait), printing what changed on screen.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;

/// <summary>
/// Built once per run: the constructor adds the app's components to one object and fills their
/// public fields by reflection. Start and each Run then go through Capture, which prints into a
/// buffer, runs frames until Engine is no longer busy and prints what changed since the previous
/// call.
/// </summary>
public class Host : IDisposable
{
	// where the objects that the code finds by path, or that sit inside another, are placed
	static readonly Dictionary<string, string> Paths = new Dictionary<string, string>
	{
		{ "_ObjHome", "Home" },
		{ "CreateHomeBanner._ScrollView", "Home/Banner/Scroll View" },
		{ "CreateHomeBanner._Grid", "Home/Banner/Scroll View/Grid" },
		{ "_centerHomeBanner", "Home/Banner/Scroll View/Grid" },
		{ "_ObjHomeEvent", "Home/CenterInfo/Events" },
		{ "CreateActivityInfo._ScrollView", "Home/CenterInfo/Events/Scroll View" },
		{ "CreateActivityInfo._Grid", "Home/CenterInfo/Events/Scroll View/Grid" },
		{ "_ObjHomeMission", "Home/CenterInfo/_ObjHomeMission" },
		{ "_ObjGameList", "GameList" },
		{ "CreateGameList._ScrollView", "GameList/CenterInfo/GameItem/Scroll View" },
		{ "CreateGameList._Grid", "GameList/CenterInfo/GameItem/Scroll View/Grid" },
		{ "_ObjMission", "MissionList" },
		{ "CreateMission._ScrollView", "MissionList/CenterInfo/MissionItem/Scroll View" },
		{ "CreateMission._Grid", "MissionList/CenterInfo/MissionItem/Scroll View/Grid" },
		{ "_ObjPrizes", "Prizes" },
		{ "CreatePrizes._ScrollView", "Prizes/CenterInfo/GameItem/Scroll View" },
		{ "CreatePrizes._Grid", "Prizes/CenterInfo/GameItem/Scroll View/Grid" },
		{ "_objChooseGameServer", "ChooseGameServer" },
		{ "TurnPoint._ScrollView", "ChooseGameServer/Scroll View" },
		{ "TurnPoint._Grid", "ChooseGameServer/Scroll View/Grid" },
		{ "_ObjHomeChildBtnExchange", "_ObjHomeChild/BtnExchange" },
		{ "btnMission", "_ObjHomeChild/_ObjHomeChildScrollViewMission/BtnGoMission" },
		{ "_ObjHomeChildLabUrl", "_ObjHomeChild/_ObjHomeChildScrollView1/_ObjHomeChildLabUrl" },
		{ "_ObjMemberInLogin", "_ObjMember/_ObjMemberInLogin" },
		{ "_ObjMemberInLogout", "_ObjMember/_ObjMemberInLogout" },
		{ "_ObjStoragePointAuthenticate", "_ObjStoragePoint/_ObjStoragePointAuthenticate" },
		{ "_labMessage", "_ObjMessageBox/_labMessage" },
		{ "_btnMessageOK", "_ObjMessageBox/_ObjMessageBoxIsBuy/_btnMessageOK" },
		{ "_inputMessageCode", "_ObjMessageBox/_ObjMessageBoxInputCode/_inputMessageCode" },
	};
	/// <summary>
	/// Each key is a parent path and its value a space-separated list of field names; BuildScene
	/// turns every name into key/name, so _ObjMemberLogin lands at
	/// _ObjMember/_ObjMemberInLogout/_ObjMemberLogin. Wire uses these only when neither Paths key
	/// matches.
	/// </summary>
	static readonly Dictionary<string, string> Parents = new Dictionary<string, string>
	{
		{ "_ObjHomeChild", "_ObjHomeChildScrollView1 _ObjHomeChildScrollView2 _ObjHomeChildScrollViewMission _ObjHomeChildScrollViewBid _ObjHomeChildScrollViewLotto _ObjHomeChildLabDumpling" },
		{ "_ObjMember/_ObjMemberInLogout", "_ObjMemberLogin _ObjMemberRegister _ObjMemberSMS _ObjMemberForget" },
		{ "_ObjMember/_ObjMemberInLogin", "_ObjMemberInfo _ObjMemberReturn _ObjMemberQueryPoint _ObjMemberFixPwd" },
		{ "_ObjStoragePoint", "_ObjStoragePointStore _ObjStoragePointTurn" },
		{ "_ObjStoragePoint/_ObjStoragePointAuthenticate", "_ObjStoragePointAuthenticate1 _ObjStoragePointAuthenticateModify _ObjStoragePointAuthenticateSendSMS" },
		{ "_ObjMessageBox", "_ObjMessageBoxBtnOk _ObjMessageBoxInputCode _ObjMessageBoxIsBuy" },
		{ "Home", "_ObjBtn1 _ObjBtn2 _ObjBtn3 _ObjBtn4 _ObjBtn5 _ObjBtn6 _ObjAPK" },
	};
	// the objects active at start; every other object held in a GameObject field starts inactive
	static readonly string[] Active = ("_ObjHome _ObjHomeEvent _ObjLogo _ObjTitle _ObjTopBarMember _ObjMember _ObjMemberInLogout _ObjMemberLogin "
		+ "_ObjMemberInfo _ObjHomeChildScrollView1 _ObjHomeChildLabUrl _ObjLoading _ObjBtn1 _ObjBtn2 _ObjBtn3 _ObjBtn4 _ObjBtn5 _ObjBtn6 _Grid _ScrollView").Split(' ');

	public GameObject Main;
	public MainControl Control;
	public ApiServer.Server Server;
	/// <summary>
	/// The parts keyed by their type's simple name; Resolve, Tap and Wire find components by that
	/// name.
	/// </summary>
	Dictionary<string, Component> _Parts = new Dictionary<string, Component>();
	/// <summary>
	/// Each label's text as of the previous PrintChanges, so the next one prints only what changed.
	/// </summary>
	Dictionary<UILabel, string> _Labels = new Dictionary<UILabel, string>();
	/// <summary>
	/// Whether the message box was open, and its text, at the previous PrintChanges; a message is
	/// printed only when the box opens or its text changes while open.
	/// </summary>
	bool bolMessageOpen;
	string strMessage;

	/// <summary>
	/// strDataFile: another seed for the web API stand-in that the host starts.
	/// </summary>
	public Host(string strDataFile = null)
	{
		Engine.Reset();
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("APIConnect")))
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int iPort = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Server = new ApiServer.Server(iPort, strDataFile);
			Server.Start();
			Environment.SetEnvironmentVariable("APIConnect", Server.BaseUrl);
		}
		BuildPrefabs();
		BuildScene();
	}

	public void Dispose()
	{
		if (Server != null)
		{
			Server.Stop();
			Environment.SetEnvironmentVariable("APIConnect", null);
		}
	}

	/// <summary>
	/// Awake, Start and the frames until the start-up requests are answered.
	/// </summary>
	public string Start()
	{
		// With no command, Capture just runs the frames; since _Labels is still empty, every
		// active label with text is printed once.
		return Capture(() => { });
	}

	/// <summary>
	/// Runs one typed command and the frames after it; returns what it printed.
	/// </summary>
	public string Run(string line)
	{
		return Capture(() => Command(line.Trim()));
	}

	/// <summary>
	/// Everything printed goes into a StringWriter; the previous writer is put back in finally even
	/// when something throws, and only on success is the text written to it and returned.
	/// </summary>
	string Capture(Action action)
	{
		TextWriter output = Engine.Out;
		StringWriter text = new StringWriter();
		Engine.Out = text;
		try
		{
			action();
			RunFrames();
			PrintChanges();
		}
		finally
		{
			Engine.Out = output;
		}
		output.Write(text.ToString());
		return text.ToString();
	}

	void RunFrames()
	{
		Stopwatch clock = Stopwatch.StartNew();
		// At least one frame always runs, then more while Engine.Busy holds, 2 ms apart and for at
		// most 20 seconds in all.
		do
		{
			Engine.Frame();
			Thread.Sleep(2);
		}
		while (Engine.Busy && clock.Elapsed.TotalSeconds < 20);
		// Update shows what the last answers changed
		Engine.Frame();
	}

	void Command(string line)
	{
		// Only the first space splits: "type X.f a b" gives the verb type and the arguments "X.f a
		// b", and the type case splits once more, so the input gets the value "a b".
		string[] words = line.Split(new[] { ' ' }, 2);
		string strArgs = words.Length > 1 ? words[1] : string.Empty;
		try
		{
			switch (words[0])
			{
			case "tap":
				Tap(strArgs);
				break;
			case "type":
				string[] typed = strArgs.Split(new[] { ' ' }, 2);
				UIInput input = (UIInput)Resolve(typed[0]);
				input.value = typed.Length > 1 ? typed[1] : string.Empty;
				// Handlers in onChange can read UIInput.current to know which input changed; the
				// finally below clears it after every command.
				UIInput.current = input;
				EventDelegate.Execute(input.onChange);
				break;
			case "pick":
				string[] picked = strArgs.Split(new[] { ' ' }, 2);
				((UIPopupList)Resolve(picked[0])).value = picked[1];
				break;
			case "show":
				// An argument with a dot and no slash is read as Component.field; anything else is
				// a scene path, found even when the object is inactive.
				object shown = strArgs.Contains('.') && !strArgs.Contains('/') ? Resolve(strArgs) : Lookup(strArgs);
				GameObject top = shown as GameObject ?? ((Component)shown).gameObject;
				Show(top, top.transform.parent == null ? string.Empty : PathOf(top.transform.parent.gameObject) + "/");
				break;
			case "wait":
				Stopwatch clock = Stopwatch.StartNew();
				// Runs frames for the given seconds whether or not Engine is busy; a value that is
				// not a number throws and is reported below.
				while (clock.Elapsed.TotalSeconds < double.Parse(strArgs))
				{
					Engine.Frame();
					Thread.Sleep(10);
				}
				break;
			default:
				Engine.Print("unknown command: " + line);
				break;
			}
		}
		catch (Exception e)
		{
			// Any failure, such as an unknown component or field name, is reported through Engine,
			// and the host goes on with the next command.
			Engine.Report(e);
		}
		finally
		{
			UIInput.current = null;
		}
	}

	/// <summary>
	/// Takes a scene path or name, Component.field for a field that holds a GameObject or UIButton,
	/// or Component.Method with an optional button name; each ends by running the button's onClick
	/// with UIButton.current set to it.
	/// </summary>
	void Tap(string strTarget)
	{
		UIButton button;
		string[] words = strTarget.Split(' ');
		string[] parts = words[0].Split('.');
		// A slash, anything but exactly one dot in the first word, or a first part that names no
		// component all mean an object name or path.
		if (strTarget.Contains('/') || parts.Length != 2 || !_Parts.ContainsKey(parts[0]))
		{
			GameObject go = GameObject.Find(strTarget) ?? Lookup(strTarget);
			if (go == null)
			{
				Engine.Print("nothing at " + strTarget);
				return;
			}
			// a card that the list keeps hidden until it is scrolled to is shown first, as scrolling to it would
			go.SetActive(true);
			// An object without a UIButton leaves button null, so the onClick access below throws
			// and Command reports it.
			button = go.GetComponent<UIButton>();
		}
		else if (_Parts[parts[0]].GetType().GetField(parts[1]) != null)
		{
			object field = Resolve(words[0]);
			button = field is GameObject ? ((GameObject)field).GetComponent<UIButton>() : (UIButton)field;
		}
		else
		{
			// a button wired to that handler, with the name that the handler reads
			GameObject go = new GameObject(words.Length > 1 ? words[1] : parts[1]);
			// Taken out of Engine.Roots so the temporary button is neither printed by PrintChanges
			// nor reached by Lookup.
			Engine.Roots.Remove(go);
			button = go.AddComponent<UIButton>();
			// CreateDelegate binds the component's public method of that name and throws
			// ArgumentException when there is none or it does not fit EventDelegate.Callback. For
			// example "tap MainControl.BtnCloseMessageBox" builds a button named
			// BtnCloseMessageBox, and a second word replaces that name.
			button.onClick.Add(new EventDelegate((EventDelegate.Callback)Delegate.CreateDelegate(typeof(EventDelegate.Callback), _Parts[parts[0]], parts[1])));
		}
		UIButton.current = button;
		try
		{
			EventDelegate.Execute(button.onClick);
		}
		finally
		{
			UIButton.current = null;
		}
	}

	/// <summary>
	/// Component.field or Component.field[index]: the object that a scene field holds.
	/// </summary>
	public object Resolve(string strField)
	{
		// Splitting on the dot and both brackets gives "X.f[2]" the parts X, f, 2 and an empty
		// one, so the third part is read as an array index, while "X.f" gives the field's value
		// itself; only public fields are found.
		string[] parts = strField.Split('.', '[', ']');
		object value = _Parts[parts[0]].GetType().GetField(parts[1]).GetValue(_Parts[parts[0]]);
		return parts.Length > 2 ? ((Array)value).GetValue(int.Parse(parts[2])) : value;
	}

	void Show(GameObject go, string strParent)
	{
		// An inactive object is skipped together with all its children, so only what is on screen
		// is printed.
		if (!go.activeSelf)
		{
			return;
		}
		string strPath = strParent + go.name;
		string strLine = strPath;
		UILabel label = go.GetComponent<UILabel>();
		UISprite sprite = go.GetComponent<UISprite>();
		UITexture texture = go.GetComponent<UITexture>();
		UIButton button = go.GetComponent<UIButton>();
		// Each line is the path followed by what the object shows: label text in quotes, sprite
		// names in brackets, a popup's value and items in braces, "(centred)" when the parent's
		// UICenterOnChild centres it, and the texture's name in angle brackets.
		if (label != null)
		{
			strLine += " \"" + Flat(label.text) + "\"";
		}
		if (sprite != null)
		{
			strLine += " [" + sprite.spriteName + "]";
		}
		if (button != null && button.normalSprite != string.Empty)
		{
			strLine += " [" + button.normalSprite + "]";
		}
		UIPopupList popup = go.GetComponent<UIPopupList>();
		if (popup != null)
		{
			strLine += " {" + popup.value + "} of {" + string.Join(" | ", popup.items) + "}";
		}
		UICenterOnChild center = go.transform.parent == null ? null : go.transform.parent.GetComponent<UICenterOnChild>();
		if (center != null && center.centeredObject == go)
		{
			strLine += " (centred)";
		}
		if (texture != null && texture.mainTexture != null)
		{
			strLine += " <" + texture.mainTexture.name + ">";
		}
		Engine.Print(strLine);
		foreach (Transform child in go.transform)
		{
			Show(child.gameObject, strPath + "/");
		}
	}

	void PrintChanges()
	{
		// Every label under every root is collected, active or not; the test below decides per
		// label whether it is printed.
		Dictionary<UILabel, string> labels = new Dictionary<UILabel, string>();
		foreach (GameObject root in Engine.Roots)
		{
			CollectLabels(root, labels);
		}
		foreach (KeyValuePair<UILabel, string> pair in labels)
		{
			string strOld;
			// The message label is left out, as the message box is printed on its own below. A
			// known label prints when its text changed; a new one only when its text is not empty,
			// so one that appears as "" stays quiet until it gets text.
			if (pair.Key != Control._labMessage && NGUITools.GetActive(pair.Key.gameObject) && (_Labels.TryGetValue(pair.Key, out strOld) ? strOld != pair.Value : pair.Value != string.Empty))
			{
				Engine.Print(PathOf(pair.Key.gameObject) + ": " + Flat(pair.Value));
			}
		}
		_Labels = labels;
		bool bolOpen = NGUITools.GetActive(Control._ObjMessageBox);
		if (bolOpen && (!bolMessageOpen || strMessage != Control._labMessage.text))
		{
			string strLine = "message: " + Flat(Control._labMessage.text);
			if (NGUITools.GetActive(Control._ObjMessageBoxInputCode))
			{
				strLine += " [code " + Control._inputMessageCode.value + "]";
			}
			if (NGUITools.GetActive(Control._ObjMessageBoxIsBuy))
			{
				strLine += " [yes / no]";
			}
			Engine.Print(strLine);
		}
		bolMessageOpen = bolOpen;
		// Kept even while the box is closed, but bolMessageOpen is then false, so reopening it
		// with the same text still prints.
		strMessage = Control._labMessage.text;
	}

	static void CollectLabels(GameObject go, Dictionary<UILabel, string> labels)
	{
		UILabel label = go.GetComponent<UILabel>();
		if (label != null)
		{
			labels[label] = label.text;
		}
		foreach (Transform child in go.transform)
		{
			CollectLabels(child.gameObject, labels);
		}
	}

	static string Flat(string strText)
	{
		// Line breaks become " / " so each label fits one printed line; null counts as empty.
		return (strText ?? string.Empty).Replace("\n", " / ");
	}

	public static string PathOf(GameObject go)
	{
		return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
	}

	/// <summary>
	/// The object at that path, active or not.
	/// </summary>
	public static GameObject Lookup(string strPath)
	{
		GameObject go = null;
		foreach (string strName in strPath.Split('/'))
		{
			// The first name is matched among Engine.Roots and each later one among the previous
			// object's children; with several of the same name the first wins, and any missing
			// name gives null.
			IEnumerable<GameObject> siblings = go == null ? Engine.Roots : go.transform.Cast<Transform>().Select(t => t.gameObject);
			go = siblings.FirstOrDefault(g => g.name == strName);
			if (go == null)
			{
				return null;
			}
		}
		return go;
	}

	/// <summary>
	/// On an empty scene, Ensure("Home/Banner/Scroll View") calls itself for the part before the
	/// last slash, so Home, then Banner under it, then Scroll View under Banner are created; an
	/// object that already exists is returned unchanged.
	/// </summary>
	static GameObject Ensure(string strPath)
	{
		GameObject go = Lookup(strPath);
		if (go == null)
		{
			int iSlash = strPath.LastIndexOf('/');
			go = new GameObject(strPath.Substring(iSlash + 1));
			if (iSlash > 0)
			{
				go.transform.parent = Ensure(strPath.Substring(0, iSlash)).transform;
			}
		}
		return go;
	}

	static GameObject Item(string strName, GameObject parent, params Type[] types)
	{
		GameObject go = new GameObject(strName);
		foreach (Type type in types)
		{
			go.AddComponent(type);
		}
		if (parent != null)
		{
			go.transform.parent = parent.transform;
		}
		return go;
	}

	void BuildPrefabs()
	{
		GameObject item = Item("ItemList", null, typeof(UIButton));
		Item("Btn", item, typeof(UIButton));
		Item("Icon", item, typeof(UITexture), typeof(WebImage));
		Item("Title", item, typeof(UILabel));
		Item("LittleTitle", item, typeof(UILabel));
		Item("NeedPoint", item, typeof(UILabel));
		Item("LastCount", item, typeof(UILabel));
		Item("Tag", item, typeof(UISprite));
		GameObject choose = Item("ChooseItem", null, typeof(UIButton));
		Item("Label", choose, typeof(UILabel));
		foreach (GameObject prefab in new[] { item, choose, Item("BannerItem", null, typeof(UITexture), typeof(WebImage), typeof(UIButton)) })
		{
			// Removed from Engine.Roots so the prefabs are not part of the scene, and kept in
			// Engine.Prefabs under their names.
			Engine.Roots.Remove(prefab);
			Engine.Prefabs[prefab.name] = prefab;
		}
	}

	void BuildScene()
	{
		Main = new GameObject("MainControl");
		Control = Main.AddComponent<MainControl>();
		_Parts["MainControl"] = Control;
		// Each MonoBehaviour type of the app's assembly gets one instance on Main, keyed by its
		// simple name; MainControl is already there, and WebImage is left to Wire, which adds one
		// for each WebImage field.
		foreach (Type type in typeof(MainControl).Assembly.GetTypes())
		{
			if (type.IsSubclassOf(typeof(MonoBehaviour)) && type != typeof(MainControl) && type != typeof(WebImage))
			{
				_Parts[type.Name] = Main.AddComponent(type);
			}
		}
		Dictionary<string, string> parents = new Dictionary<string, string>();
		foreach (KeyValuePair<string, string> pair in Parents)
		{
			foreach (string strField in pair.Value.Split(' '))
			{
				parents[strField] = pair.Key + "/" + strField;
			}
		}
		// Fields are wired only after every part exists, so a field typed as another part gets
		// that shared instance.
		foreach (Component part in _Parts.Values)
		{
			foreach (FieldInfo field in part.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				Wire(part, field, parents);
			}
		}
		// Wire sets up no events, so these handlers are added here; the loop covers the six inputs
		// that Wire makes for the _inputNumber array.
		EventDelegate.Add(Control._btnMessageOK.onClick, Control.BtnCloseMessageBox);
		EventDelegate.Add(Control._PopDumpling.onChange, Control._CreateDumpling.PopChange);
		foreach (UIInput input in Control._Lotto._inputNumber)
		{
			EventDelegate.Add(input.onChange, Control._Lotto.CheckNumber);
		}
	}

	void Wire(Component part, FieldInfo field, Dictionary<string, string> parents)
	{
		Type type = field.FieldType;
		string strKey = part.GetType().Name + "." + field.Name;
		string strPath;
		// The path comes from Type.field in Paths, then the bare name in Paths, then the Parents
		// list, and otherwise the field's own name at the root.
		if (!Paths.TryGetValue(strKey, out strPath) && !Paths.TryGetValue(field.Name, out strPath) && !parents.TryGetValue(field.Name, out strPath))
		{
			strPath = field.Name;
		}
		if (type == typeof(string) && field.GetValue(part) == null)
		{
			field.SetValue(part, string.Empty);
		}
		else if (typeof(Component).IsAssignableFrom(type) && _Parts.ContainsKey(type.Name))
		{
			field.SetValue(part, _Parts[type.Name]);
		}
		else if (type == typeof(GameObject))
		{
			GameObject go = Ensure(strPath);
			// Activity is chosen by field name, not by path, so every field named _Grid or
			// _ScrollView starts active, whichever component holds it.
			go.SetActive(Array.IndexOf(Active, field.Name) >= 0);
			// A scroll view is told apart by field name or by a path ending in "Scroll View", such
			// as CreateGameList._ScrollView at GameList/CenterInfo/GameItem/Scroll View.
			if (field.Name.StartsWith("_ObjHomeChildScrollView") || strPath.EndsWith("Scroll View"))
			{
				go.AddComponent<UIScrollView>();
				go.AddComponent<UIPanel>();
				go.AddComponent<SpringPanel>();
			}
			else if (strPath.EndsWith("Grid"))
			{
				go.AddComponent<UIWrapContent>();
			}
			else if (field.Name == "_ObjHomeChildBtnExchange")
			{
				go.AddComponent<UIButton>();
			}
			field.SetValue(part, go);
		}
		else if (type == typeof(WebImage))
		{
			GameObject go = Ensure(strPath);
			go.AddComponent<UITexture>();
			field.SetValue(part, go.AddComponent<WebImage>());
		}
		else if (type.IsArray)
		{
			// Every array gets exactly six elements: for a field f placed at its own name, objects
			// f0 to f5 each get a new component of the element type.
			Array inputs = Array.CreateInstance(type.GetElementType(), 6);
			for (int i = 0; i < inputs.Length; i++)
			{
				inputs.SetValue(Ensure(strPath + i).AddComponent(type.GetElementType()), i);
			}
			field.SetValue(part, inputs);
		}
		else if (typeof(Component).IsAssignableFrom(type) && field.GetValue(part) == null)
		{
			// a field of the same name in another component gets an object of its own
			field.SetValue(part, Ensure(strPath == field.Name && Lookup(strPath) != null ? strKey : strPath).AddComponent(type));
		}
	}
}
