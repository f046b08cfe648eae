using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

// Starts the game as the player does and runs typed commands, giving back what they print. Each start forgets what
// the game held in memory, as a new run of the program does; fresh data begins with nothing saved.
static class Game
{
	/// <summary>
	/// Tests share static game state and the console, so the assembly turns off parallel runs.
	/// </summary>
	public static string Start( string scene, bool freshData = true, params (string key, int value)[] prefs )
	{
		if( freshData )
			Environment.SetEnvironmentVariable( "CANDYCUBES_DATA", Path.Combine( Path.GetTempPath( ), "candycubes-tests", Guid.NewGuid( ).ToString( ) ) );
		// Reset before the prefs below are set, so they land in the dictionary reread from the new
		// folder rather than the old one.
		Forget( typeof( PreviewLabs.PlayerPrefs ), "s_values", null );
		Forget( typeof( SoundManager ), "soundEnabled", -1 );
		Forget( typeof( TGAds ), "m_ads", null );
		Forget( typeof( LevelStatusScreenController ), "m_CounterToShowAds", 0 );
		// Held in memory only, without Flush; the scene loaded next reads them.
		foreach( (string key, int value) pref in prefs )
			PreviewLabs.PlayerPrefs.SetInt( pref.key, pref.value );
		return Capture( ( ) => Program.Start( scene ) );
	}

	public static string Do( params string[] commands )
	{
		return Capture( ( ) => Array.ForEach( commands, Program.Execute ) );
	}

	public static int Pref( string key )
	{
		return PreviewLabs.PlayerPrefs.GetInt( key, -1 );
	}

	public static string Board( )
	{
		return Program.Board( GameObject.Find( "GameController" ).GetComponent<GameController>( ) );
	}

	public static string Texture( string name )
	{
		return GameObject.Find( name ).renderer.sharedMaterial.mainTexture.name;
	}

	static void Forget( Type type, string field, object value )
	{
		// A renamed or non-static field makes GetField return null, so this call throws.
		type.GetField( field, BindingFlags.Static | BindingFlags.NonPublic ).SetValue( null, value );
	}

	static string Capture( Action action )
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter( );
		Console.SetOut( output );
		try
		{
			action( );
		}
		finally
		{
			// Restored in finally so a throwing command does not leave the console captured.
			Console.SetOut( console );
		}
		return output.ToString( );
	}
}
