// Stand-in for Unity's rendering, text, sound and asset types, and WWW. What a person would see or hear
// from them (a sound, the music, an animation) is printed as one line.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class Texture2D : Object
	{
		public Texture2D( int width, int height )
		{
		}
	}

	public class Material : Object
	{
		public Texture2D mainTexture;
		Vector2 m_offset = new Vector2( 0f, 0f );
		Vector2 m_scale = new Vector2( 1f, 1f );

		public Material( string name )
		{
			this.name = name;
		}

		public Material( Material source )
		{
			name = source.name;
			mainTexture = source.mainTexture;
			m_offset = source.m_offset;
			m_scale = source.m_scale;
		}

		public void SetTextureOffset( string propertyName, Vector2 offset ) { m_offset = offset; }
		public void SetTextureScale( string propertyName, Vector2 scale ) { m_scale = scale; }
		public Vector2 GetTextureOffset( string propertyName ) { return m_offset; }
		public Vector2 GetTextureScale( string propertyName ) { return m_scale; }
	}

	public class Renderer : Component
	{
		Material m_material;
		bool m_instanced;

		public Material sharedMaterial
		{
			get { return m_material; }
			set { m_material = value; m_instanced = false; }
		}

		// The first read makes this renderer's own copy of a shared material, as in Unity.
		public Material material
		{
			get
			{
				if( !m_instanced && m_material != null )
				{
					m_material = new Material( m_material );
					m_instanced = true;
				}
				return m_material;
			}
			set { m_material = value; m_instanced = true; }
		}

		public Bounds bounds { get { return new Bounds( transform.position, transform.localScale ); } }
	}

	// A box collider from the object's position and scale.
	public class Collider : Component
	{
		public Bounds bounds { get { return new Bounds( transform.position, transform.localScale ); } }
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool isPlaying;

		public void Play( )
		{
			isPlaying = true;
			Console.WriteLine( "music: " + clip.name + " playing" );
		}

		public void Stop( )
		{
			if( isPlaying )
				Console.WriteLine( "music: " + clip.name + " stopped" );
			isPlaying = false;
		}

		public static void PlayClipAtPoint( AudioClip clip, Vector3 position )
		{
			Console.WriteLine( "sound: " + clip.name );
		}
	}

	public class Animation : Component
	{
		public bool Play( )
		{
			Console.WriteLine( "animation: " + name );
			return true;
		}
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }

		public TextAsset( string text )
		{
			this.text = text;
		}
	}

	// A real HTTP GET. The setting CANDYCUBES_ADS_URL replaces the scheme and host of every URL with a base URL
	// on this machine; without it the request fails as it would offline.
	public class WWW
	{
		static HttpClient s_client = new HttpClient( ) { Timeout = TimeSpan.FromSeconds( 10 ) };
		internal static int s_pending;

		string m_url;
		string m_error;
		Task<byte[]> m_task;

		public WWW( string url )
		{
			m_url = url;
			string baseUrl = Environment.GetEnvironmentVariable( "CANDYCUBES_ADS_URL" );
			if( string.IsNullOrEmpty( baseUrl ) )
			{
				m_error = "Could not resolve host: " + new Uri( url ).Host;
				return;
			}
			m_task = Get( baseUrl.TrimEnd( '/' ) + new Uri( url ).PathAndQuery );
		}

		static async Task<byte[]> Get( string url )
		{
			Interlocked.Increment( ref s_pending );
			try
			{
				HttpResponseMessage response = await s_client.GetAsync( url );
				if( !response.IsSuccessStatusCode )
					throw new HttpRequestException( (int)response.StatusCode + " " + response.ReasonPhrase );
				return await response.Content.ReadAsByteArrayAsync( );
			}
			finally
			{
				Interlocked.Decrement( ref s_pending );
			}
		}

		public bool isDone { get { return m_task == null || m_task.IsCompleted; } }

		public string error
		{
			get
			{
				if( m_task != null && m_task.IsFaulted )
					return m_task.Exception.InnerException.Message;
				return m_error;
			}
		}

		public string text { get { return isDone && error == null ? Encoding.UTF8.GetString( m_task.Result ) : ""; } }

		public Texture2D texture
		{
			get { return isDone && error == null ? new Texture2D( 1, 1 ) { name = Path.GetFileNameWithoutExtension( new Uri( m_url ).AbsolutePath ) } : null; }
		}
	}
}
