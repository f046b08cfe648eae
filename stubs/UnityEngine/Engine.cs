// Stand-in for the Unity host: the loaded scene, the frame loop, scene loading, and the static services
// the scripts call (Time, Input, Application, Screen, Camera, Physics, Resources). A host program drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 30f;

		internal class Pending
		{
			public MonoBehaviour owner;
			public string method;
			public IEnumerator routine;
			public Object target;
			public float due;
			public int afterFrame;
		}

		internal static List<GameObject> s_objects = new List<GameObject>( );
		internal static List<Pending> s_invokes = new List<Pending>( );
		static List<Pending> s_routines = new List<Pending>( );
		static List<Pending> s_destroys = new List<Pending>( );
		static Dictionary<string, Action> s_scenes = new Dictionary<string, Action>( );
		static string s_levelToLoad;
		internal static float s_time;
		static int s_frame;

		public static string sceneName { get; private set; }

		public static void RegisterScene( string name, Action build )
		{
			s_scenes[name] = build;
		}

		// Replaces the loaded scene by the one registered under name.
		public static void LoadScene( string name )
		{
			foreach( GameObject go in s_objects.ToArray( ) )
				MarkDestroyed( go );
			s_objects.Clear( );
			s_invokes.Clear( );
			s_routines.Clear( );
			s_destroys.Clear( );
			s_levelToLoad = null;
			sceneName = name;
			s_scenes[name]( );
		}

		internal static void LoadLevel( string name )
		{
			if( s_scenes.ContainsKey( name ) )
				s_levelToLoad = name;
			else
				Debug.LogError( "Scene '" + name + "' couldn't be loaded because it has not been added to the build settings." );
		}

		// A template outside the scene: never found, updated or hit; scripts Instantiate it.
		public static GameObject Prefab( GameObject go )
		{
			s_objects.Remove( go );
			go.m_prefab = true;
			foreach( Transform child in go.transform.m_children.ToArray( ) )
				Prefab( child.gameObject );
			return go;
		}

		public static GameObject[] Active( )
		{
			return s_objects.FindAll( go => !go.m_destroyed && go.activeInHierarchy ).ToArray( );
		}

		// One frame with the given input: Start, Update, due invokes, coroutines, destroys, then a pending scene load.
		public static void Frame( Vector3 mouse, bool mouseDown = false, bool mouseUp = false, KeyCode key = KeyCode.None )
		{
			if( WWW.s_pending > 0 )
				Thread.Sleep( (int)( FrameTime * 1000 ) );	// the network works in real time

			s_frame++;
			s_time += FrameTime;
			Input.s_mousePosition = mouse;
			Input.s_mouseDown = mouseDown;
			Input.s_mouseUp = mouseUp;
			Input.s_key = key;

			List<MonoBehaviour> behaviours = new List<MonoBehaviour>( );
			foreach( GameObject go in Active( ) )
				foreach( Component component in go.m_components )
					if( component is MonoBehaviour )
						behaviours.Add( (MonoBehaviour)component );

			foreach( MonoBehaviour behaviour in behaviours )
			{
				if( !behaviour.m_started && Runs( behaviour ) )
				{
					behaviour.m_started = true;
					Call( behaviour, "Start" );
				}
			}
			foreach( MonoBehaviour behaviour in behaviours )
			{
				if( behaviour.m_started && Runs( behaviour ) )
					Call( behaviour, "Update" );
			}

			float now = s_time + 0.0001f;	// what falls due within this frame's time step
			foreach( Pending invoke in s_invokes.ToArray( ) )
			{
				if( invoke.due <= now && s_invokes.Remove( invoke ) && invoke.owner )
					Call( invoke.owner, invoke.method );
			}
			foreach( Pending routine in s_routines.ToArray( ) )
			{
				if( routine.afterFrame < s_frame && routine.due <= now && s_routines.Remove( routine ) && Runs( routine.owner ) )
					Resume( routine );
			}
			foreach( Pending destroy in s_destroys.ToArray( ) )
			{
				if( destroy.due <= now && s_destroys.Remove( destroy ) )
					Remove( destroy.target );
			}

			Input.s_mouseDown = Input.s_mouseUp = false;
			Input.s_key = KeyCode.None;
			if( s_levelToLoad != null )
				LoadScene( s_levelToLoad );
		}

		static bool Runs( MonoBehaviour behaviour )
		{
			return behaviour && behaviour.gameObject.activeInHierarchy;
		}

		static void Call( MonoBehaviour behaviour, string method )
		{
			MethodInfo info = null;
			for( Type type = behaviour.GetType( ); info == null && type != typeof( MonoBehaviour ); type = type.BaseType )
				info = type.GetMethod( method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null );
			try
			{
				if( info != null )
					info.Invoke( behaviour, null );
			}
			catch( TargetInvocationException e )
			{
				Debug.LogError( e.InnerException );	// Unity logs the exception and goes on
			}
		}

		internal static void Resume( Pending routine )
		{
			try
			{
				if( !routine.routine.MoveNext( ) )
					return;
			}
			catch( Exception e )
			{
				Debug.LogError( e );
				return;
			}
			WaitForSeconds wait = routine.routine.Current as WaitForSeconds;
			routine.due = s_time + ( wait != null ? wait.m_seconds : 0f );
			routine.afterFrame = s_frame;
			s_routines.Add( routine );
		}

		internal static void Destroy( Object obj, float delay )
		{
			s_destroys.Add( new Pending { target = obj, due = s_time + delay } );
		}

		static void Remove( Object obj )
		{
			Component component = obj as Component;
			if( component != null )
			{
				component.gameObject.m_components.Remove( component );
				component.m_destroyed = true;
				return;
			}
			GameObject go = obj as GameObject;
			if( go != null && go.transform.parent != null )
				go.transform.parent.m_children.Remove( go.transform );
			MarkDestroyed( go );
		}

		static void MarkDestroyed( GameObject go )
		{
			if( go == null )
				return;
			go.m_destroyed = true;
			s_objects.Remove( go );
			foreach( Component component in go.m_components )
				component.m_destroyed = true;
			foreach( Transform child in go.transform.m_children )
				MarkDestroyed( child.gameObject );
		}

		// Copies the whole hierarchy with its components; a copied field that referred into the
		// original hierarchy refers to the copy's counterpart. Behaviours keep their public fields, as Unity serializes them.
		internal static Object Instantiate( Object original, Vector3 position, Quaternion rotation )
		{
			GameObject source = original as GameObject ?? ( (Component)original ).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>( ReferenceEqualityComparer.Instance );
			List<GameObject> copies = new List<GameObject>( );
			CopyTree( source, map, copies );

			foreach( KeyValuePair<object, object> pair in map )
			{
				for( Type type = pair.Key.GetType( ); type != typeof( object ); type = type.BaseType )
				{
					foreach( FieldInfo field in type.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
					{
						if( field.IsPublic || type.Assembly == typeof( Engine ).Assembly )
							field.SetValue( pair.Value, Remap( field.GetValue( pair.Key ), map ) );
					}
				}
				if( pair.Value is MonoBehaviour )
					( (MonoBehaviour)pair.Value ).m_started = false;
			}

			foreach( GameObject copy in copies )
			{
				copy.m_prefab = false;
				s_objects.Add( copy );
			}
			GameObject root = copies[0];
			root.transform.m_parent = null;
			root.name = source.name + "(Clone)";
			root.transform.position = position;
			root.transform.rotation = rotation;
			return (Object)map[original];
		}

		static void CopyTree( GameObject go, Dictionary<object, object> map, List<GameObject> copies )
		{
			GameObject copy = (GameObject)go.Copy( );
			map[go] = copy;
			copies.Add( copy );
			foreach( Component component in go.m_components )
			{
				bool engineType = component.GetType( ).Assembly == typeof( Engine ).Assembly;
				map[component] = engineType ? component.Copy( ) : Activator.CreateInstance( component.GetType( ) );
			}
			foreach( Transform child in go.transform.m_children )
				CopyTree( child.gameObject, map, copies );
		}

		static object Remap( object value, Dictionary<object, object> map )
		{
			object mapped;
			if( value == null )
				return null;
			if( map.TryGetValue( value, out mapped ) )
				return mapped;
			Array array = value as Array;
			if( array != null && typeof( Object ).IsAssignableFrom( array.GetType( ).GetElementType( ) ) )
			{
				Array copy = (Array)array.Clone( );
				for( int i = 0; i < array.Length; i++ )
					copy.SetValue( Remap( array.GetValue( i ), map ), i );
				return copy;
			}
			IList list = value as IList;
			if( list != null && value.GetType( ).IsGenericType )
			{
				IList copy = (IList)Activator.CreateInstance( value.GetType( ) );
				foreach( object item in list )
					copy.Add( Remap( item, map ) );
				return copy;
			}
			return value;
		}
	}

	public static class Time
	{
		public static float time { get { return Engine.s_time; } }
		/// <summary>
		/// In this stub deltaTime is always 1/30, whereas Unity reports the real duration of the
		/// last frame.
		/// </summary>
		public static float deltaTime { get { return Engine.FrameTime; } }
	}

	public static class Input
	{
		internal static Vector3 s_mousePosition;
		internal static bool s_mouseDown;
		internal static bool s_mouseUp;
		internal static KeyCode s_key;

		public static Vector3 mousePosition { get { return s_mousePosition; } }
		/// <summary>
		/// In this stub touchCount is always 0, whereas Unity counts the fingers currently on a
		/// touch screen.
		/// </summary>
		public static int touchCount { get { return 0; } }
		public static bool GetMouseButtonDown( int button ) { return button == 0 && s_mouseDown; }
		public static bool GetMouseButtonUp( int button ) { return button == 0 && s_mouseUp; }
		public static bool GetKeyDown( KeyCode key ) { return key != KeyCode.None && key == s_key; }

		public static Touch GetTouch( int index )
		{
			throw new ArgumentOutOfRangeException( "index", "no touches on this platform" );
		}
	}

	public static class Application
	{
		// A desktop player: the scripts take their mouse branch.
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable( "CANDYCUBES_DATA" );
				return string.IsNullOrEmpty( path ) ? Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ), "CandyCubes" ) : path;
			}
		}

		public static void LoadLevel( string name )
		{
			Engine.LoadLevel( name );
		}

		public static void OpenURL( string url )
		{
			// In this stub OpenURL only prints the URL, whereas Unity opens it in the system
			// browser.
			Console.WriteLine( "open url: " + url );
		}
	}

	public static class Screen
	{
		/// <summary>
		/// In this stub the screen size is fixed at 1080 by 1920, whereas Unity reports the actual
		/// window or display size.
		/// </summary>
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
	}

	// An orthographic camera looking along +z over the fixed screen.
	public class Camera : Component
	{
		public float orthographicSize = 5f;

		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindGameObjectWithTag( "MainCamera" );
				return go ? go.GetComponent<Camera>( ) : null;
			}
		}

		float unitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

		public Ray ScreenPointToRay( Vector3 position )
		{
			Vector3 c = transform.position;
			Vector3 origin = new Vector3( c.x + ( position.x - Screen.width / 2f ) * unitsPerPixel, c.y + ( position.y - Screen.height / 2f ) * unitsPerPixel, c.z );
			return new Ray { origin = origin, direction = new Vector3( 0f, 0f, 1f ) };
		}

		public Vector3 WorldToScreenPoint( Vector3 position )
		{
			Vector3 c = transform.position;
			return new Vector3( Screen.width / 2f + ( position.x - c.x ) / unitsPerPixel, Screen.height / 2f + ( position.y - c.y ) / unitsPerPixel, position.z - c.z );
		}
	}

	public static class Physics
	{
		// Hits the active object nearest the camera whose collider holds the ray's point.
		public static bool Raycast( Ray ray, out RaycastHit hitInfo, float maxDistance )
		{
			hitInfo = new RaycastHit( );
			float nearest = float.MaxValue;
			foreach( GameObject go in Engine.Active( ) )
			{
				Collider collider = go.GetComponent<Collider>( );
				if( collider == null )
					continue;
				Bounds bounds = collider.bounds;
				float front = bounds.center.z - bounds.size.z / 2f;
				// Only the ray's origin counts here. Its direction is taken to be +z, the collider
				// is an unrotated box from position and local scale, and a hit needs its front
				// face at or beyond the origin's depth. Unity instead follows the ray in any
				// direction against the real collider shape.
				float distance = front - ray.origin.z;
				if( distance >= 0f && distance <= maxDistance && distance < nearest && bounds.Contains( new Vector3( ray.origin.x, ray.origin.y, bounds.center.z ) ) )
				{
					nearest = distance;
					hitInfo.transform = go.transform;
					hitInfo.point = new Vector3( ray.origin.x, ray.origin.y, front );
				}
			}
			return hitInfo.transform != null;
		}
	}

	public static class Resources
	{
		// Reads Resources/<path>.<any extension> beside the built output; null when there is no such file.
		public static Object Load( string path, Type systemTypeInstance )
		{
			string folder = Path.Combine( AppContext.BaseDirectory, "Resources", Path.GetDirectoryName( path ) ?? "" );
			// In this stub any type other than TextAsset gives null, whereas Unity also loads
			// textures, clips and prefabs from Resources.
			if( systemTypeInstance != typeof( TextAsset ) || !Directory.Exists( folder ) )
				return null;
			foreach( string file in Directory.GetFiles( folder, Path.GetFileName( path ) + ".*" ) )
				return new TextAsset( File.ReadAllText( file ) ) { name = Path.GetFileName( path ) };
			return null;
		}
	}
}
