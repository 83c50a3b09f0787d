/*
 * A serializable two-float vector with arithmetic operators, length and normalization. Every
 * operation returns a new value except Normalize and the indexer setter, which change the struct
 * in place.
 */
using UnityEngine;
using System;

[Serializable]
public struct vector2f
{
	public float x, y;
	public vector2f(float ax, float ay) { x = ax; y = ay; }
	public static vector2f right { get { return new vector2f(1, 0); } }
	public static vector2f up { get { return new vector2f(0, 1); } }
	public static vector2f zero { get { return new vector2f(0, 0); } }
	
	/// <summary>
	/// Rotates 90 degrees counterclockwise: (1, 0) becomes (0, 1).
	/// </summary>
	public vector2f GetPerpendicular() { return new vector2f(-y, x); }
	public float GetLength() { return Mathf.Sqrt(x * x + y * y); }
	public float GetSqrLength() { return x * x + y * y; }
	/// <summary>
	/// For the zero vector the length is 0, so each component becomes 0 / 0, which is NaN.
	/// </summary>
	public vector2f GetNormalized() { return this / GetLength(); }
	public void Normalize() { this = GetNormalized(); }
	
	/// <summary>
	/// Any axis other than 0, including 2 or a negative value, reads or writes y.
	/// </summary>
	public float this[int axis]
	{
      get { return axis == 0 ? x : y;  }
      set { if (axis == 0) x = value; else y = value; }
	}
	
	public override string ToString() { return "(" + x + ", " + y + ")"; }
	
	// * operator
	public static vector2f operator *(vector2f a, float b)
	{ return new vector2f(a.x * b, a.y * b);}
	
	// * operator
	public static vector2f operator * (float a, vector2f b)
	{ return new vector2f(b.x * a, b.y * a); }
	
	// + operator
	public static vector2f operator + (vector2f a, vector2f b)
	{ return new vector2f(a.x + b.x, a.y + b.y); }
	 	
	// - operator
	public static vector2f operator - (vector2f a, vector2f b)
	{ return new vector2f(a.x - b.x, a.y - b.y); }
	
	// / Operator
	public static vector2f operator / (vector2f a, float b)
	{ return new vector2f(a.x / b, a.y / b); }
	
	// "Dot Product" operator
	public static float operator *(vector2f a, vector2f b)
	{
		// The operand types choose the meaning of *: two vectors give a float, for example (1, 2)
		// * (3, 4) = 3 + 8 = 11.
		return (a.x * b.x) + (a.y * b.y);
	}
	
	public static vector2f operator -(vector2f a)
	{
		return new vector2f(-a.x, -a.y);
	}
}
