/*
 * Controls the help overlay shown over the game or the menu. Escape, or releasing a press on the
 * OkButton, resumes whichever GameController or MenuController is found by tag and destroys the
 * overlay after 0.1 s; input is read as on the game board, first touch or left mouse button.
 */
using UnityEngine;

public class HelpScreenController : MonoBehaviour {
	
	public AudioClip	m_ButtonSound;
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Escape works like the OkButton; either controller may be absent, so each lookup is
		// checked before use.
		if( Input.GetKeyDown( KeyCode.Escape ) )
		{
			GameObject tempGO = GameObject.FindGameObjectWithTag("GameController");
			if( tempGO )
			{
				GameController tempGC = tempGO.GetComponent<GameController>();
				tempGC.ContinueFromPausedState( );
			}
			
			tempGO = GameObject.FindGameObjectWithTag("MenuController");
			if( tempGO )
			{
				MenuController tempMC = tempGO.GetComponent<MenuController>();
				tempMC.ContinueFromPausedState( );
			}
			
			// Returning right after scheduling the destroy skips touch handling for this frame.
			DestroyObject( gameObject, 0.1f );
			return;
		}
		
		HandleTouchActions( );
		
	}
	/// <summary>
	/// Only the first touch counts on phone platforms; elsewhere the left mouse button is used.
	/// </summary>
	void HandleTouchActions( )
	{		
		if( Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.Android ||
			Application.platform == RuntimePlatform.WP8Player  )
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
			if (Input.GetMouseButtonDown(0))
			{
				TouchDownAt(Input.mousePosition);
			}
			if (Input.GetMouseButtonUp(0))
			{
				TouchUpAt(Input.mousePosition);
			}
		}		
	}
	
	void TouchDownAt(Vector3 position)
	{		
	    Ray ray = Camera.main.ScreenPointToRay(position);
	    RaycastHit hit;
	    if (Physics.Raycast(ray, out hit, 1000))
	    {	
			// Unlike the game board, the hit button itself is pressed, with no lookup by name.
			if( hit.transform.tag == "Button" )
			{
				ButtonState	buttonState = hit.transform.GetComponent<ButtonState>();
				buttonState.TouchDown( );
				
				if( SoundManager.IsSoundEnabled( ) )
				{
					AudioSource.PlayClipAtPoint( m_ButtonSound, new Vector3( 0.0f, 0.0f, Camera.main.transform.position.z ) );
				}
			}
		}
	}
	
	void TouchUpAt(Vector3 position)
	{
	    Ray ray = Camera.main.ScreenPointToRay(position);
	    RaycastHit hit;
	    if (Physics.Raycast(ray, out hit, 1000))
	    {
			if( hit.transform.tag == "Button" )
			{
				ButtonState	buttonState = hit.transform.GetComponent<ButtonState>();
				// Acts only when an earlier TouchDownAt pressed this button and the release lands
				// on it.
				if( buttonState.m_bPressed == true )
				{
					if( hit.transform.name == "OkButton" )
					{
						GameObject tempGO = GameObject.FindGameObjectWithTag("GameController");
						if( tempGO )
						{
							GameController tempGC = tempGO.GetComponent<GameController>();
							tempGC.ContinueFromPausedState( );
						}
						
						tempGO = GameObject.FindGameObjectWithTag("MenuController");
						if( tempGO )
						{
							MenuController tempMC = tempGO.GetComponent<MenuController>();
							tempMC.ContinueFromPausedState( );
						}
						
						DestroyObject( gameObject, 0.1f );
					}
				}
			}
		}

		// Every button is released afterwards, hit or not, so a press dragged off a button is
		// dropped.
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		for(int i = 0 ; i < buttons.Length ; i ++)
		{
			ButtonState buttonState = buttons[i].GetComponent<ButtonState>();
			buttonState.TouchUp();
		}
		
	}
	
	/// <summary>
	/// Cancelled touches release all buttons without acting.
	/// </summary>
	void TouchCanceled(Vector3 position)
	{
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		for(int i = 0 ; i < buttons.Length ; i ++)
		{
			ButtonState buttonState = buttons[i].GetComponent<ButtonState>();
			buttonState.TouchUp();
		}
	}
}
