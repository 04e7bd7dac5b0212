using UnityEngine;
using System.Collections;

/// <summary>
/// Loads an image from the web onto the UITexture of its object; once it has loaded, i_width and
/// i_height hold its size and bol_End is true.
/// </summary>
public class WebImage : MonoBehaviour {
	public bool bol_End;
	public int i_width;
	public int i_height;

	public void Replace(string strUrl)
	{
		bol_End = false;
		StartCoroutine(Load(new WWW(strUrl)));
	}

	IEnumerator Load(WWW w)
	{
		yield return w;
		if (w.error == null)
		{
			GetComponent<UITexture>().mainTexture = w.texture;
			i_width = w.texture.width;
			i_height = w.texture.height;
			bol_End = true;
		}
	}

	// lets go of the texture shown; a load already started still shows its image
	public void OnDestroy()
	{
		GetComponent<UITexture>().mainTexture = null;
	}
}
