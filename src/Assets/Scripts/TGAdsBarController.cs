/*
 * Fills a row of ad buttons from the shared TGAds list in random order, and opens an app's link
 * when its button is tapped. Start hides every button and fills per-slot placeholders. UpdateAds
 * runs from Start and from TGAds as each app arrives, and it reassigns the slots until every slot
 * has an image. m_buttons, m_titles, m_allButtonImages and m_appInfos are parallel lists indexed
 * by slot.
 */
using UnityEngine;
using System.Collections;

public class TGAdsBarController : MonoBehaviour
{
	public GameObject[] m_buttons;
	public TextMesh[] m_titles;
	public GameObject m_adsBar;
	
	/// <summary>
	/// This becomes true only when every slot shows an image; after that, UpdateAds does nothing.
	/// </summary>
	bool m_bPopulated = false;
	
	/// <summary>
	/// Each slot holds 1 when an image is shown, otherwise 0.
	/// </summary>
	ArrayList m_allButtonImages = new ArrayList();
	ArrayList m_appInfos = new ArrayList();
	
	// Use this for initialization
	void Start ()
	{
		for ( int i=0; i<m_buttons.Length; ++i ) {
			m_buttons[i].SetActive(false);	// initially no ads
			m_titles[i].text = string.Empty;
			m_allButtonImages.Add(0);
			TGApp app = new TGApp();
			m_appInfos.Add(app);
		}
		
		// Ads downloaded before this object started are shown at once; otherwise the bar is
		// hidden.
		if ( TGAds.SharedTGAds().m_apps.Count>0 ) {
			UpdateAds();
		}
		else {
			m_adsBar.SetActive(false);
		}
	}
	
	
	public void UpdateAds() {

		if ( !m_bPopulated && TGAds.SharedTGAds().m_apps.Count>0 ) {
			try {
				ArrayList tempApps = new ArrayList();
				for ( int i=0; i<TGAds.SharedTGAds().m_apps.Count; ++i ) {
					tempApps.Add(TGAds.SharedTGAds().m_apps[i]);
				}
				
				ArrayList shuffledApps = new ArrayList();
				// Random picks are moved out of a copy until it is empty, which shuffles the apps
				// without touching m_apps.
				while ( tempApps.Count>0 ) {
					int index = TGUnityUtilities.RandomNumber(0,tempApps.Count-1);
					shuffledApps.Add(tempApps[index]);
					tempApps.RemoveAt(index);
				}
				
				int j = -1;
				// Example: 5 apps and 9 buttons fill 5 slots, while 12 apps fill 9.
				int maxAllowedToDisplay = TGAds.SharedTGAds().m_apps.Count>m_buttons.Length ? m_buttons.Length : TGAds.SharedTGAds().m_apps.Count;
				for( int i=0; i<shuffledApps.Count; ++i ) {
					TGApp app = (TGApp)shuffledApps[i];

					j++;
					if ( j>=maxAllowedToDisplay ) {
						break;
					}		
					
					GameObject button = m_buttons[j];
					button.SetActive(true);
					
					if ( app.m_imageTexture2D!=null ) {
						Material newMat = new Material(button.renderer.material);
						button.renderer.material = newMat;
					
						button.renderer.material.mainTexture = app.m_imageTexture2D;
						button.GetComponent<ButtonState>().m_texture1 = app.m_imageTexture2D;
						button.GetComponent<ButtonState>().m_texture2 = app.m_imageTexture2D;
						m_allButtonImages[j] = 1;
					}
					else {
						button.renderer.material.mainTexture = null;
						button.GetComponent<ButtonState>().m_texture1 = null;
						button.GetComponent<ButtonState>().m_texture2 = null;
						m_allButtonImages[j] = 0;
					}
					
					string title = app.m_title;
					// A title longer than 13 characters keeps 11 characters plus "..", which
					// totals 13.
					if ( title.Length > 13 ) {
						title = title.Remove(11, title.Length-11);
						title += "..";
					}
					
					m_titles[j].text = title;
					m_appInfos[j] = app;
				}	
				
				//Check if all images are downloaded! If not, there must be more ads!
				bool bMoreAdToDownload = false;
				// Slots beyond the available apps stay 0, so with fewer apps than buttons the bar
				// is never marked populated and each call reshuffles.
				for ( int i=0; i<m_allButtonImages.Count; ++i ) {
					if ( (int)m_allButtonImages[i]==0 ) {
						bMoreAdToDownload = true;
						break;
					}
				}
				if ( !bMoreAdToDownload ) {
					m_bPopulated = true;
				}
			}
			catch ( System.Exception e ) {
				print ("Exception happening" + e.Message);
			}
		}
	}
	
	/// <summary>
	/// Maps AppImage1..AppImage9 to slots 0..8; any other name does nothing.
	/// </summary>
	public void TappedOnButton(string hitName) {
		int index = -1;
		
		if ( hitName == "AppImage1" ) {
			index = 0;
		}
		else if ( hitName == "AppImage2" ) {
			index = 1;
		}
		else if ( hitName == "AppImage3" ) {
			index = 2;
		}
		else if ( hitName == "AppImage4" ) {
			index = 3;
		}
		else if ( hitName == "AppImage5" ) {
			index = 4;
		}
		else if ( hitName == "AppImage6" ) {
			index = 5;
		}
		else if ( hitName == "AppImage7" ) {
			index = 6;
		}
		else if ( hitName == "AppImage8" ) {
			index = 7;
		}
		else if ( hitName == "AppImage9" ) {
			index = 8;
		}	
		
		if ( index>=0 ) {
			TGApp app = (TGApp)m_appInfos[index];
			// A slot that was never filled holds an empty TGApp with a null link, so tapping it is
			// ignored.
			if( app.m_applink!=null ) {
				Utilities.OpenURL(app.m_applink);
			}

		}			
	}
}
