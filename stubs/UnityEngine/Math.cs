// Stand-in for Unity's value types (vectors, rects, bounds, rays) and small helpers: only the members the scripts call.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2( float x, float y )
		{
			this.x = x;
			this.y = y;
		}

		public static implicit operator Vector3( Vector2 v ) { return new Vector3( v.x, v.y, 0f ); }
		public static implicit operator Vector2( Vector3 v ) { return new Vector2( v.x, v.y ); }
		public override string ToString( ) { return string.Format( "({0:0.###}, {1:0.###})", x, y ); }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public static readonly Vector3 zero = new Vector3( 0f, 0f, 0f );
		public static readonly Vector3 one = new Vector3( 1f, 1f, 1f );

		public Vector3( float x, float y, float z )
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +( Vector3 a, Vector3 b ) { return new Vector3( a.x + b.x, a.y + b.y, a.z + b.z ); }
		public static Vector3 operator -( Vector3 a, Vector3 b ) { return new Vector3( a.x - b.x, a.y - b.y, a.z - b.z ); }
		public static Vector3 operator *( Vector3 a, float d ) { return new Vector3( a.x * d, a.y * d, a.z * d ); }

		public static float Distance( Vector3 a, Vector3 b )
		{
			Vector3 d = a - b;
			return (float)Math.Sqrt( d.x * d.x + d.y * d.y + d.z * d.z );
		}

		public static Vector3 Lerp( Vector3 a, Vector3 b, float t )
		{
			t = Math.Clamp( t, 0f, 1f );
			return a + ( b - a ) * t;
		}

		public override string ToString( ) { return string.Format( "({0:0.##}, {1:0.##}, {2:0.##})", x, y, z ); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public static readonly Quaternion identity = new Quaternion { w = 1f };
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect( float x, float y, float width, float height )
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;

		public Bounds( Vector3 center, Vector3 size )
		{
			this.center = center;
			this.size = size;
		}

		public bool Contains( Vector3 p )
		{
			Vector3 d = p - center;
			return Math.Abs( d.x ) <= size.x / 2 && Math.Abs( d.y ) <= size.y / 2 && Math.Abs( d.z ) <= size.z / 2;
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;
	}

	public struct RaycastHit
	{
		public Transform transform;
		public Vector3 point;
	}

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	/// <summary>
	/// Members here are numbered from zero, so casting one to or from int gives other numbers than
	/// Unity's KeyCode, where Escape is 27.
	/// </summary>
	public enum KeyCode { None, Escape }
	/// <summary>
	/// Members are numbered from zero here, so their integer values differ from those of Unity's
	/// RuntimePlatform.
	/// </summary>
	public enum RuntimePlatform { LinuxPlayer, IPhonePlayer, Android, WP8Player }

	public static class Mathf
	{
		public static float Abs( float f ) { return Math.Abs( f ); }
	}

	public static class Random
	{
		static System.Random s_random = new System.Random( );

		// Integer range: min included, max excluded, as in Unity.
		public static int Range( int min, int max ) { return max <= min ? min : s_random.Next( min, max ); }
	}

	public static class Debug
	{
		/// <summary>
		/// Messages go to standard output with a prefix, not to Unity's console or log file.
		/// </summary>
		public static void Log( object message ) { Console.WriteLine( "log: " + message ); }
		public static void LogError( object message ) { Console.WriteLine( "error: " + message ); }
	}
}
