// Stand-in for the Unity engine: Transform, a full position/rotation/scale hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;
		Transform m_parent;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 position
		{
			get { return m_parent == null ? lp : m_parent.TransformPoint(lp); }
			set { lp = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_parent == null ? lr : m_parent.rotation * lr; }
			set { lr = m_parent == null ? value : Inverse(m_parent.rotation) * value; }
		}
		/// <summary>
		/// Here the local scales are multiplied axis by axis and rotation is ignored, so under a
		/// rotated, non-uniformly scaled parent this differs from the engine, which reads
		/// lossyScale from the world matrix.
		/// </summary>
		public Vector3 lossyScale => m_parent == null ? ls : Mul(m_parent.lossyScale, ls);

		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, m_parent)) return;
			bool was = gameObject.activeInHierarchy;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			if (m_parent != null) m_parent.children.RemoveAt(m_parent.children.FindIndex(c => ReferenceEquals(c, this)));
			m_parent = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				ls = p == null ? ws : Div(ws, p.lossyScale);
			}
			if (was != gameObject.activeInHierarchy) EngineLoop.ActiveChanged(gameObject, !was);
		}

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		// "a/b" paths as in the engine; inactive children are found too.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
				if ((t = t.children.Find(c => c.name == part)) == null) return null;
			return t;
		}
		public Transform FindChild(string name) => Find(name);
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = lp + lr * Mul(ls, p);
			return m_parent == null ? v : m_parent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (m_parent != null) p = m_parent.InverseTransformPoint(p);
			return Div(Inverse(lr) * (p - lp), ls);
		}
		public Vector3 InverseTransformVector(Vector3 v)
		{
			if (m_parent != null) v = m_parent.InverseTransformVector(v);
			return Div(Inverse(lr) * v, ls);
		}

		static Quaternion Inverse(Quaternion q)
		{
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			return n == 0 ? Quaternion.identity : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}
		static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		// A zero scale maps to 0 instead of infinity.
		static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
	}
}
