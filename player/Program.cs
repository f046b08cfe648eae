// The start: registers the scenes, loads the first one (Menu, or the one named), then runs typed commands,
// one a line; after each, one second of frames runs. End of input ends the player.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Pointer position in screen pixels, starting at the screen's centre; every Frame call passes
	/// it, so frames run by wait or escape keep the pointer where the last tap or swipe left it.
	/// </summary>
	static Vector3 m_mouse = new Vector3( Screen.width / 2f, Screen.height / 2f, 0f );

	public static int Main( string[] args )
	{
		// With no argument the player opens Menu; otherwise the first argument names the scene.
		Start( args.Length > 0 ? args[0] : "Menu" );
		// If no scene name is set once loading and the first second of frames have run, the player
		// exits with 1 and reads no commands.
		if( Engine.sceneName == null )
			return 1;
		string line;
		while( ( line = Console.ReadLine( ) ) != null )
		{
			// Echoing each piped-in command puts it just before the lines it prints, so a
			// transcript reads as command and result.
			if( Console.IsInputRedirected )
				Console.WriteLine( "> " + line );
			Execute( line );
		}
		return 0;
	}

	public static void Start( string scene )
	{
		Scenes.Register( );
		Application.LoadLevel( scene );
		Engine.Frame( m_mouse );
		Run( 1f );
	}

	public static void Execute( string line )
	{
		// A null separator array splits on any whitespace, and RemoveEmptyEntries drops the gaps,
		// so "tap   A" gives two words and a blank line gives none.
		string[] words = line.Split( (char[])null, StringSplitOptions.RemoveEmptyEntries );
		float x, y;
		if( words.Length == 0 )
			return;
		// "tap X Y" is tried first; "tap 7" has two words, so it goes to TapObject and looks for
		// an object named "7". A three-word tap whose numbers do not parse, or a named swipe whose
		// object is not found, falls through to the usage line.
		if( words[0] == "tap" && words.Length == 3 && Number( words[1], out x ) && Number( words[2], out y ) )
			Tap( Camera.main.WorldToScreenPoint( new Vector3( x, y, 0f ) ) );
		else if( words[0] == "tap" && words.Length == 2 )
			TapObject( words[1] );
		else if( words[0] == "swipe" && words.Length == 2 && Number( words[1], out x ) )
			Swipe( x, new Vector3( Screen.width / 2f, Screen.height / 2f, 0f ) );
		else if( words[0] == "swipe" && words.Length == 3 && Number( words[1], out x ) && GameObject.Find( words[2] ) )
			Swipe( x, Camera.main.WorldToScreenPoint( GameObject.Find( words[2] ).transform.position ) );
		else if( words[0] == "escape" && words.Length == 1 )
		{
			// Escape is pressed for one frame, then one second runs so the game can react.
			Engine.Frame( m_mouse, key: KeyCode.Escape );
			Run( 1f );
		}
		else if( words[0] == "wait" && words.Length == 2 && Number( words[1], out x ) )
			Run( x );
		else if( words[0] == "show" && words.Length == 1 )
			Show( );
		else
			Console.WriteLine( "commands: tap NAME | tap X Y | swipe DX [NAME] | escape | wait SECONDS | show" );
	}

	static bool Number( string word, out float value )
	{
		// The invariant culture makes "-0.7" parse the same whatever the machine's locale;
		// NumberStyles.Float accepts a sign, a decimal point and an exponent.
		return float.TryParse( word, NumberStyles.Float, CultureInfo.InvariantCulture, out value );
	}

	static void TapObject( string name )
	{
		GameObject go = GameObject.Find( name );
		if( !go )
		{
			Console.WriteLine( "nothing named " + name + " on the screen" );
			return;
		}
		Vector3 point = Camera.main.WorldToScreenPoint( go.transform.position );
		// A tap is refused if the object's world position projects outside the screen, such as a
		// level button on a page scrolled away.
		if( !OnScreen( point ) )
		{
			Console.WriteLine( name + " is off the screen" );
			return;
		}
		Tap( point );
	}

	// Press and release the mouse over a screen point, as a finger would
	static void Tap( Vector3 point )
	{
		// The new point stays in m_mouse, so later frames keep the pointer here.
		m_mouse = point;
		// Press and release come in two frames one after the other, with no frames between them.
		Engine.Frame( m_mouse, mouseDown: true );
		Engine.Frame( m_mouse, mouseUp: true );
		Run( 1f );
	}

	// Press at a screen point, move dx pixels over several frames, release
	static void Swipe( float dx, Vector3 start )
	{
		m_mouse = start;
		Engine.Frame( m_mouse, mouseDown: true );
		// The move is split into ten equal steps, one frame each: "swipe -300" moves 30 pixels
		// left per frame and releases 300 pixels left of the start.
		for( int i = 0; i < 10; i++ )
		{
			m_mouse.x += dx / 10f;
			Engine.Frame( m_mouse );
		}
		Engine.Frame( m_mouse, mouseUp: true );
		Run( 1f );
	}

	public static void Run( float seconds )
	{
		// The frame count is seconds divided by Engine.FrameTime, rounded; zero or negative
		// seconds run no frames.
		for( int i = 0; i < (int)Math.Round( seconds / Engine.FrameTime ); i++ )
			Engine.Frame( m_mouse );
	}

	static bool OnScreen( Vector3 point )
	{
		// The edges count as on the screen.
		return point.x >= 0f && point.x <= Screen.width && point.y >= 0f && point.y <= Screen.height;
	}

	// Prints what the screen shows: buttons with their texture and labels, texts, sprites, overlays, music, the board
	public static void Show( )
	{
		Console.WriteLine( "scene: " + Engine.sceneName );
		foreach( GameObject go in Engine.Active( ) )
		{
			Renderer renderer = go.renderer;
			// A button line takes its texture name and every text below it, including texts under
			// buttons nested inside it.
			if( go.tag == "Button" )
			{
				string offScreen = OnScreen( Camera.main.WorldToScreenPoint( go.transform.position ) ) ? "" : " (off screen)";
				Console.WriteLine( "button " + go.name + " [" + TextureName( renderer.sharedMaterial ) + "]" + Texts( go.transform, false ) + offScreen );
			}
			else if( go.transform.parent == null )
			{
				// Only root objects reach here; a root whose name loses "(Clone)" was instantiated
				// at run time and is printed as an overlay under its name without the suffix.
				string name = go.name.Replace( "(Clone)", "" );
				if( name != go.name )
					Console.WriteLine( "overlay: " + name );
				// For a root object, texts under child buttons are left out, since those buttons
				// get their own lines.
				string texts = Texts( go.transform, true );
				if( texts.Length > 0 )
					Console.WriteLine( "text " + name + ":" + texts );
			}
			// A sprite line is printed only when the texture offset or scale differs from (0,0)
			// and (1,1). Box objects are skipped here; the board line shows them.
			if( renderer != null && go.tag != "Box" && renderer.sharedMaterial != null )
			{
				Vector2 offset = renderer.sharedMaterial.GetTextureOffset( "_MainTex" );
				Vector2 scale = renderer.sharedMaterial.GetTextureScale( "_MainTex" );
				if( offset.x != 0f || offset.y != 0f || scale.x != 1f || scale.y != 1f )
					Console.WriteLine( "sprite " + go.name + ": offset " + offset + " scale " + scale );
			}
			// A music line is printed for each object that has an AudioSource, saying whether it
			// is playing.
			AudioSource audio = go.audio;
			if( audio != null )
				Console.WriteLine( "music: " + ( audio.isPlaying ? "playing" : "off" ) );
		}
		GameObject controller = GameObject.Find( "GameController" );
		if( controller )
			Console.Write( Board( controller.GetComponent<GameController>( ) ) );
	}

	// The board from the level's text, top row first, one letter per box type, '.' where a box is gone
	public static string Board( LevelInfo level )
	{
		List<string> rows = new List<string>( );
		// The level text is split into rows at "row:" and into cells at ":Box:"; each cell's
		// fields are separated by '_'.
		foreach( string row in level.GetAsString( ).Split( new string[] { "row:" }, StringSplitOptions.RemoveEmptyEntries ) )
		{
			string line = "";
			foreach( string cell in row.Split( new string[] { ":Box:" }, StringSplitOptions.RemoveEmptyEntries ) )
			{
				string[] parts = cell.Split( '_' );
				// If the fourth field is "1", the third field picks the letter: 0 gives 'A' and 2
				// gives 'C'. Any other fourth field gives '.'.
				line += parts[3] == "1" ? (char)( 'A' + int.Parse( parts[2] ) ) : '.';
			}
			// Each row is inserted at the front, so the last row in the level text is printed
			// first.
			rows.Insert( 0, line );
		}
		return "board:\n" + string.Join( "\n", rows ) + "\n";
	}

	// The distinct texts below t; beside a button's own, those under another button are its own line
	static string Texts( Transform t, bool skipButtons )
	{
		List<string> texts = new List<string>( );
		Collect( t, skipButtons, texts );
		// The texts are joined with " | " after a leading space, so the caller can append them
		// straight to a name; with no texts the result is empty.
		return texts.Count > 0 ? " " + string.Join( " | ", texts ) : "";
	}

	static void Collect( Transform t, bool skipButtons, List<string> texts )
	{
		TextMesh mesh = t.GetComponent<TextMesh>( );
		// The walk is depth-first. Empty texts, texts on inactive objects and texts already
		// collected are skipped.
		if( mesh != null && t.gameObject.activeInHierarchy && mesh.text.Length > 0 && !texts.Contains( mesh.text ) )
			texts.Add( mesh.text );
		for( int i = 0; i < t.childCount; i++ )
		{
			// With skipButtons set, a child tagged Button is skipped together with everything
			// below it.
			if( !skipButtons || t.GetChild( i ).tag != "Button" )
				Collect( t.GetChild( i ), skipButtons, texts );
		}
	}

	static string TextureName( Material material )
	{
		// A material with no texture is shown as "none".
		return material.mainTexture ? material.mainTexture.name : "none";
	}
}
