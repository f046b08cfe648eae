// Stand-in for Unity's object model: objects, game objects, components, behaviours and transforms.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string m_name;
		internal bool m_destroyed;

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		// False for null and for a destroyed object, as in Unity.
		public static implicit operator bool( Object o )
		{
			return !ReferenceEquals( o, null ) && !o.m_destroyed;
		}

		internal Object Copy( )
		{
			return (Object)MemberwiseClone( );
		}

		public static Object Instantiate( Object original, Vector3 position, Quaternion rotation )
		{
			return Engine.Instantiate( original, position, rotation );
		}

		public static void Destroy( Object obj )
		{
			Engine.Destroy( obj, 0f );
		}

		public static void DestroyObject( Object obj )
		{
			Engine.Destroy( obj, 0f );
		}

		public static void DestroyObject( Object obj, float t )
		{
			Engine.Destroy( obj, t );
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>( );
		internal bool m_active = true;
		internal bool m_prefab;

		public string tag = "Untagged";
		public Transform transform;

		// A new object joins the loaded scene.
		public GameObject( string name )
		{
			this.name = name;
			transform = AddComponent<Transform>( );
			Engine.s_objects.Add( this );
		}

		public bool activeInHierarchy
		{
			get { return m_active && !m_prefab && ( transform.parent == null || transform.parent.gameObject.activeInHierarchy ); }
		}

		public void SetActive( bool value )
		{
			m_active = value;
		}

		public T AddComponent<T>( ) where T : Component, new( )
		{
			// Only the owner is set and the component is appended; nothing on it runs here,
			// whereas Unity calls a new behaviour's Awake at once inside AddComponent.
			T component = new T( );
			component.m_gameObject = this;
			m_components.Add( component );
			return component;
		}

		public T GetComponent<T>( ) where T : Component
		{
			foreach( Component component in m_components )
			{
				if( component is T )
					return (T)component;
			}
			return null;
		}

		public Renderer renderer { get { return GetComponent<Renderer>( ); } }
		public AudioSource audio { get { return GetComponent<AudioSource>( ); } }
		public Animation animation { get { return GetComponent<Animation>( ); } }

		public static GameObject Find( string name )
		{
			foreach( GameObject go in Engine.Active( ) )
			{
				if( go.name == name )
					return go;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag( string tag )
		{
			GameObject[] found = FindGameObjectsWithTag( tag );
			return found.Length > 0 ? found[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag( string tag )
		{
			return Array.FindAll( Engine.Active( ), go => go.tag == tag );
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }

		public override string name
		{
			get { return m_gameObject.name; }
			set { m_gameObject.name = value; }
		}

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		public T GetComponent<T>( ) where T : Component
		{
			return m_gameObject.GetComponent<T>( );
		}

		public Renderer renderer { get { return m_gameObject.renderer; } }
		public AudioSource audio { get { return m_gameObject.audio; } }
		public Animation animation { get { return m_gameObject.animation; } }
	}

	public class MonoBehaviour : Component
	{
		internal bool m_started;

		public void Invoke( string methodName, float time )
		{
			Engine.s_invokes.Add( new Engine.Pending { owner = this, method = methodName, due = Time.time + time } );
		}

		// Runs the routine up to its first yield now, the rest frame by frame.
		public void StartCoroutine( IEnumerator routine )
		{
			Engine.Resume( new Engine.Pending { owner = this, routine = routine } );
		}

		public static void print( object message )
		{
			Debug.Log( message );
		}
	}

	public class WaitForSeconds
	{
		internal float m_seconds;

		public WaitForSeconds( float seconds )
		{
			m_seconds = seconds;
		}
	}

	public class Transform : Component
	{
		Vector3 m_localPosition;
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>( );

		public Vector3 localScale = Vector3.one;
		public Quaternion rotation = Quaternion.identity;

		// A child keeps its offset from its parent and moves with it.
		public Vector3 position
		{
			// Parent rotation and scale are ignored, so a child's world position is its parent's
			// position plus its offset; in Unity the offset also turns and scales with the parent.
			get { return m_parent == null ? m_localPosition : m_parent.position + m_localPosition; }
			set { m_localPosition = m_parent == null ? value : value - m_parent.position; }
		}

		public Transform parent
		{
			get { return m_parent; }
			set
			{
				Vector3 p = position;
				if( m_parent != null )
					m_parent.m_children.Remove( this );
				m_parent = value;
				if( m_parent != null )
					m_parent.m_children.Add( this );
				position = p;
			}
		}

		public int childCount { get { return m_children.Count; } }

		public Transform GetChild( int index )
		{
			return m_children[index];
		}

		public Transform Find( string name )
		{
			// This matches direct children by exact name only; Unity's Transform.Find also accepts
			// a path with slashes to reach deeper descendants.
			return m_children.Find( child => child.name == name );
		}

		public void Translate( Vector3 translation )
		{
			position = position + translation;
		}
	}
}
