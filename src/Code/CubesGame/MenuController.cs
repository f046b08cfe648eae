/*
 * Runs the main menu. Start logs a session and, only when the stored flag for non-consumable
 * purchase 0 is false, starts the ad-data download and ad plugin setup. It then syncs the music
 * and sound button to the stored sound setting and enables the plus-one button twice, the second
 * time 2 seconds later. Each frame, unless paused, Escape pauses and opens a rating screen, while
 * touches and left-mouse clicks go through press, release and cancel handlers. A release over a
 * pressed button dispatches by object name. Opening an overlay sets m_bPause until
 * ContinueFromPausedState is called.
 */
using UnityEngine;
using PreviewLabs;

public class MenuController : MonoBehaviour {

	public AudioClip m_ButtonSound;
	public GameObject	m_SoundButton;

    public GameObject       m_HelpPrefab;
	
	public TGAdsBarController m_adsBarController;
	public GameObject	m_adsBar;
	
	public GameObject m_ratingScreenPrefab;
	public GameObject m_ratingScreenWithoutAdsPrefab;
	
	public GameObject m_storeScreenPrefab;
	
	/// <summary>
	/// Set when Escape, help or the store opens an overlay; while set, the menu ignores all input.
	/// </summary>
	bool	m_bPause;
	
	// Use this for initialization
	void Start () 
	{
        Utilities.StartSessionLog();

		// When the stored flag for non-consumable purchase 0 is true, neither the ad download nor
		// the ad plugin setup runs.
		if( PreviewLabs.PlayerPrefs.GetBool(InAppPurchaseIds.GetShared().GetNonConsumableInAppPurchaseIdAtIndex(0)) == false )
		{
			StartCoroutine(TGAds.SharedTGAds().DownloadAdsData());
			AdsPlugin.Instance.Initialize();
		}	
		
        if( SoundManager.IsSoundEnabled() )
        {
            audio.Play();
            // State 2 means sound on and 1 means sound off, the same mapping the toggle in
            // TouchUpAt uses.
            m_SoundButton.GetComponent<ButtonState>().SetState(2);
        }
        else
        {
			audio.Stop();
			m_SoundButton.GetComponent<ButtonState>().SetState(1);
        }

		Utilities.EnablePlusOneButton(true,5,5,5,1);
		// Invoke calls EnablePlusButtonRefresh by name after 2 seconds, repeating the plus-one
		// setup once.
		Invoke("EnablePlusButtonRefresh",2.0f);
	}
	
	void EnablePlusButtonRefresh()
	{
		Utilities.EnablePlusOneButton(true,5,5,5,1);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if( m_bPause )
			return;
		
		if( Input.GetKeyDown(KeyCode.Escape) )
		{
			m_bPause = true;

			// The rating prefab with ads is chosen only when TGAds has at least one app loaded;
			// each prefab is spawned at its own stored position and rotation.
			if( TGAds.SharedTGAds().m_apps.Count > 0 )
				Instantiate(m_ratingScreenPrefab,m_ratingScreenPrefab.transform.position,m_ratingScreenPrefab.transform.rotation);
			else
				Instantiate(m_ratingScreenWithoutAdsPrefab,m_ratingScreenWithoutAdsPrefab.transform.position,m_ratingScreenWithoutAdsPrefab.transform.rotation);
			
			// Returning skips touch handling in the frame the overlay opens.
			return;
		}
		
		HandleTouchActions();
	}
	
