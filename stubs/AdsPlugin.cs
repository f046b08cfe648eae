// Stand-in for the ad network's plugin: no ads are fetched or shown; each call prints one line.
using System;

public class AdsPlugin
{
	public static readonly AdsPlugin Instance = new AdsPlugin( );

	public void Initialize( )
	{
		Console.WriteLine( "ads: network initialised" );
	}

	public void ShowInterstitial( )
	{
		Console.WriteLine( "ads: interstitial shown" );
	}

	public void HideBanner( )
	{
		Console.WriteLine( "ads: banner hidden" );
	}
}
