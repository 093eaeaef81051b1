// Stand-in for UnityEngine.Transform and UnityEngine.RectTransform (engine not in the repository):
// parent, children in sibling order, and local position/rotation/scale stored as values; the world
// values are composed from the parents (world = parent world + parent rotation * (parent scale * local)).
// A placeholder's transform gives blank children past its own.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parentTransform;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		internal Vector3 localPos;
		internal Quaternion localRot = Quaternion.identity;
		internal Vector3 localScl = Vector3.one;

		public Transform parent { get { return parentTransform; } }
		public int childCount { get { return children.Count; } }
		/// <summary>A placeholder asked for a child past its children gives blank placeholder children.</summary>
		public Transform GetChild(int index)
		{
			while (gameObject.placeholder && !gameObject.destroyed && index >= children.Count) EngineHost.Placeholder("child" + children.Count, this);
			return children[index];
		}
		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == this.parentTransform) return;
			for (Transform t = p; t != null; t = t.parentTransform) if (t == this) return;
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			parentTransform?.children.Remove(this);
			parentTransform = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScl = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			Engine.Refresh(gameObject);
		}

		/// <summary>
		/// A root gives index 0 here and SetSiblingIndex on a root does nothing, while Unity orders
		/// root objects among the scene's roots.
		/// </summary>
		public int GetSiblingIndex() { return parentTransform == null ? 0 : parentTransform.children.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			if (parentTransform == null) return;
			List<Transform> list = parentTransform.children;
			list.Remove(this);
			list.Insert(Mathf.Clamp(index, 0, list.Count), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}
		/// <summary>
		/// rotation, lossyScale and TransformPoint are internal here, though public in Unity, so
		/// game code cannot reach them through this stub.
		/// </summary>
		internal Quaternion rotation
		{
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		internal Vector3 lossyScale { get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); } }

		internal Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}
		/// <summary>Moves along the object's own axes.</summary>
		public void Translate(Vector3 translation) { position += rotation * translation; }
		/// <summary>Turns about the object's own axes.</summary>
		public void Rotate(Vector3 eulers) { localRot = localRot * Quaternion.Euler(eulers); }

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
	}

	public class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100f, 100f);

		/// <summary>
		/// Here anchoredPosition is just localPosition's x and y, while in Unity it is measured
		/// from the anchors' reference point, so the two differ once the anchors are away from the
		/// parent's pivot.
		/// </summary>
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPos.x, localPos.y); }
			set { localPos = new Vector3(value.x, value.y, localPos.z); }
		}

		/// <summary>The rectangle in local space: sizeDelta plus the anchors' share of the parent's size.</summary>
		public Rect rect
		{
			get
			{
				Rect p = parentTransform is RectTransform pr ? pr.rect : new Rect(0f, 0f, 0f, 0f);
				float w = sizeDelta.x + (anchorMax.x - anchorMin.x) * p.width, h = sizeDelta.y + (anchorMax.y - anchorMin.y) * p.height;
				return new Rect(-pivot.x * w, -pivot.y * h, w, h);
			}
		}

		public void GetWorldCorners(Vector3[] corners)
		{
			Rect r = rect;
			corners[0] = TransformPoint(new Vector3(r.x, r.y, 0f));
			corners[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0f));
			corners[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
			corners[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0f));
		}
	}
}
