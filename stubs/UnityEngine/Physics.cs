// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
namespace UnityEngine
{
	// Rays against the box colliders of the active objects; nothing moves.
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (GameObject go in PlayerLoop.SceneObjects())
			{
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
					continue;
				foreach (Component c in go.m_components)
				{
					BoxCollider box = c as BoxCollider;
					if (box == null || box.m_destroyed || !box.enabled)
						continue;
					float distance;
					Vector3 point;
					if (HitBox(ray, box, out distance, out point) && distance <= maxDistance && (!found || distance < hitInfo.m_Distance))
					{
						found = true;
						hitInfo.m_Collider = box;
						hitInfo.m_Distance = distance;
						hitInfo.m_Point = point;
					}
				}
			}
			return found;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			// This overload and the one below pass -1, which takes in every layer, Ignore Raycast
			// too. Unity's overloads without a mask leave that layer out.
			return Raycast(ray, out hitInfo, maxDistance, -1);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray, out hitInfo, float.PositiveInfinity, -1);
		}

		// The ray in the box's own space against its centre and size (slab test).
		static bool HitBox(Ray ray, BoxCollider box, out float distance, out Vector3 point)
		{
			distance = 0.0f;
			point = Vector3.zero;
			Matrix4x4 toLocal = box.transform.worldToLocalMatrix;
			Vector3 origin = toLocal.MultiplyPoint3x4(ray.origin);
			Vector3 direction = toLocal.MultiplyVector(ray.direction);
			Vector3 min = box.center - box.size * 0.5f;
			Vector3 max = box.center + box.size * 0.5f;
			float tMin = float.NegativeInfinity;
			float tMax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (System.Math.Abs(direction[i]) < 1e-12f)
				{
					if (origin[i] < min[i] || origin[i] > max[i])
						return false;
					continue;
				}
				float t1 = (min[i] - origin[i]) / direction[i];
				float t2 = (max[i] - origin[i]) / direction[i];
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				tMin = System.Math.Max(tMin, t1);
				tMax = System.Math.Min(tMax, t2);
				if (tMin > tMax)
					return false;
			}
			if (tMax < 0.0f)
				return false;
			// A ray that starts inside a box hits it here at distance 0. Unity does not report
			// colliders that hold the ray's origin.
			float t = System.Math.Max(tMin, 0.0f);
			point = box.transform.localToWorldMatrix.MultiplyPoint3x4(origin + direction * t);
			distance = Vector3.Distance(ray.origin, point);
			return true;
		}
	}
}
