/*
 * Opens the pack selection, level selection and level grid scenes with chosen progress prefs, then
 * checks what Show prints, the prefs stored by taps and swipes, and the scene each one leads to.
 * Level buttons are named ButtonP_N, where P is the 0-based page and N the level's place on that
 * page, so Button2_10 shows level 30.
 */
using UnityEngine;
using Xunit;

public class LevelSelectionTests
{
	[Fact]
	public void PackSelectionShowsProgressAndStoresTheChosenPack( )
	{
		Game.Start( "LevelPackSelection", true, ( "LevelsCompletedIn7x7", 12 ) );
		string screen = Game.Do( "show" );
		// Each pack button shows its completed count out of 30 in its text.
		Assert.Contains( "button LevelsPack5x5 [pack5x5] ( 0 / 30 )", screen );
		Assert.Contains( "button LevelsPack7x7 [pack7x7] ( 12 / 30 )", screen );

		Game.Do( "tap LevelsPack9x9" );
		// 9x9 is the third pack, so it is stored as 3.
		Assert.Equal( 3, Game.Pref( "LevelsPack" ) );
		Assert.Equal( "LevelSelection", Engine.sceneName );
	}

	[Fact]
	public void LevelImagesAndPageComeFromProgress( )
	{
		Game.Start( "LevelSelection", true, ( "LevelsPack", 2 ), ( "LevelsCompletedIn7x7", 12 ) );
		string screen = Game.Do( "show" );
		// With 12 levels done, the next level, 13, is on the second page (11 to 20), which is
		// expected on screen; the first and third pages are off screen.
		Assert.Contains( "button Button0_1 [completed] 1 (off screen)", screen );
		// The "\n" ends the line right after the label, so the button must not carry "(off
		// screen)".
		Assert.Contains( "button Button1_2 [completed] 12\n", screen );
		Assert.Contains( "button Button1_3 [incomplete] 13\n", screen );
		Assert.Contains( "button Button1_4 [locked] 14\n", screen );
		Assert.Contains( "button Button2_10 [locked] 30 (off screen)", screen );
	}

	[Fact]
	public void LockedLevelShowsTheLockedScreenUntilDismissed( )
	{
		Game.Start( "LevelSelection", true, ( "LevelsPack", 1 ), ( "LevelsCompletedIn5x5", 1 ) );
		Assert.Contains( "overlay: LockedScreen", Game.Do( "tap Button0_3", "show" ) );
		Assert.DoesNotContain( "overlay", Game.Do( "escape", "show" ) );
		Assert.Contains( "overlay: LockedScreen", Game.Do( "tap Button0_3", "show" ) );
		// A tap at the world origin, away from the overlay's buttons, also closes it; the level is
		// never stored, so CurrentLevel stays at the default -1.
		Assert.DoesNotContain( "overlay", Game.Do( "tap 0 0", "show" ) );
		Assert.Equal( -1, Game.Pref( "CurrentLevel" ) );

		Game.Do( "tap Button0_2" );
		Assert.Equal( "GamePlay", Engine.sceneName );
	}

	[Fact]
	public void OpenLevelStartsGamePlayWithHelp( )
	{
		Game.Start( "LevelSelection", true, ( "LevelsPack", 1 ), ( "LevelsCompletedIn5x5", 1 ) );
		Game.Do( "tap Button0_2" );
		Assert.Equal( "GamePlay", Engine.sceneName );
		Assert.Equal( 2, Game.Pref( "CurrentLevel" ) );
		Assert.Contains( "overlay: HelpScreen", Game.Do( "show" ) );
		Assert.Equal( 0, Game.Pref( "ShowHelp" ) );
	}

	[Fact]
	public void SwipeSnapsToTheNearestPage( )
	{
		Game.Start( "LevelSelection", true, ( "LevelsPack", 1 ) );
		Transform page = GameObject.Find( "LevelPage2" ).transform;
		// A 150-pixel swipe that starts on a level button must not open that level.
		Game.Do( "swipe -150 Button0_1" );
		Assert.Equal( "LevelSelection", Engine.sceneName );
		Game.Do( "swipe -300" );
		// After a 300-pixel swipe from the centre, LevelPage2 is expected near x = 6; a further
		// 450-pixel swipe is expected to bring it to 0.
		Assert.InRange( page.position.x, 5.9f, 6.1f );
		Game.Do( "swipe -450" );
		Assert.InRange( page.position.x, -0.1f, 0.1f );
		Assert.InRange( GameObject.Find( "Button1_1" ).transform.position.x, -1.4f, -1.2f );
	}

	[Fact]
	public void GridStoresTheTappedNumberAndStartsIt( )
	{
		Game.Start( "LevelSelectionGrid" );
		Assert.Contains( "button 30 [level] 30", Game.Do( "show" ) );
		// Two words with no numbers make this a tap on the button named "7".
		Game.Do( "tap 7" );
		Assert.Equal( 7, Game.Pref( "CurrentLevel" ) );
		Assert.Contains( "text LevelLabel: Level: 7", Game.Do( "show" ) );
	}

	[Fact]
	public void BackAndEscapeGoBackOneScreen( )
	{
		Game.Start( "LevelSelection" );
		// Escape from level selection goes back to pack selection, as its BackButton does.
		Game.Do( "escape" );
		Assert.Equal( "LevelPackSelection", Engine.sceneName );
		Game.Do( "tap LevelsPack5x5", "tap BackButton" );
		Assert.Equal( "LevelPackSelection", Engine.sceneName );
		Game.Do( "tap BackButton" );
		Assert.Equal( "Menu", Engine.sceneName );
	}
}
