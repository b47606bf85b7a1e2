// Stand-in for the NGUI widgets and helpers that the game's scripts use: each keeps the state that the scripts read and write.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	// The nearest widget on an object above this one.
	public UIWidget parent
	{
		get
		{
			Transform t = transform.parent;
			while (t != null)
			{
				UIWidget w = t.GetComponent<UIWidget>();
				if (w != null)
					return w;
				t = t.parent;
			}
			return null;
		}
	}
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UISprite : UIWidget
{
}

public class UITexture : UIWidget
{
}

public class UISlider : MonoBehaviour
{
	private float mValue;

	public float sliderValue
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}

public class UIScrollView : MonoBehaviour
{
}

public class UIGrid : MonoBehaviour
{
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
			list.Add(transform.GetChild(i));
		return list;
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onCenter;

	// Moves the scroll view above this object so that the target sits where the view's parent is.
	public void CenterOn(Transform target)
	{
		Transform view = transform;
		while (view.parent != null && view.GetComponent<UIScrollView>() == null)
			view = view.parent;
		Vector3 centre = view.parent != null ? view.parent.position : Vector3.zero;
		Vector3 offset = target.position - centre;
		offset.z = 0f;
		view.position = view.position - offset;
		if (onCenter != null)
			onCenter(target.gameObject);
	}
}

public class UIButton : MonoBehaviour
{
	public Color defaultColor = Color.white;
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
}

public class UIInput : MonoBehaviour
{
	public string value = string.Empty;
}

public static class NGUIText
{
	static readonly Regex symbols = new Regex(@"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?(?:b|i|u|s|sub|sup|c|url)|url=[^\]]*)\]");

	// Removes NGUI markup: colours, [-], [b] [i] [u] [s] [sub] [sup] [c] [url=…] and their closing tags.
	public static string StripSymbols(string text)
	{
		if (text == null)
			return string.Empty;
		return symbols.Replace(text, string.Empty);
	}
}
