using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void SpritesShowTheirAtlasFramesAndTheAnimationMovesOn( )
	{
		// Each test starts the Menu scene again; the sound test passes freshData: false to keep
		// stored preferences, so the other starts appear to begin with fresh data.
		Game.Start( "Menu" );
		GameObject title = GameObject.Find( "Title" );
		Assert.Equal( "(0, 0.531)", title.renderer.sharedMaterial.GetTextureOffset( "_MainTex" ).ToString( ) );
		Assert.Equal( "(0.781, 0.469)", title.renderer.sharedMaterial.GetTextureScale( "_MainTex" ).ToString( ) );
		Assert.Equal( "(4, 1, 1.2)", title.transform.localScale.ToString( ) );

		Material candy = GameObject.Find( "Candy" ).renderer.sharedMaterial;
		// The animation advances twice a second over three frames: at Time.time 1.2, frame is 2
		// and offset x is 200/512 ≈ 0.3906; half a second later (2+1)%3 gives frame 0 and offset
		// 0.
		int frame = (int)( Time.time * 2 ) % 3;
		// Precision 4 compares values rounded to four decimals, which allows for float error.
		Assert.Equal( frame * 100f / 512f, candy.GetTextureOffset( "_MainTex" ).x, 4 );
		Assert.Equal( "(0.195, 0.391)", candy.GetTextureScale( "_MainTex" ).ToString( ) );
		Game.Do( "wait 0.5" );
		Assert.Equal( ( frame + 1 ) % 3 * 100f / 512f, candy.GetTextureOffset( "_MainTex" ).x, 4 );
	}

	[Fact]
	public void ButtonShowsItsPressedLookUntilReleasedAndThenItsState( )
	{
		Game.Start( "Menu" );
		Vector3 help = Camera.main.WorldToScreenPoint( GameObject.Find( "HelpButton" ).transform.position );
		Engine.Frame( help, mouseDown: true );
		// The pressed texture holds only while the mouse is down; the mouse-up restores the normal
		// one.
		Assert.Equal( "help-pressed", Game.Texture( "HelpButton" ) );
		Engine.Frame( help, mouseUp: true );
		Assert.Equal( "help", Game.Texture( "HelpButton" ) );

		Assert.Equal( "sound-on", Game.Texture( "SoundButton" ) );
		// The completed Help tap raises the help overlay, which pauses the menu, so OkButton
		// closes it before the sound tap.
		Game.Do( "tap OkButton", "tap SoundButton" );
		Assert.Equal( "sound-off", Game.Texture( "SoundButton" ) );
	}

	[Fact]
	public void HelpPausesTheMenuUntilOk( )
	{
		Game.Start( "Menu" );
		Assert.Contains( "overlay: HelpScreen", Game.Do( "tap HelpButton", "show" ) );
		// A tap away from OkButton leaves the overlay up and the scene unchanged.
		Game.Do( "tap 0 1.2" );
		Assert.Equal( "Menu", Engine.sceneName );
		Assert.DoesNotContain( "overlay: HelpScreen", Game.Do( "tap OkButton", "show" ) );
		Game.Do( "tap PlayButton" );
		Assert.Equal( "LevelPackSelection", Engine.sceneName );
		// Reaching level pack selection after the help screen leaves ShowHelp stored as 1.
		Assert.Equal( 1, Game.Pref( "ShowHelp" ) );
	}

	[Fact]
	public void SoundOffIsRememberedByTheNextStart( )
	{
		Assert.Contains( "music: menu-music playing", Game.Start( "Menu" ) );
		Assert.Contains( "music: menu-music stopped", Game.Do( "tap SoundButton" ) );

		// Because freshData is false, the sound-off choice stored by the earlier start stays, so
		// no music plays.
		string start = Game.Start( "Menu", freshData: false );
		Assert.DoesNotContain( "playing", start );
		Assert.Equal( "sound-off", Game.Texture( "SoundButton" ) );
	}

	[Fact]
	public void HighScoresStoresNoReplayAndAsksForItsScene( )
	{
		Game.Start( "Menu" );
		// A failed scene load is reported as an error, so the scene stays Menu and ShowReplay
		// stays 0.
		Assert.Contains( "error: Scene 'HighScores' couldn't be loaded", Game.Do( "tap HighScoreButton" ) );
		Assert.Equal( 0, Game.Pref( "ShowReplay" ) );
		Assert.Equal( "Menu", Engine.sceneName );
	}

	[Fact]
	public void EscapeShowsTheRatingScreenWithoutAdsWhenThereAreNone( )
	{
		Game.Start( "Menu" );
		Assert.Contains( "overlay: RatingScreenWithoutAds", Game.Do( "escape", "show" ) );
	}

	[Fact]
	public void ShareAndPurchases( )
	{
		Game.Start( "Menu" );
		Assert.Contains( "share: Playing awesome puzzle game Candy Cubes", Game.Do( "tap ShareButton" ) );
		Assert.Contains( "overlay: StoreScreen", Game.Do( "tap PurchasesButton", "show" ) );
	}
}
