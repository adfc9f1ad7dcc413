// Stand-in for Unity's uGUI (UnityEngine.UI, UnityEngine.EventSystems.UIBehaviour): graphics rebuild a simple mesh at the end of a dirty frame.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}
}

namespace UnityEngine
{
	public class TextGenerator
	{
		public int fontSizeUsedForBestFit;
	}
}

namespace UnityEngine.UI
{
	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
	}

	public class VertexHelper
	{
		readonly List<UIVertex> verts = new List<UIVertex>();
		readonly List<int> indices = new List<int>();

		public int currentVertCount { get { return verts.Count; } }
		public void AddVert(UIVertex v) { verts.Add(v); }
		public void AddTriangle(int a, int b, int c) { indices.Add(a); indices.Add(b); indices.Add(c); }
		public void Clear() { verts.Clear(); indices.Clear(); }

		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			foreach (int i in indices) stream.Add(verts[i]);
		}

		public void AddUIVertexTriangleStream(List<UIVertex> stream)
		{
			foreach (var v in stream) { indices.Add(verts.Count); verts.Add(v); }
		}
	}

	public interface IMeshModifier
	{
		void ModifyMesh(VertexHelper vh);
	}

	public abstract class BaseMeshEffect : EventSystems.UIBehaviour, IMeshModifier
	{
		protected Graphic graphic { get { return GetComponent<Graphic>(); } }

		protected override void OnEnable() { if (graphic != null) graphic.SetVerticesDirty(); }
		public abstract void ModifyMesh(VertexHelper vh);
	}

	/// A dirty graphic rebuilds at Host.EndOfFrame: its own mesh, then every IMeshModifier on the object.
	public class Graphic : EventSystems.UIBehaviour
	{
		static readonly HashSet<Graphic> dirty = new HashSet<Graphic>();

		[SerializeField] Color m_Color = Color.white;
		public Color color { get { return m_Color; } set { m_Color = value; SetVerticesDirty(); } }
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
		/// The triangle stream (3 vertices a triangle) of the last rebuild.
		public List<UIVertex> vertices { get; private set; } = new List<UIVertex>();

		protected override void OnEnable() { SetVerticesDirty(); }

		public virtual void SetVerticesDirty()
		{
			dirty.Add(this);
			Host.EndOfFrame -= RebuildDirty;
			Host.EndOfFrame += RebuildDirty;
		}

		static void RebuildDirty()
		{
			Host.EndOfFrame -= RebuildDirty;
			var list = new List<Graphic>(dirty);
			dirty.Clear();
			foreach (var g in list)
				if (g != null && g.IsActive()) g.Rebuild();
		}

		void Rebuild()
		{
			var vh = new VertexHelper();
			OnPopulateMesh(vh);
			foreach (var m in GetComponents<IMeshModifier>())
				m.ModifyMesh(vh);
			var stream = new List<UIVertex>();
			vh.GetUIVertexStream(stream);
			vertices = stream;
		}

		/// <summary>
		/// The quad is centred on the object whatever the pivot; Unity's Graphic builds it from the
		/// pixel-adjusted rect, which follows the pivot.
		/// </summary>
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			Vector2 s = rectTransform.sizeDelta;
			AddQuad(vh, -s.x / 2, -s.y / 2, s.x, s.y);
		}

		protected void AddQuad(VertexHelper vh, float x, float y, float w, float h)
		{
			int i = vh.currentVertCount;
			Color32 c = color;
			vh.AddVert(new UIVertex { position = new Vector3(x, y, 0), color = c });
			vh.AddVert(new UIVertex { position = new Vector3(x, y + h, 0), color = c });
			vh.AddVert(new UIVertex { position = new Vector3(x + w, y + h, 0), color = c });
			vh.AddVert(new UIVertex { position = new Vector3(x + w, y, 0), color = c });
			vh.AddTriangle(i, i + 1, i + 2);
			vh.AddTriangle(i + 2, i + 3, i);
		}
	}

	/// <summary>
	/// Sprite and fillAmount are only stored and never change the mesh here, unlike Unity's Image.
	/// </summary>
	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1;
	}

	/// One quad per character, on one line, each fontSize high and half as wide.
	public class Text : Graphic
	{
		[SerializeField] string m_Text = "";
		public string text { get { return m_Text; } set { m_Text = value; SetVerticesDirty(); } }
		public int fontSize = 14;
		public bool resizeTextForBestFit;
		public int resizeTextMaxSize = 40;
		public TextGenerator cachedTextGenerator { get; } = new TextGenerator();

		protected override void OnPopulateMesh(VertexHelper vh)
		{
			int n = text == null ? 0 : text.Length;
			Vector2 s = rectTransform.sizeDelta;
			// Best fit: the largest size up to resizeTextMaxSize that keeps the line inside the rect.
			int size = !resizeTextForBestFit ? fontSize
				: Mathf.Clamp((int)Mathf.Min(s.y, 2 * s.x / Mathf.Max(n, 1)), 1, resizeTextMaxSize);
			cachedTextGenerator.fontSizeUsedForBestFit = size;
			for (int i = 0; i < n; i++)
				AddQuad(vh, -s.x / 2 + i * size / 2f, -size / 2f, size / 2f, size);
		}
	}

	/// A host "presses" a button with: if (b.IsActive() && b.interactable) b.onClick.Invoke();
	public class Button : EventSystems.UIBehaviour
	{
		public bool interactable = true;
		[System.Serializable] public class ButtonClickedEvent : Events.UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Slider : EventSystems.UIBehaviour
	{
		/// <summary>
		/// A bare field here: setting it neither clamps to a range nor fires onValueChanged, as
		/// Unity's Slider does.
		/// </summary>
		public float value;
	}
}
