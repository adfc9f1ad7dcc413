// Stand-in for TextMeshPro's TMPro.TextMeshProUGUI: a text graphic (its mesh is the graphic's quad).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TextMeshProUGUI : Graphic
	{
		[SerializeField] string m_text = "";
		public string text { get { return m_text; } set { m_text = value; SetVerticesDirty(); } }
	}
}
