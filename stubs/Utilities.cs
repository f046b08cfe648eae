// Stand-in for the phone's native plugin: the +1 button, sharing and the session log print one line;
// links open through Application.OpenURL; the setting CANDYCUBES_INSTALLED_APPS lists the installed packages (none by default).
using System;
using UnityEngine;

public static class Utilities
{
	public static void StartSessionLog( )
	{
		Console.WriteLine( "session log started" );
	}

	public static void EnablePlusOneButton( bool show, int x, int y, int size, int annotation )
	{
		Console.WriteLine( "+1 button: " + ( show ? "shown" : "hidden" ) );
	}

	public static void Share( string text )
	{
		Console.WriteLine( "share: " + text );
	}

	public static void OpenURL( string url )
	{
		Application.OpenURL( url );
	}

	public static string GetPackageName( )
	{
		return "com.example.candycubes";
	}

	public static bool IsAppInstalled( string packageName )
	{
		string installed = Environment.GetEnvironmentVariable( "CANDYCUBES_INSTALLED_APPS" ) ?? "";
		return Array.IndexOf( installed.Split( ',' ), packageName ) >= 0;
	}
}
