// Stand-in for NGUI, the app's UI toolkit: its widgets keep the state that the app sets and reads
// back, buttons and popups run their callbacks; laying out and drawing are the renderer's and are
// not rebuilt.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 1280;
}

public class UICamera : MonoBehaviour
{
	public LayerMask eventReceiverMask;
}

public class UISprite : MonoBehaviour
{
	public int height;
	public string spriteName = string.Empty;
}

public class UILabel : MonoBehaviour
{
	public string text = string.Empty;
}

public class UITexture : MonoBehaviour
{
	public Texture mainTexture;
}

public class UIGrid : MonoBehaviour
{
	public float cellWidth;
	public bool repositionNow;
}

public class UIPanel : MonoBehaviour
{
	public Vector2 clipOffset;
}

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
	}

	public Movement movement;

	public void ResetPosition()
	{
	}
}

public class UIWrapContent : MonoBehaviour
{
	public void SortBasedOnScrollMovement()
	{
	}
}

public class SpringPanel : MonoBehaviour
{
}

public class UICenterOnChild : MonoBehaviour
{
	public GameObject centeredObject;

	/// <summary>
	/// Picks the first active child when none of the children is centred.
	/// </summary>
	public void Recenter()
	{
		if (centeredObject != null && centeredObject.transform.parent == transform)
		{
			return;
		}
		foreach (Transform child in transform)
		{
			if (child.gameObject.activeInHierarchy)
			{
				centeredObject = child.gameObject;
				return;
			}
		}
	}

	public void CenterOn(Transform target)
	{
		centeredObject = target.gameObject;
	}
}

public class UIInput : MonoBehaviour
{
	public static UIInput current;
	public string value = string.Empty;
	public List<EventDelegate> onChange = new List<EventDelegate>();
}

public class UIButton : MonoBehaviour
{
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public string normalSprite = string.Empty;

	internal override Component CloneFor(GameObject go)
	{
		UIButton button = (UIButton)base.CloneFor(go);
		button.onClick = new List<EventDelegate>(onClick);
		return button;
	}
}

public class UIPopupList : MonoBehaviour
{
	public static UIPopupList current;
	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string mSelectedItem = string.Empty;

	/// <summary>
	/// Setting it raises onChange with current set to this list.
	/// </summary>
	public string value
	{
		get { return mSelectedItem; }
		set
		{
			mSelectedItem = value;
			UIPopupList previous = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = previous;
		}
	}
}

public class EventDelegate
{
	public delegate void Callback();
	Callback mCallback;

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	/// <summary>
	/// A callback already in the list is not added twice.
	/// </summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		EventDelegate del = list.Find(d => d.mCallback == callback);
		if (del == null)
		{
			del = new EventDelegate(callback);
			list.Add(del);
		}
		return del;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		return list.RemoveAll(d => d.mCallback == callback) > 0;
	}

	public static void Execute(List<EventDelegate> list)
	{
		for (int i = 0; i < list.Count; i++)
		{
			list[i].mCallback();
		}
	}
}

public static class NGUITools
{
	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}
}
