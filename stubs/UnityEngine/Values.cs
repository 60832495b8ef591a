// A stand-in for the Unity engine, which cannot run here: its value types and math.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) => (this.x, this.y) = (x, y);
        public static Vector2 zero => default;
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
        public static Vector3 zero => default;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public override string ToString() => $"({x:0.0}, {y:0.0}, {z:0.0})";
    }

    public struct Vector2Int
    {
        public int x, y;
        public Vector2Int(int x, int y) => (this.x, this.y) = (x, y);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) => (this.time, this.value) = (time, value);
    }

    public class AnimationCurve
    {
        public Keyframe[] keys { get; set; } = new Keyframe[0];
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
        /// <summary>
        /// A fixed 1e-5 tolerance in this stub; Unity's Approximately scales its tolerance with the
        /// larger of the two magnitudes.
        /// </summary>
        public static bool Approximately(float a, float b) => Math.Abs(a - b) < 1e-5f;
        public static float Log10(float f) => (float)Math.Log10(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Max(float a, float b) => Math.Max(a, b);
    }
}