	void HandleTouchActions()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android  || Application.platform == RuntimePlatform.WP8Player )
		{
			if (Input.touchCount > 0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Began)
				{
					TouchDownAt(Input.GetTouch(0).position);
				}
			}	
			if (Input.touchCount > 0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Ended)
				{
					TouchUpAt(Input.GetTouch(0).position);
				}
			}	
			if (Input.touchCount > 0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Canceled)
				{
					TouchCanceled(Input.GetTouch(0).position);
				}
			}	
		}
		else 
		{
			if( Input.GetMouseButtonDown(0) )
			{
				TouchDownAt(Input.mousePosition);
			}
			if( Input.GetMouseButtonUp(0) )
			{
				TouchUpAt(Input.mousePosition);
			}
		}
	}
	
	void TouchDownAt(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay (position);
		RaycastHit hit;
		if ( Physics.Raycast (ray,out hit,1000)) 
		{	
			if( hit.transform.tag == "Button" )
			{
				ButtonState buttonState = hit.transform.GetComponent<ButtonState>();
				buttonState.TouchDown();
				
				if( SoundManager.IsSoundEnabled() )
					AudioSource.PlayClipAtPoint(m_ButtonSound, new Vector3( 0,0,Camera.main.transform.position.z ) );
				
			}
			
		}
	}
	
	void TouchUpAt(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay (position);
		RaycastHit hit;
		if ( Physics.Raycast (ray,out hit,1000)) 
		{	
			if( hit.transform.tag == "Button" )
			{
				ButtonState buttonState = hit.transform.GetComponent<ButtonState>();
				if( buttonState.m_bPressed )
				{
					if( hit.transform.name == "PlayButton" )
					{
						// ShowHelp is set to 1 and flushed before the pack-selection scene loads.
						PreviewLabs.PlayerPrefs.SetInt("ShowHelp",1);
						PreviewLabs.PlayerPrefs.Flush();
						
						Application.LoadLevel("LevelPackSelection");
					}
                    else if ( hit.transform.name == "HelpButton" )
                    {
						// Pausing before spawning the help prefab stops this menu from reacting to
						// input meant for the overlay.
						m_bPause = true;
                        Instantiate(m_HelpPrefab,m_HelpPrefab.transform.position,m_HelpPrefab.transform.rotation);
                    }
					else if ( hit.transform.name == "SoundButton" )
					{
			            // The toggle saves the new setting, flips the button state between 2 and
			            // 1, and starts or stops the music on this object's AudioSource.
			            if( SoundManager.IsSoundEnabled() )
			            {
			                SoundManager.SetSoundEnabled(false);
							m_SoundButton.GetComponent<ButtonState>().SetState(1);
                            audio.Stop();
			            }
			            else
			            {
			                SoundManager.SetSoundEnabled(true);
							m_SoundButton.GetComponent<ButtonState>().SetState(2);
                            audio.Play();
			            }  
					}
					else if( hit.transform.name == "HighScoreButton"  )
					{
						// ShowReplay is stored as 0 and flushed before the high-scores scene
						// loads.
						PreviewLabs.PlayerPrefs.SetInt("ShowReplay",0);
						PreviewLabs.PlayerPrefs.Flush();
						
						Application.LoadLevel("HighScores");
					}
					else if( hit.transform.name == "PurchasesButton"  )
					{
						m_bPause = true;
						Instantiate(m_storeScreenPrefab,m_storeScreenPrefab.transform.position,m_storeScreenPrefab.transform.rotation);
					}
					else if( hit.transform.name == "ShareButton" )
					{
						Utilities.Share("Playing awesome puzzle game Candy Cubes, ");
					}
					else if( m_adsBarController != null )
					{
						// Any other pressed button name is forwarded to the ads bar controller; if
						// none is assigned, the release does nothing.
						m_adsBarController.TappedOnButton(hit.transform.name);
					}
				}
			}
		}
		
		// reset all buttons
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		// Every Button-tagged object gets TouchUp after any release, hit or miss.
		for(int i=0;i<buttons.Length;i++)
		{
			ButtonState buttonState = buttons[i].GetComponent<ButtonState>();
			buttonState.TouchUp();
		}
	}
	
	void TouchCanceled(Vector3 position)
	{
		// reset all buttons
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		// A cancel performs no action and only resets every button.
		for(int i=0;i<buttons.Length;i++)
		{
			ButtonState buttonState = buttons[i].GetComponent<ButtonState>();
			buttonState.TouchUp();
		}
	}
	
	public void ContinueFromPausedState()
	{
		m_bPause = false;
	}
	
	public void ActivateAdsBar()
	{
		// Turns on the ads bar object assigned in m_adsBar.
		m_adsBar.SetActive(true);
	}
	
	public void RemoveAds()
	{
		// Only hides the banner through AdsPlugin; m_adsBar is left as it is.
		AdsPlugin.Instance.HideBanner();
	}
}
