// Stand-in for PreviewLabs.PlayerPrefs: ints and bools kept in a file under Application.persistentDataPath,
// read on first use and written by Flush.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace PreviewLabs
{
	public static class PlayerPrefs
	{
		static Dictionary<string, int> s_values;

		static string filePath { get { return Path.Combine( Application.persistentDataPath, "PlayerPrefs.txt" ); } }

		static Dictionary<string, int> values
		{
			get
			{
				if( s_values == null )
				{
					s_values = new Dictionary<string, int>( );
					if( File.Exists( filePath ) )
					{
						foreach( string line in File.ReadAllLines( filePath ) )
						{
							int split = line.LastIndexOf( '=' );
							if( split > 0 )
								s_values[line.Substring( 0, split )] = int.Parse( line.Substring( split + 1 ) );
						}
					}
				}
				return s_values;
			}
		}

		public static int GetInt( string key, int defaultValue )
		{
			int value;
			return values.TryGetValue( key, out value ) ? value : defaultValue;
		}

		public static void SetInt( string key, int value )
		{
			values[key] = value;
		}

		public static bool GetBool( string key )
		{
			return GetBool( key, false );
		}

		public static bool GetBool( string key, bool defaultValue )
		{
			return GetInt( key, defaultValue ? 1 : 0 ) != 0;
		}

		public static void SetBool( string key, bool value )
		{
			SetInt( key, value ? 1 : 0 );
		}

		public static void Flush( )
		{
			List<string> lines = new List<string>( );
			foreach( KeyValuePair<string, int> pair in values )
				lines.Add( pair.Key + "=" + pair.Value );
			Directory.CreateDirectory( Application.persistentDataPath );
			File.WriteAllLines( filePath, lines );
		}
	}
}
