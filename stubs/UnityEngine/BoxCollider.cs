// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		/// <summary>
		/// Ignores enabled state; Unity gives empty bounds for disabled colliders.
		/// </summary>
		public override Bounds bounds
		{
			get
			{
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 half = size * 0.5f;
				Bounds b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) != 0 ? half.x : -half.x, (i & 2) != 0 ? half.y : -half.y, (i & 4) != 0 ? half.z : -half.z);
					b.Encapsulate(m.MultiplyPoint3x4(center + corner));
				}
				return b;
			}
		}
	}
}
