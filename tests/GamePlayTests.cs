/*
 * Plays the GamePlay scene through typed commands and checks the board, the sounds, the status
 * screens, the prefs that are stored and the interstitial count. Each test starts with fresh data.
 * Play opens pack 1 at the chosen level by setting LevelsPack and CurrentLevel and then tapping
 * ReplayButton, which reloads the board from those prefs. Boards are compared with the text from
 * Game.Board, which lists the top row first.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class GamePlayTests
{
	// 5x5 Level1: column c stands at x = c - 2, row r (0 at the bottom) at y = -3.7 + r
	const string Level1 = "BBCBC\nBBBBC\nCCCCC\nCBCCC\nACCBA\n";
	/// <summary>
	/// The first tap, at column 0 and row 3, hits the B group of row 3 (columns 0 to 3) and row 4
	/// (columns 0, 1 and 3); the cubes above drop into the gaps.
	/// </summary>
	static readonly string[] Clear = { "tap -2 -0.7", "tap -2 -2.7", "tap -1 -3.7", "tap -2 -3.7" };
	/// <summary>
	/// Tapping the same cell twice and waiting 2 seconds leaves the level on its failed screen.
	/// </summary>
	static readonly string[] Stuck = { "tap -2 -2.7", "tap -2 -2.7", "wait 2" };

	static string Play( int level = 1, params (string, int)[] prefs )
	{
		Game.Start( "GamePlay", true, prefs );
		PreviewLabs.PlayerPrefs.SetInt( "LevelsPack", 1 );
		PreviewLabs.PlayerPrefs.SetInt( "CurrentLevel", level );
		return Game.Do( "tap ReplayButton" );
	}

	static int Count( string text, string part )
	{
		// Regex.Escape makes the part match as literal text.
		return Regex.Matches( text, Regex.Escape( part ) ).Count;
	}

	[Fact]
	public void EachPacksFirstLevelLoadsAsItsFile( )
	{
		for( int pack = 1; pack <= 5; pack++ )
		{
			// Pack p has boards of 3 + 2p cells a side: pack 1 is 5x5 and pack 5 is 13x13.
			string folder = "Levels" + ( 3 + 2 * pack ) + "x" + ( 3 + 2 * pack );
			Game.Start( "GamePlay", true, ( "LevelsPack", pack ) );
			string file = File.ReadAllText( Path.Combine( AppContext.BaseDirectory, "Resources", folder, "Level1.txt" ) );
			// The level file with its newlines removed must equal the controller's level string.
			Assert.Equal( file.Replace( "\n", "" ), GameObject.Find( "GameController" ).GetComponent<GameController>( ).GetAsString( ) );
		}
	}

	[Fact]
	public void HelpComesFirstAndTheBoardWaitsForIt( )
	{
		Game.Start( "GamePlay", true, ( "ShowHelp", 1 ) );
		// While help is shown, a tap on the board must leave it unchanged; after escape the same
		// tap changes it.
		Assert.Contains( "overlay: HelpScreen", Game.Do( "tap -2 -0.7", "show" ) );
		Assert.Equal( "board:\n" + Level1, Game.Board( ) );
		Assert.DoesNotContain( "overlay", Game.Do( "escape", "tap -2 -0.7", "show" ) );
		Assert.NotEqual( "board:\n" + Level1, Game.Board( ) );
	}

	[Fact]
	public void GroupTapRemovesItDropsTheCubesAboveAndClosesEmptyColumns( )
	{
		Play( );
		string sounds = Game.Do( "tap -2 -0.7" );
		Assert.Contains( "sound: right-move", sounds );
		Assert.Contains( "sound: cubes-dropped", sounds );
		// Row 3 keeps only its C in column 4, and row 4 keeps its C, which has dropped from column
		// 2.
		Assert.Equal( "board:\n....C\n..C.C\nCCCCC\nCBCCC\nACCBA\n", Game.Board( ) );
		Game.Do( "tap 2 0.3" );
		// Removing that C group empties column 4; the remaining cubes end in the bottom row as A,
		// B, B, A.
		Assert.Equal( "board:\n.....\n.....\n.....\n.....\nABBA.\n", Game.Board( ) );
	}

	[Fact]
	public void LoneCubeTapPlaysTheWrongMoveAndChangesNothing( )
	{
		Play( );
		Assert.Contains( "sound: wrong-move", Game.Do( "tap -2 -3.7" ) );
		Assert.Equal( "board:\n" + Level1, Game.Board( ) );
	}

	[Fact]
	public void ClearingTheBoardStoresCompletionAndShowsCompleted( )
	{
		Play( );
		Assert.Contains( "animation: Excellent", Game.Do( Clear ) );
		Assert.Equal( 1, Game.Pref( "LevelsCompletedIn5x5" ) );
		// The status screen is not up straight after the board clears; it is expected after 2 more
		// seconds.
		Assert.DoesNotContain( "overlay", Game.Do( "show" ) );
		string screen = Game.Do( "wait 2", "show" );
		Assert.Contains( "text LevelStatusScreen: Completed", screen );
		Assert.Contains( "button NextButton", screen );
		Assert.DoesNotContain( "RetryButton", screen );
	}

	[Fact]
	public void StuckBoardShowsFailedAndRetryPlaysItAgain( )
	{
		Play( );
		string screen = Game.Do( Stuck ) + Game.Do( "show" );
		Assert.Contains( "animation: NoMoreMoves", screen );
		Assert.Contains( "sound: level-failed", screen );
		Assert.Contains( "text LevelStatusScreen: Failed", screen );
		Assert.DoesNotContain( "NextButton", screen );
		// -1 is Game.Pref's default, so the completion count was never stored.
		Assert.Equal( -1, Game.Pref( "LevelsCompletedIn5x5" ) );

		Game.Do( "tap RetryButton" );
		Assert.Equal( "board:\n" + Level1, Game.Board( ) );
	}

	[Fact]
	public void NextOpensTheFollowingLevelAndPackSelectionAfterTheLast( )
	{
		Play( );
		Game.Do( Clear );
		Game.Do( "wait 2", "tap NextButton" );
		Assert.Equal( 2, Game.Pref( "CurrentLevel" ) );
		Assert.Matches( "^board:\n([A-E]{5}\n){5}$", Game.Board( ) );

		// Level 1 is copied in as Level30 so the same taps clear the last level; finally deletes
		// the copy even if the test fails.
		string last = Path.Combine( AppContext.BaseDirectory, "Resources", "Levels5x5", "Level30.txt" );
		File.Copy( Path.Combine( AppContext.BaseDirectory, "Resources", "Levels5x5", "Level1.txt" ), last, true );
		try
		{
			// With 29 levels completed, clearing level 30 finishes the pack, and Next is expected
			// to open pack selection.
			Play( 30, ( "LevelsCompletedIn5x5", 29 ) );
			Game.Do( Clear );
			Game.Do( "wait 2", "tap NextButton" );
			Assert.Equal( "LevelPackSelection", Engine.sceneName );
		}
		finally
		{
			File.Delete( last );
		}
	}

	[Fact]
	public void EveryThirdNextRetryOrMenuShowsAnInterstitialUnlessAdsAreRemoved( )
	{
		string removeAds = InAppPurchaseIds.GetShared( ).GetNonConsumableInAppPurchaseIdAtIndex( 0 );
		// The same run is made without the remove-ads flag and with it set to 1.
		foreach( int removed in new int[] { 0, 1 } )
		{
			Play( 1, ( removeAds, removed ) );
			string[] retries = new string[3];
			for( int i = 0; i < 3; i++ )
				retries[i] = Game.Do( Stuck ) + Game.Do( "tap RetryButton" );
			Assert.DoesNotContain( "interstitial", retries[0] + retries[1] );
			// Only the third retry shows an interstitial, and none is shown when ads are removed.
			Assert.Equal( 1 - removed, Count( retries[2], "ads: interstitial shown" ) );
		}
	}

	[Fact]
	public void CreateButtonOpensACreatedBoardOfThePacksSize( )
	{
		// Pack 4 gives 11x11 boards; a created board is expected to store level 0.
		Game.Start( "LevelSelection", true, ( "LevelsPack", 4 ) );
		Game.Do( "tap CreateButton" );
		Assert.Equal( 0, Game.Pref( "CurrentLevel" ) );
		Assert.Matches( "^board:\n([A-E]{11}\n){11}$", Game.Board( ) );
	}

	[Fact]
	public void PauseHoldsTheBoardAndItsSoundIsRemembered( )
	{
		Play( );
		Assert.Contains( "overlay: PauseScreen", Game.Do( "tap PauseButton", "show" ) );
		// Turning the sound off from the pause screen stops the game music and stores
		// SoundDisabled as 1.
		Assert.Contains( "music: game-music stopped", Game.Do( "tap SoundButton" ) );
		Assert.Equal( 1, Game.Pref( "SoundDisabled" ) );
		Assert.DoesNotContain( "overlay", Game.Do( "tap ContinueButton", "show" ) );
		Game.Do( "tap -2 -0.7" );
		Assert.NotEqual( "board:\n" + Level1, Game.Board( ) );

		// Escape closes the pause screen just as Continue does.
		Game.Do( "tap PauseButton", "escape" );
		Assert.DoesNotContain( "overlay", Game.Do( "show" ) );
		Game.Do( "tap PauseButton", "tap MenuButton" );
		Assert.Equal( "LevelSelection", Engine.sceneName );
	}

	[Fact]
	public void ReplayRestartsAndEscapeShowsTheRatingScreen( )
	{
		Play( );
		Game.Do( "tap -2 -0.7", "tap ReplayButton" );
		Assert.Equal( "board:\n" + Level1, Game.Board( ) );
		Assert.Contains( "overlay: RatingScreenWithoutAds", Game.Do( "escape", "show" ) );
	}

	[Fact]
	public void StatusScreenSharesAndGoesBackToLevelSelection( )
	{
		Play( );
		Game.Do( Stuck );
		Assert.Contains( "share: Playing awesome puzzle game Candy Cubes", Game.Do( "tap ShareButton" ) );
		// The share button is expected to show its texture named "share" again after being tapped.
		Assert.Equal( "share", Game.Texture( "ShareButton" ) );
		Game.Do( "tap MenuButton" );
		Assert.Equal( "LevelSelection", Engine.sceneName );
	}
}
