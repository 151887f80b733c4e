// Stands in for the Unity engine's math types, which can't run here: only the members the game's code calls.
using System;
using N = System.Numerics;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2 (float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

#pragma warning disable CS0660, CS0661
	public struct Vector3
	{
		public float x, y, z;
		public static readonly Vector3 zero = new Vector3 (0, 0, 0);

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public float magnitude => MathF.Sqrt (x * x + y * y + z * z);

		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.x * d, a.y * d, a.z * d);
		// As in the engine, two vectors closer than 1e-5 compare equal.
		public static bool operator == (Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
		public static bool operator != (Vector3 a, Vector3 b) => !(a == b);
		public static implicit operator Vector2 (Vector3 v) => new Vector2 (v.x, v.y);

		public static Vector3 MoveTowards (Vector3 atual, Vector3 alvo, float maximo)
		{
			Vector3 falta = alvo - atual;
			float distancia = falta.magnitude;
			return distancia <= maximo ? alvo : atual + falta * (maximo / distancia);
		}
	}
#pragma warning restore CS0660, CS0661

	public struct Quaternion
	{
		public float x, y, z, w;
		public static readonly Quaternion identity = new Quaternion (0, 0, 0, 1);

		public Quaternion (float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		N.Quaternion numerico => new N.Quaternion (x, y, z, w);
		static Quaternion De (N.Quaternion q) => new Quaternion (q.X, q.Y, q.Z, q.W);
		static float Graus (double radianos) => (float) ((radianos * 180 / Math.PI % 360 + 360) % 360);

		// Rotates about z, then x, then y, as the engine does.
		public static Quaternion Euler (float x, float y, float z) => De (N.Quaternion.CreateFromYawPitchRoll (y * MathF.PI / 180, x * MathF.PI / 180, z * MathF.PI / 180));
		public static Quaternion Lerp (Quaternion a, Quaternion b, float t) => De (N.Quaternion.Lerp (a.numerico, b.numerico, Math.Clamp (t, 0, 1)));
		public static Quaternion operator * (Quaternion a, Quaternion b) => De (a.numerico * b.numerico);

		public static Quaternion RotateTowards (Quaternion de, Quaternion para, float grausMaximos)
		{
			double angulo = 2 * Math.Acos (Math.Min (Math.Abs ((double) N.Quaternion.Dot (de.numerico, para.numerico)), 1)) * 180 / Math.PI;
			return De (N.Quaternion.Slerp (de.numerico, para.numerico, (float) Math.Min (1, grausMaximos / angulo)));
		}

		// Each angle in 0..360, undoing Euler's z, x, y order.
		public Vector3 eulerAngles => new Vector3 (
			Graus (Math.Asin (Math.Clamp (2 * (w * x - y * z), -1, 1))),
			Graus (Math.Atan2 (2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
			Graus (Math.Atan2 (2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));
	}

	public static class Mathf
	{
		public static float Sin (float f) => MathF.Sin (f);
		public static float Cos (float f) => MathF.Cos (f);
		public static int Max (int a, int b) => Math.Max (a, b);
		public static int RoundToInt (float f) => (int) MathF.Round (f);
	}

	public static class Random
	{
		static System.Random gerador = new System.Random ();

		// The top is left out.
		public static int Range (int minimo, int maximo) => gerador.Next (minimo, maximo);
	}

	public static class Time
	{
		/// <summary>
		/// This stub fixes it at 0.02 seconds and lets it be set, unlike Unity, where deltaTime is
		/// read-only and measured anew for each frame.
		/// </summary>
		public static float deltaTime = 0.02f;
		/// <summary>
		/// This stub lets code set it, as PlayerLoop does, unlike Unity, where Time.time is
		/// read-only.
		/// </summary>
		public static float time;
	}
}
