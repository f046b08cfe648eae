/*
 * Drives the screen where the player picks a board-size pack. Start fills five status labels with
 * completed-versus-total counts read from PreviewLabs.PlayerPrefs. Each frame, Escape returns to
 * the Menu scene; otherwise a touch or left-mouse press is routed to TouchDownAt, TouchUpAt or
 * TouchCanceled. A press plays the button clip and marks the ButtonState under the pointer as
 * down. A release over a button whose ButtonState reports m_bPressed stores the chosen pack number
 * (1 to 5) under "LevelsPack", flushes it and loads LevelSelection after a short delay. Every
 * release or cancel then resets all Button-tagged objects.
 */
using UnityEngine;
using PreviewLabs;
public class LevelsPackSelectionController : MonoBehaviour {

	public AudioClip m_buttonAudioClip;
	
	/// <summary>
	/// Total level counts per pack, used only as the denominator in the status labels; for example,
	/// 12 completed of 30 shows "( 12 / 30 )".
	/// </summary>
	public	int		m_numberOfLevelsIn5x5;
	public	int		m_numberOfLevelsIn7x7;
	public	int		m_numberOfLevelsIn9x9;
	public	int		m_numberOfLevelsIn11x11;
	public	int		m_numberOfLevelsIn13x13;

	/// <summary>
	/// Start writes these labels once; nothing shown here refreshes them while the scene stays
	/// loaded.
	/// </summary>
	public TextMesh m_statusLabelForLevelsIn5x5;
	public TextMesh m_statusLabelForLevelsIn7x7;
	public TextMesh m_statusLabelForLevelsIn9x9;
	public TextMesh m_statusLabelForLevelsIn11x11;
	public TextMesh m_statusLabelForLevelsIn13x13;
	
	public GameObject m_ratingScreenPrefab;
	
	// to avoid touches when screen is displayed
	bool	m_bPause;
	
	// Use this for initialization
	void Start () 
	{
		// A missing completion key reads as 0, so a pack with no saved progress shows "( 0 / N )".
		m_statusLabelForLevelsIn5x5.text = "( " + PreviewLabs.PlayerPrefs.GetInt("LevelsCompletedIn5x5", 0) + " / " + m_numberOfLevelsIn5x5 + " )";
		m_statusLabelForLevelsIn7x7.text = "( " + PreviewLabs.PlayerPrefs.GetInt("LevelsCompletedIn7x7", 0) + " / " + m_numberOfLevelsIn7x7 + " )";
		m_statusLabelForLevelsIn9x9.text = "( " + PreviewLabs.PlayerPrefs.GetInt("LevelsCompletedIn9x9", 0) + " / " + m_numberOfLevelsIn9x9 + " )";
		m_statusLabelForLevelsIn11x11.text = "( " + PreviewLabs.PlayerPrefs.GetInt("LevelsCompletedIn11x11", 0) + " / " + m_numberOfLevelsIn11x11 + " )";
		m_statusLabelForLevelsIn13x13.text = "( " + PreviewLabs.PlayerPrefs.GetInt("LevelsCompletedIn13x13", 0) + " / " + m_numberOfLevelsIn13x13 + " )";
	}
	
	// Update is called once per frame
	void Update () 
	{
		// While paused, neither Escape nor touches are processed; within this class only
		// ContinueFromPausedState clears the flag.
		if( m_bPause )
			return;
		
		if( Input.GetKeyDown(KeyCode.Escape) )
		{
			// Returning right after the scene load keeps touches from being handled in the same
			// frame.
			Application.LoadLevel("Menu");
			return;
		}
		
		HandleTouchActions();
	}
	
	void HandleTouchActions()
	{
		// Only touch 0 is read, and a touch has a single phase per frame, so at most one of the
		// three handlers runs for it. The mouse branch has no cancel case, and a press and release
		// seen in the same frame call both handlers.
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
		// The ray is cast from the main camera and limited to 1000 units; hits on objects not
		// tagged Button are ignored.
		if ( Physics.Raycast (ray,out hit,1000)) 
		{	
			if( hit.transform.tag == "Button" )
			{
				// The clip plays at x 0, y 0 and the main camera's z, and only when the sound
				// setting is on.
				if( SoundManager.IsSoundEnabled() )
					AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3( 0,0,Camera.main.transform.position.z ) );
				
				hit.transform.GetComponent<ButtonState>().TouchDown();
				
				// BackButton receives the press state but no animation; every other button plays
				// its Animation component.
				if( hit.transform.name != "BackButton" )
				{
					hit.transform.animation.Play();					
				}
			}
		}
	}
	
	void TouchMovedAt(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay (position);
		RaycastHit hit;
		if ( Physics.Raycast (ray,out hit,1000)) 
		{	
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
				// Only a button whose ButtonState reports m_bPressed acts, so a release over a
				// button that was not pressed just falls through to the reset below.
				if( buttonState.m_bPressed )
				{
					bool	levelSelected = false;
					if( hit.transform.name == "LevelsPack5x5" )
					{
                        levelSelected = true;
                        PreviewLabs.PlayerPrefs.SetInt("LevelsPack", 1);
                    }
					else if( hit.transform.name == "LevelsPack7x7" )
					{
                        levelSelected = true;
                        PreviewLabs.PlayerPrefs.SetInt("LevelsPack", 2);
                    }
					else if( hit.transform.name == "LevelsPack9x9" )
					{
                        levelSelected = true;
                        PreviewLabs.PlayerPrefs.SetInt("LevelsPack", 3);
                    }
					else if( hit.transform.name == "LevelsPack11x11" )
					{
                        levelSelected = true;
                        PreviewLabs.PlayerPrefs.SetInt("LevelsPack", 4);
                    }
					else if( hit.transform.name == "LevelsPack13x13" )
					{
                        levelSelected = true;
                        PreviewLabs.PlayerPrefs.SetInt("LevelsPack", 5);
                    }                    
                    else if( hit.transform.name == "BackButton" )
					{
						// BackButton loads Menu immediately, with no flush and no delay.
						Application.LoadLevel("Menu");
					}
					
					if( levelSelected )
					{
						// The chosen pack is flushed before the delayed scene change. Invoke looks
						// the method up by its name string, so that string must match
						// GoToLevelSelection.
						PreviewLabs.PlayerPrefs.Flush();
						Invoke("GoToLevelSelection",0.3f); 
					}
				}
			}
		}
		
		// reset all buttons
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		// This runs after every release, hit or miss, so every Button-tagged object gets TouchUp,
		// not just the one under the pointer.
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
		// A cancel performs no button action and only resets every button, matching the tail of
		// TouchUpAt.
		for(int i=0;i<buttons.Length;i++)
		{
			ButtonState buttonState = buttons[i].GetComponent<ButtonState>();
			buttonState.TouchUp();
		}
	}
	
	void GoToLevelSelection()
	{
		Application.LoadLevel("LevelSelection");
	}
	
	public void ContinueFromPausedState()
	{
		// Clearing the flag lets Update resume handling Escape and touches.
		m_bPause = false;	
	}
}
