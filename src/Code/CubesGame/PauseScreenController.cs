/*
 * Controls an in-game pause overlay. Start sets the sound button to state 2 or 1 from the stored
 * sound setting. Escape continues play at once; touches and mouse clicks use the same press,
 * release and cancel flow as the menus. A release over a pressed button schedules the menu or
 * continue action 0.2 seconds later, or toggles sound and asks GameController to update the
 * background sounds. Continuing destroys the overlay and calls ContinueGame on the object tagged
 * GameController.
 */
using UnityEngine;

public class PauseScreenController : MonoBehaviour {


	public AudioClip m_buttonAudioClip;
	
	public GameObject	m_SoundButton;
	
	// Use this for initialization
	void Start () 
	{
        if( SoundManager.IsSoundEnabled() )
        {
            m_SoundButton.GetComponent<ButtonState>().SetState(2);
        }
        else
        {
            m_SoundButton.GetComponent<ButtonState>().SetState(1);
        }

	}
	
	// Update is called once per frame
	void Update () 
	{
		if( Input.GetKeyDown(KeyCode.Escape) )
		{
			ContinueAction();	
			// Returning keeps touches from being handled in the frame the overlay is destroyed.
			return;
		}
		
		HandleTouchActions();
	}
	
	void HandleTouchActions()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WP8Player ) 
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
					AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3( 0,0,Camera.main.transform.position.z ) );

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
					if( hit.transform.name == "MenuButton" )
					{
						// These delayed calls run through Invoke on this object, so they do not
						// fire if the overlay is destroyed first.
						Invoke("MenuAction",0.2f);
					}
					else if( hit.transform.name == "ContinueButton" )
					{
						Invoke("ContinueAction",0.2f);
					}
					else if( hit.transform.name == "SoundButton" )
					{
			            if( SoundManager.IsSoundEnabled() )
			            {
			                SoundManager.SetSoundEnabled(false);
							m_SoundButton.GetComponent<ButtonState>().SetState(1);
			            }
			            else
			            {
			                SoundManager.SetSoundEnabled(true);
							m_SoundButton.GetComponent<ButtonState>().SetState(2);
			            }  
						
						// Here GameController is found by object name, but ContinueAction finds it
						// by tag; both lookups must resolve to an object with a GameController
						// component.
						GameObject.Find("GameController").GetComponent<GameController>().WorkOnBackgroundSounds();
					}
				}
			}
		}
		
		// reset all buttons
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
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
		for(int i=0;i<buttons.Length;i++)
		{
			ButtonState buttonState = buttons[i].GetComponent<ButtonState>();
			buttonState.TouchUp();
		}
	}
	
	void ReplayAction()
	{
        Application.LoadLevel("GamePlay");
	}
	
	void ContinueAction()
	{
		// Destroy is deferred to the end of the frame, so the ContinueGame call below still runs.
		Destroy(gameObject);
		GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>().ContinueGame();
	}
	
	void MenuAction()
	{
        // The menu action loads the LevelSelection scene, not the Menu scene.
        Application.LoadLevel("LevelSelection");
	}
}
