/*
 * Fetches a JSON list of promoted apps and fills m_apps with every entry that is neither this app
 * nor installed, together with its downloaded image. A single shared instance is reached through
 * SharedTGAds. DownloadAdsData is a coroutine, so a MonoBehaviour must run it. After each app is
 * added, the first addition activates the ads bar through the MenuController-tagged object, and
 * every addition asks the TGAdsBar-tagged controller to refresh.
 */
using UnityEngine;
using System.Collections;

public class TGApp
{
	public string m_pid;
	public string m_title;
	public string m_description;
	public string m_imageLink;
	public string m_applink;
	public string m_packagename;
	public Texture2D m_imageTexture2D;
}

public class TGAds {
	
	/// <summary>
	/// This is set only after a non-empty response was parsed, so until then a rerun downloads
	/// again.
	/// </summary>
	public bool m_bAdsReady = false;
	bool m_adsBarActivated = false;
	string m_getListUrl = "https://ads.example/android/index.php?method=getListForAndroidAppsGoogle";
	
	public ArrayList m_apps = new ArrayList();
	
	#region public methods
	
	private static TGAds m_ads = null;
	
	public static TGAds SharedTGAds()
	{
		if ( m_ads==null ) {
			m_ads = new TGAds();
		}
		return m_ads;
	}
	
	public IEnumerator DownloadAdsData() {
		
		if ( !m_bAdsReady && m_getListUrl!=null ) {
			
			WWW www = new WWW(m_getListUrl);
			
			// Waiting is measured by summing frame time, so the list request is dropped after
			// about ten seconds of frames.
			float elapsedTime = 0.0f;
			while ( !www.isDone ) {
				elapsedTime += Time.deltaTime;
				if  ( elapsedTime>=10.0f ) {
					break;
				}
				yield return null;
			}

			// On timeout or error m_bAdsReady stays false and m_apps keeps its earlier contents.
			if ( !www.isDone || !string.IsNullOrEmpty(www.error) ) {
				Debug.LogError( string.Format( "Fail Whale!\n{0}", www.error) );
				yield break;
			}
			
			string response = www.text;
			if ( response.Length>0 ) {
				// The response is expected to be a top-level object whose "Data" key holds an
				// array of app objects.
				IDictionary search  = (IDictionary) MiniJSON.Json.Deserialize( response );
				IList allApps = (IList)search["Data"];
				
				if ( allApps != null ) {
					// The list is cleared only once a new list has arrived, so a failed fetch
					// keeps the previous apps.
					m_apps.Clear();
					for ( int i=0; i<allApps.Count; ++i ) {
						IDictionary appInfo = (IDictionary)allApps[i];
						
						if ( appInfo != null ) {
							TGApp app = new TGApp();
							app.m_pid = (string)appInfo["PID"];
							app.m_packagename = (string)appInfo["Package_Name"];
							app.m_applink = (string)appInfo["ApplicationLink"];
							
							if ( Utilities.GetPackageName() == app.m_packagename ) {
								continue;	// Do not include my self
							}
							
							if ( Utilities.IsAppInstalled( app.m_packagename ) ) {
								continue;	// Do not include installed apps
							}
							
							app.m_title = (string)appInfo["Title"];
							app.m_description = (string)appInfo["Message"];
							app.m_imageLink = (string)appInfo["ImageUrl"];
							
							// Download image
							WWW imageWWW = new WWW( app.m_imageLink );
							// The timer is reused, so each image gets its own three-second
							// allowance.
							elapsedTime = 0;
							while ( !imageWWW.isDone ) {
								elapsedTime += Time.deltaTime;
								if  ( elapsedTime>=3.0f ) {
									break;
								}
								yield return null;
							}
							
							// An image still loading after the wait leaves a null texture, but the
							// app is still added.
							app.m_imageTexture2D = imageWWW.isDone ? imageWWW.texture : null;
							
							m_apps.Add(app);
							
							// m_adsBarActivated ensures the menu is asked to activate the bar at
							// most once per instance.
							if ( !m_adsBarActivated ) {
								m_adsBarActivated = true;
								GameObject menuController = GameObject.FindGameObjectWithTag("MenuController");
								if ( menuController ) {
									menuController.GetComponent<MenuController>().ActivateAdsBar();
								}
							}
							
							// Try to update
							GameObject adsBarController = GameObject.FindGameObjectWithTag("TGAdsBar");
							if ( adsBarController ) {
								adsBarController.GetComponent<TGAdsBarController>().UpdateAds();	
							}
						}
					}
				}
				
				m_bAdsReady = true;
			}
		}
	}
	
	#endregion
}
