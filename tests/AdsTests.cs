/*
 * Opens the menu against a local HTTP server that serves the files under stubs/ads. The
 * constructor sets CANDYCUBES_ADS_URL, which sends the WWW stub's requests to this server, and
 * lists one installed app for the Utilities stub; Dispose clears both settings and closes the
 * server. xUnit creates a new instance for each test and disposes it afterwards, so each test gets
 * its own server and request count. Game.cs turns off parallel tests, which keeps these
 * process-wide settings from being shared between tests running at once.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

// The menu's ads bar against the ads server's files in stubs/ads, served on this machine
public class AdsTests : IDisposable
{
	HttpListener m_server = new HttpListener( );
	int m_requests;

	public AdsTests( )
	{
		// Listening on port 0 makes the system choose a free port; the probe reads that port and
		// stops, and the HttpListener then takes the port over.
		TcpListener probe = new TcpListener( IPAddress.Loopback, 0 );
		probe.Start( );
		string url = "http://127.0.0.1:" + ( (IPEndPoint)probe.LocalEndpoint ).Port + "/";
		probe.Stop( );
		m_server.Prefixes.Add( url );
		m_server.Start( );
		Task.Run( Serve );
		Environment.SetEnvironmentVariable( "CANDYCUBES_ADS_URL", url );
		// Chess is listed as installed, so its ad is expected to be left out of the bar.
		Environment.SetEnvironmentVariable( "CANDYCUBES_INSTALLED_APPS", "com.example.chess" );
	}

	async Task Serve( )
	{
		// stubs/ads is found by going four folders up from the test build output.
		string root = Path.Combine( AppContext.BaseDirectory, "..", "..", "..", "..", "stubs", "ads" );
		while( m_server.IsListening )
		{
			HttpListenerContext context = await m_server.GetContextAsync( );
			// Every request is counted, including those for missing files; the removed-ads test
			// expects the count to stay at zero.
			m_requests++;
			string file = Path.Combine( root, context.Request.Url.AbsolutePath.TrimStart( '/' ) );
			// A path with no matching file gets 404 and an empty body, so WWW reports an error for
			// it.
			context.Response.StatusCode = File.Exists( file ) ? 200 : 404;
			if( File.Exists( file ) )
				await context.Response.OutputStream.WriteAsync( File.ReadAllBytes( file ) );
			context.Response.Close( );
		}
	}

	public void Dispose( )
	{
		// Clearing the settings returns other test classes to the default of no ad server and no
		// installed apps.
		Environment.SetEnvironmentVariable( "CANDYCUBES_ADS_URL", null );
		Environment.SetEnvironmentVariable( "CANDYCUBES_INSTALLED_APPS", null );
		m_server.Close( );
	}

	// TGAds gives up on the list after 10 seconds of frames and on each image after 3
	const string ListTime = "wait 10";
	/// <summary>
	/// 19 seconds covers the list's 10 seconds plus 3 seconds for each of three images.
	/// </summary>
	const string ListAndThreeImagesTime = "wait 19";

	[Fact]
	public void BarShowsTheOtherAppsNotInstalledAndATapOpensTheLink( )
	{
		Assert.Contains( "ads: network initialised", Game.Start( "Menu" ) );
		string screen = Game.Do( ListAndThreeImagesTime, "show" );
		Assert.Contains( "[sudoku] Sudoku Mast..", screen );
		Assert.Contains( "[wordsearch] Word Search", screen );
		Assert.Contains( "[marbles] Marbles", screen );
		Assert.DoesNotContain( "Candy Cubes", screen );
		Assert.DoesNotContain( "Chess", screen );

		// The button's name is taken from the ten characters that end just before the space in
		// front of "[marbles]", trimmed.
		string marbles = screen.Substring( screen.IndexOf( "[marbles]" ) - 11, 10 ).Trim( );
		Assert.Contains( "open url: market://details?id=com.example.marbles", Game.Do( "tap " + marbles ) );
	}

	[Fact]
	public void RemovedAdsDownloadNothingAndStartNoAdNetwork( )
	{
		string start = Game.Start( "Menu", true, ( InAppPurchaseIds.GetShared( ).GetNonConsumableInAppPurchaseIdAtIndex( 0 ), 1 ) );
		Assert.DoesNotContain( "ads:", start );
		Assert.DoesNotContain( "AppImage", Game.Do( ListTime, "show" ) );
		Assert.Equal( 0, m_requests );
	}

	[Fact]
	public void WithoutTheServerTheBarIsHiddenAndTheErrorLogged( )
	{
		// The server stops before the menu starts, so every ad request fails.
		m_server.Stop( );
		// Both outputs are joined because the error may be printed during the start or during the
		// wait for the list.
		Assert.Contains( "error: Fail Whale!", Game.Start( "Menu" ) + Game.Do( ListTime ) );
		Assert.DoesNotContain( "AppImage", Game.Do( "show" ) );
	}
}
