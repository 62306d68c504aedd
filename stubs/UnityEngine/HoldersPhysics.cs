// Stand-in for the Unity engine: 2D physics. Physics stays out: queries find nothing and no
// contact is raised; a driver delivers one with SendMessage("OnCollisionEnter2D", new Collision2D(c)).

namespace UnityEngine
{
	public static class Physics2D
	{
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => new RaycastHit2D();
		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask) => 0;
		public static void IgnoreCollision(Collider2D a, Collider2D b) { }
	}

	public struct RaycastHit2D
	{
		public Vector2 point;
		public Collider2D collider;
	}

	public class Collision2D
	{
		public Collider2D collider;
		public Collision2D(Collider2D collider) { this.collider = collider; }
		public GameObject gameObject => collider.gameObject;
		public Transform transform => collider.transform;
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
	}

	public class BoxCollider2D : Collider2D { }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
	}

	public struct LayerMask
	{
		public static int NameToLayer(string name)
		{
			switch (name)
			{
				case "Default": return 0;
				case "UI": return 5;
				case "RaycastLayer": return 8;
				case "ItemRaycast": return 9;
				default: return -1;
			}
		}
	}
}
