// Stand-in for the NGUI plug-in: widgets (UIWidget, UISprite, UILabel, UITexture, UIPanel, UISlider, UIImageButton, UIGrid, UIInput).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	[SerializeField] int m_width = 100, m_height = 100;

	public float alpha { get { return color.a; } set { color.a = value; } }
	public Vector2 localSize { get { return new Vector2(m_width, m_height); } }
	public void SetDimensions(int w, int h) { m_width = w; m_height = h; }

	public void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y), p.z);
	}
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIPanel : MonoBehaviour { }

public class UISlider : MonoBehaviour
{
	[SerializeField] float m_value = 1f;
	public float value { get { return m_value; } set { m_value = Mathf.Clamp01(value); } }
	public float sliderValue { get { return value; } set { this.value = value; } }
}

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite, hoverSprite, pressedSprite;
}

// Lays its active children out in a row, cell by cell, on the frame after repositionNow is set.
public class UIGrid : MonoBehaviour
{
	public bool repositionNow;

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		int x = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (t.gameObject.activeSelf) t.localPosition = new Vector3(200f * x++, 0f, t.localPosition.z);
		}
	}
}

// Typed text shows in a child label; Submit sends functionName to eventReceiver (or its own object).
public class UIInput : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";
	public bool isSelected;
	UILabel m_label;

	public UILabel label
	{
		get
		{
			if (m_label == null) m_label = GetComponentInChildren<UILabel>();
			if (m_label == null)
			{
				GameObject go = new GameObject("Label");
				go.transform.parent = transform;
				m_label = go.AddComponent<UILabel>();
			}
			return m_label;
		}
	}

	public void Set(string text) { label.text = text; }

	public bool Submit(string text)
	{
		if (!enabled || !gameObject.activeInHierarchy) return false;
		Set(text);
		(eventReceiver != null ? eventReceiver : gameObject).SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
		return true;
	}
}
