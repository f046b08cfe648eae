using UnityEngine;
using System.Collections;

// Reads the sprite atlas descriptions (each frame by file name with x, y, w, h from the top left, and the atlas's size)
public class BackWork : MonoBehaviour
{
	Hashtable m_atlases = new Hashtable( );
	
	public Vector2 GetMetaDataFor( string atlasFilePath )
	{
		IDictionary size = (IDictionary)( (IDictionary)GetAtlas( atlasFilePath )["meta"] )["size"];
		return new Vector2( ToFloat( size["w"] ), ToFloat( size["h"] ) );
	}
	
	public Rect GetRectFor( string imageFileName, string atlasFilePath )
	{
		IDictionary frames = (IDictionary)GetAtlas( atlasFilePath )["frames"];
		IDictionary frame = (IDictionary)( (IDictionary)frames[imageFileName] )["frame"];
		return new Rect( ToFloat( frame["x"] ), ToFloat( frame["y"] ), ToFloat( frame["w"] ), ToFloat( frame["h"] ) );
	}
	
	IDictionary GetAtlas( string atlasFilePath )
	{
		if( !m_atlases.ContainsKey( atlasFilePath ) )
		{
			TextAsset textAsset = (TextAsset)Resources.Load( atlasFilePath, typeof( TextAsset ) );
			m_atlases[atlasFilePath] = MiniJSON.Json.Deserialize( textAsset.text );
		}
		return (IDictionary)m_atlases[atlasFilePath];
	}
	
	float ToFloat( object value )
	{
		return System.Convert.ToSingle( value );
	}
}
