// Stand-in for TextMesh Pro (TMPro): text components that keep their text, colour, alpha and
// font sizes; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_Text : MaskableGraphic
	{
		[HostState] public string m_text = "";
		public string text { get { return m_text; } set { m_text = value ?? ""; } }
		[HostState] public float fontSize = 36, fontSizeMax = 72;
		[HostState] public bool enableAutoSizing;
		[HostState] public Material fontSharedMaterial = new Material((Shader)null) { name = "Font" };
		public float alpha { get { return color.a; } set { var c = color; c.a = value; color = c; } }
	}
	public class TextMeshPro : TMP_Text { }
	public class TextMeshProUGUI : TMP_Text { }
}
