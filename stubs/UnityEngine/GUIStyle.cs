// Stand-in for Unity 4's GUIStyle, GUIStyleState, GUISkin, GUIContent and RectOffset (no drawing).
using System;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft = 0, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left = 0, Center = 1, Right = 2 }

	[Serializable]
	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		internal RectOffset Copy() { return new RectOffset(left, right, top, bottom); }
	}

	[Serializable]
	public class GUIStyleState
	{
		public Color textColor = Color.black;
		internal GUIStyleState Copy() { return (GUIStyleState)MemberwiseClone(); }
	}

	[Serializable]
	public class GUIContent
	{
		public string text = "";
		public Texture image;
		public GUIContent() { }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) { this.text = text ?? ""; this.image = image; }
		internal string Shown { get { return text != "" || image == null ? text : image.name; } }
	}

	[Serializable]
	public class GUIStyle
	{
		public string name = "";
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public RectOffset padding = new RectOffset(), margin = new RectOffset(), border = new RectOffset(), overflow = new RectOffset();
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
		public float fixedWidth, fixedHeight;
		public bool wordWrap, richText = true, stretchWidth = true, stretchHeight;
		public Vector2 contentOffset;

		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			name = other.name; font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
			padding = other.padding.Copy(); margin = other.margin.Copy(); border = other.border.Copy(); overflow = other.overflow.Copy();
			normal = other.normal.Copy(); hover = other.hover.Copy(); active = other.active.Copy(); focused = other.focused.Copy();
			fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
			wordWrap = other.wordWrap; richText = other.richText; stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight;
			contentOffset = other.contentOffset;
		}

		public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }

		public override string ToString() { return name; }
	}

	public class GUISkin : ScriptableObject
	{
		[SerializeField] Font m_Font;
		[SerializeField] GUIStyle m_box = Make("box"), m_button = Make("button"), m_label = Make("label"), m_textField = Make("textfield"),
			m_toggle = Make("toggle"), m_horizontalSlider = Make("horizontalslider"), m_horizontalSliderThumb = Make("horizontalsliderthumb"),
			m_verticalScrollbar = Make("verticalscrollbar"), m_window = Make("window");
		[SerializeField] GUIStyle[] m_CustomStyles = new GUIStyle[0];

		static GUIStyle Make(string name) { return new GUIStyle { name = name }; }

		public Font font { get { return m_Font; } set { m_Font = value; } }
		public GUIStyle box { get { return m_box; } set { m_box = value; } }
		public GUIStyle button { get { return m_button; } set { m_button = value; } }
		public GUIStyle label { get { return m_label; } set { m_label = value; } }
		public GUIStyle textField { get { return m_textField; } set { m_textField = value; } }
		public GUIStyle toggle { get { return m_toggle; } set { m_toggle = value; } }
		public GUIStyle horizontalSlider { get { return m_horizontalSlider; } set { m_horizontalSlider = value; } }
		public GUIStyle[] customStyles { get { return m_CustomStyles; } set { m_CustomStyles = value; } }

		public GUIStyle FindStyle(string styleName)
		{
			if (m_CustomStyles != null)
				foreach (GUIStyle s in m_CustomStyles)
					if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			// Only these nine built-in styles can be found by name in this stub, unlike a Unity
			// skin, which also holds others such as scrollView and verticalSlider.
			foreach (GUIStyle s in new[] { m_box, m_button, m_label, m_textField, m_toggle, m_horizontalSlider, m_horizontalSliderThumb, m_verticalScrollbar, m_window })
				if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			return null;
		}

		/// <summary>
		/// A missing style gives a new default GUIStyle on each call in this stub, unlike Unity,
		/// which returns the skin's shared error style after the warning.
		/// </summary>
		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s = FindStyle(styleName);
			if (s != null) return s;
			Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "' " + (Event.current != null ? Event.current.type.ToString() : "<called outside OnGUI>"));
			return new GUIStyle();
		}
	}
}
