// Stand-in for Unity 4's Physics.Raycast and colliders (box, sphere, mesh triangles); no dynamics.
using System;

namespace UnityEngine
{
	public static class Physics
	{
		// Nearest hit among the enabled colliders on active objects whose layer is in the mask.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				RaycastHit h;
				if (c.Raycast(ray, out h, distance) && (!found || h.distance < hitInfo.distance))
				{
					hitInfo = h;
					found = true;
				}
			}
			return found;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;

		// Local-space test: o + t*d (t is the world distance along the ray); returns the local point and uv.
		internal virtual bool RaycastLocal(Vector3 o, Vector3 d, out float t, out Vector3 local, out Vector2 uv) { t = 0f; local = Vector3.zero; uv = Vector2.zero; return false; }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			Transform tr = transform;
			Vector3 o = tr.InverseTransformPoint(ray.origin);
			Vector3 d = tr.InverseTransformPoint(ray.origin + ray.direction) - o;
			float t;
			Vector3 local;
			Vector2 uv;
			if (!RaycastLocal(o, d, out t, out local, out uv) || t < 0f || t > distance) return false;
			hitInfo.m_Collider = this;
			hitInfo.m_Distance = t;
			hitInfo.m_Point = ray.GetPoint(t);
			hitInfo.m_UV = uv;
			hitInfo.m_Normal = -ray.direction;
			return true;
		}

		// Box hit: entry point, uv = its x/y over the box's face.
		internal static bool BoxHit(Bounds box, Vector3 o, Vector3 d, out float t, out Vector3 local, out Vector2 uv)
		{
			local = Vector3.zero;
			uv = Vector2.zero;
			if (!Bounds.Intersect(o, d, box.min, box.max, out t) || t < 0f) return false;
			local = o + d * t;
			Vector3 min = box.min, size = box.size;
			uv = new Vector2(size.x != 0f ? (local.x - min.x) / size.x : 0f, size.y != 0f ? (local.y - min.y) / size.y : 0f);
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override bool RaycastLocal(Vector3 o, Vector3 d, out float t, out Vector3 local, out Vector2 uv)
		{
			return BoxHit(new Bounds(center, size), o, d, out t, out local, out uv);
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		float WorldRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
		}

		// Tested in world space (the radius scales with the largest axis); t comes back as world distance.
		internal override bool RaycastLocal(Vector3 o, Vector3 d, out float t, out Vector3 local, out Vector2 uv)
		{
			uv = Vector2.zero;
			local = Vector3.zero;
			t = 0f;
			Transform tr = transform;
			Vector3 wo = tr.TransformPoint(o), wd = (tr.TransformPoint(o + d) - wo).normalized;
			Vector3 oc = wo - tr.TransformPoint(center);
			float r = WorldRadius, b = Vector3.Dot(oc, wd), c = oc.sqrMagnitude - r * r, disc = b * b - c;
			if (c <= 0f || disc < 0f) return false;
			t = -b - Mathf.Sqrt(disc);
			if (t < 0f) return false;
			local = tr.InverseTransformPoint(wo + wd * t);
			return true;
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		// Against the mesh's triangles (both faces), uv from the mesh's uvs; a mesh with no triangles is tested by its bounds box.
		internal override bool RaycastLocal(Vector3 o, Vector3 d, out float t, out Vector3 local, out Vector2 uv)
		{
			t = 0f;
			local = Vector3.zero;
			uv = Vector2.zero;
			if (sharedMesh == null) return false;
			Vector3[] v = sharedMesh.m_vertices;
			int[] tri = sharedMesh.m_triangles;
			if (tri.Length < 3) return BoxHit(sharedMesh.bounds, o, d, out t, out local, out uv);
			Vector2[] uvs = sharedMesh.m_uv;
			bool found = false;
			for (int i = 0; i + 2 < tri.Length; i += 3)
			{
				Vector3 a = v[tri[i]], e1 = v[tri[i + 1]] - a, e2 = v[tri[i + 2]] - a;
				Vector3 p = Vector3.Cross(d, e2);
				float det = Vector3.Dot(e1, p);
				if (Math.Abs(det) < 1e-12f) continue;
				float inv = 1f / det;
				Vector3 s = o - a;
				float bu = Vector3.Dot(s, p) * inv;
				if (bu < 0f || bu > 1f) continue;
				Vector3 q = Vector3.Cross(s, e1);
				float bv = Vector3.Dot(d, q) * inv;
				if (bv < 0f || bu + bv > 1f) continue;
				float tt = Vector3.Dot(e2, q) * inv;
				if (tt < 0f || (found && tt >= t)) continue;
				found = true;
				t = tt;
				local = o + d * tt;
				if (uvs.Length == v.Length)
				{
					Vector2 ua = uvs[tri[i]];
					uv = ua + (uvs[tri[i + 1]] - ua) * bu + (uvs[tri[i + 2]] - ua) * bv;
				}
				else
				{
					Bounds bb = sharedMesh.bounds;
					uv = new Vector2(bb.size.x != 0f ? (local.x - bb.min.x) / bb.size.x : 0f, bb.size.y != 0f ? (local.y - bb.min.y) / bb.size.y : 0f);
				}
			}
			return found;
		}
	}
}
