// Stand-in for the Unity engine's vector, rotation and random number types: a plain replacement
// that lets the scripts of src/ run.
using System;

namespace UnityEngine {

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 forward => new Vector3 (0f, 0f, 1f);

		public float magnitude => (float)Math.Sqrt (x * x + y * y + z * z);

		public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : new Vector3 ();

		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.x * d, a.y * d, a.z * d);
		public static Vector3 operator / (Vector3 a, float d) => new Vector3 (a.x / d, a.y / d, a.z / d);
		public static bool operator == (Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
		public static bool operator != (Vector3 a, Vector3 b) => !(a == b);

		public override bool Equals (object other) => other is Vector3 v && this == v;
		public override int GetHashCode () => (x, y, z).GetHashCode ();

		public static float Distance (Vector3 a, Vector3 b) => (a - b).magnitude;

		public static float Dot (Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

		public static Vector3 Cross (Vector3 a, Vector3 b) => new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

		public static Vector3 MoveTowards (Vector3 current, Vector3 target, float maxDistanceDelta) {
			Vector3 way = target - current;
			float length = way.magnitude;
			if (length <= maxDistanceDelta || length == 0f)
				return target;
			return current + way / length * maxDistanceDelta;
		}

		/// <summary>
		/// Turns current toward target by at most maxRadiansDelta, and its length toward the target's
		/// by at most maxMagnitudeDelta.
		/// </summary>
		public static Vector3 RotateTowards (Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta) {
			float from = current.magnitude;
			float length = from + Math.Clamp (target.magnitude - from, -maxMagnitudeDelta, maxMagnitudeDelta);
			Vector3 a = current.normalized;
			Vector3 b = target.normalized;
			Vector3 axis = Cross (a, b).normalized;
			float angle = (float)Math.Acos (Math.Clamp (Dot (a, b), -1f, 1f));
			if (angle <= maxRadiansDelta || axis == new Vector3 ())
				return b * length;
			return (a * (float)Math.Cos (maxRadiansDelta) + Cross (axis, a) * (float)Math.Sin (maxRadiansDelta)) * length;
		}
	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity => new Quaternion (0f, 0f, 0f, 1f);

		/// <summary>
		/// The rotation whose forward is the given direction, with the world's up kept up.
		/// </summary>
		public static Quaternion LookRotation (Vector3 forward) {
			if (forward.magnitude == 0f)
				return identity;
			Vector3 f = forward.normalized;
			double yaw = Math.Atan2 (f.x, f.z) / 2;
			double pitch = -Math.Asin (f.y) / 2;
			return new Quaternion ((float)(Math.Cos (yaw) * Math.Sin (pitch)), (float)(Math.Sin (yaw) * Math.Cos (pitch)),
				(float)(-Math.Sin (yaw) * Math.Sin (pitch)), (float)(Math.Cos (yaw) * Math.Cos (pitch)));
		}

		public static Vector3 operator * (Quaternion q, Vector3 v) {
			Vector3 u = new Vector3 (q.x, q.y, q.z);
			Vector3 t = Vector3.Cross (u, v) * 2f;
			return v + t * q.w + Vector3.Cross (u, t);
		}
	}

	public static class Random {
		static readonly System.Random random = new System.Random ();

		/// <summary>
		/// Here a min above max throws, from System.Random.Next, while Unity's Random.Range does
		/// not throw.
		/// </summary>
		public static int Range (int min, int max) => random.Next (min, max);
	}
}
