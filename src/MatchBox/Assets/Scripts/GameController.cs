/*
 * Runs one board of a tap-to-clear matching game on a square grid of boxes, loaded from a level
 * resource or filled at random. A tap flood-fills the tapped box's same-type orthogonal
 * neighbours; a group of two or more is hidden, and RearrangeCubes lets the remaining boxes fall
 * within each column and sets m_animationStep to 1. Update animates moving boxes, then calls
 * MoveColumnsCloser to shift filled columns left (step 2), and when that animation ends checks for
 * a cleared board or no moves left. m_bPause stops Update while overlays are shown; ContinueGame
 * or ContinueFromPausedState clears it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// One grid cell. m_row and m_col must equal its indexes in m_boxRows, because neighbour lookups
/// and column swaps index the lists by them; m_name keeps the name given at creation and serves as
/// the box's identity in flood fills and tap lookups.
/// </summary>
class Box
{
	/// <summary>
	/// False once the box is cleared; its hidden object keeps a slot in the grid and is swapped
	/// around like any other box.
	/// </summary>
	public bool m_bActive = true;
	public GameObject m_boxGO;
	public BoxType m_type;
	public int m_row;
	public int m_col;
	public string m_name;
	public bool m_bAnimating;
	/// <summary>
	/// World position the box is moving toward; Update interpolates toward it using
	/// m_animationStartTime and m_journeyLength.
	/// </summary>
	public Vector3 m_newEndPoint;
	public float m_animationStartTime;
	public float m_journeyLength;
}

public class GameController : MonoBehaviour, LevelInfo
{
	public AudioClip	m_buttonAudioClip;
	public TextMesh		m_levelTextMesh;
	public TextMesh		m_levelTextMesh1;
	
	public GameObject	m_pauseScreenPrefab;
	/// <summary>
	/// Box prefabs picked per pack by GetBoxPrefabForPack: packs 1 to 3 use this one, packs 4 and 5
	/// the next two.
	/// </summary>
	public GameObject 	m_boxPrefab9;
	public GameObject 	m_boxPrefab11;
	public GameObject 	m_boxPrefab13;
    public GameObject   m_boxContainer;
	
    /// <summary>
    /// Multiplies elapsed time in Update's interpolation; the column-shift phase runs at twice this
    /// rate because the step number is also a factor.
    /// </summary>
    public float        m_boxAnimationSpeed = 4.0f;
	
	/// <summary>
	/// Indexed by the integer value of BoxType; each box gets its own copy of its entry.
	/// </summary>
	public Material[ ]	m_materials;
	/// <summary>
	/// Grid storage: an ArrayList of row ArrayLists, read as m_boxRows[row][col], with row 0 drawn
	/// lowest on screen.
	/// </summary>
	ArrayList			m_boxRows 		= new ArrayList( );
	/// <summary>
	/// Output of GetSameBoxesAround; callers clear it and set m_currentBox before each fill.
	/// </summary>
	ArrayList			m_similarBoxes 	= new ArrayList( );
	/// <summary>
	/// Scratch queue of empty slots in the column or row being compacted.
	/// </summary>
	ArrayList			m_tempEmptyBoxes= new ArrayList( );
	/// <summary>
	/// Box whose type the flood fill matches against.
	/// </summary>
	Box					m_currentBox    = null;
	
	int					m_nRows;
	int					m_nCols;
	
    /// <summary>
    /// 0 idle, 1 boxes falling after RearrangeCubes, 2 columns shifting after MoveColumnsCloser;
    /// Update advances it once no box is animating.
    /// </summary>
    int                 m_animationStep = 0;

	/// <summary>
	/// Bounds passed to TGUnityUtilities.RandomNumber when a board is generated at run time.
	/// </summary>
	public int			m_minMaterialIndex;
	public int			m_maxMaterialIndex;

	public GameObject 	m_levelCompletedPrefab;
	public GameObject	m_NoMoreMovesTextMesh;
	public GameObject	m_ExcellentTextMesh;
	
	public AudioClip	m_rightMoveAudioClip;
	public AudioClip	m_wrongMoveAudioClip;

	public GameObject	m_helpScreenPrefab;
	
	/// <summary>
	/// Stops Update, and with it all board input and animation, while an overlay or the
	/// end-of-level sequence is showing.
	/// </summary>
	bool				m_bPause = false;
	
	public AudioClip	m_cubesDroppedAudioClip;
	
	public GameObject m_ratingScreenPrefab;
	public GameObject m_ratingScreenWithoutAdsPrefab;
	
    // Use this for initialization
    void Start( )
    {
		// Rows and columns are set first because both LoadLevel and CreateLevelAtRun lay out and
		// index the grid by them.
		int levelsPack = PreviewLabs.PlayerPrefs.GetInt ("LevelsPack", 1);

		m_nRows = GetMatrixSizeForPack (levelsPack);
		m_nCols = GetMatrixSizeForPack (levelsPack);
		
		int currentLevel = PreviewLabs.PlayerPrefs.GetInt( "CurrentLevel", 1 );
		// For example pack 2, level 4 loads the resource Levels7x7/Level4; if LoadLevel returns
		// false a random board is built instead.
		if( !LoadLevel(GetLevelsPackFolderName(levelsPack) + "/Level" + currentLevel) )
			CreateLevelAtRun( );
		m_levelTextMesh.text = "Level: " + currentLevel;
		m_levelTextMesh1.text = m_levelTextMesh.text;
		
		WorkOnBackgroundSounds( );

		// The help screen is shown once: the flag is cleared and saved before the overlay opens,
		// and the game stays paused until the overlay resumes it.
		if( PreviewLabs.PlayerPrefs.GetInt( "ShowHelp", 0 ) == 1 )
		{
			PreviewLabs.PlayerPrefs.SetInt( "ShowHelp", 0 );
			PreviewLabs.PlayerPrefs.Flush( );
			
			Instantiate( m_helpScreenPrefab, m_helpScreenPrefab.transform.position, m_helpScreenPrefab.transform.rotation );
			
			m_bPause = true;
		}
		
		Utilities.EnablePlusOneButton( false, 5, 5, 5, 1 );
    }

    // Update is called once per frame
    void Update( )
    {
		if( m_bPause == true )
			return;
		
		// Escape pauses and opens a rating screen, choosing the variant with ads when TGAds lists
		// at least one app.
		if( Input.GetKeyDown( KeyCode.Escape ) )
		{
			m_bPause = true;
			
			if( TGAds.SharedTGAds().m_apps.Count > 0 )
				Instantiate( m_ratingScreenPrefab, m_ratingScreenPrefab.transform.position, m_ratingScreenPrefab.transform.rotation );
			else
				Instantiate( m_ratingScreenWithoutAdsPrefab, m_ratingScreenWithoutAdsPrefab.transform.position, m_ratingScreenWithoutAdsPrefab.transform.rotation );
			return;
		}
	
		HandleTouchActions( );

		// Every active box flagged as animating moves a step this frame; inactive ones are skipped
		// since their objects are hidden.
		bool bAnimating = false;
		for( int i = 0 ; i < m_nRows ; i++ )
		{
			ArrayList	tempBoxes = (ArrayList)m_boxRows[i];
	        for( int j = 0 ; j < tempBoxes.Count; j++ )
			{
				Box tempBox = (Box)tempBoxes[j];
				if( tempBox.m_bActive != true || tempBox.m_bAnimating != true )
					continue;
					
				bAnimating	= true;
				
				// Lerp starts from the current position, not the start, so each frame covers a
				// fraction of what remains. Example: speed 4, step 1, journey 2 units and 0.05 s
				// elapsed give tempTime 0.2 and t 0.1, so one tenth of the remaining gap is
				// covered; t grows with time and Lerp clamps it at 1.
				float	tempTime = ( Time.time - tempBox.m_animationStartTime ) * m_boxAnimationSpeed * m_animationStep;
				float	tempDistCoeff = tempTime / tempBox.m_journeyLength;
				
					
				tempBox.m_boxGO.transform.position = Vector3.Lerp(  tempBox.m_boxGO.transform.position, tempBox.m_newEndPoint, tempDistCoeff);
				
				// Within 0.2 units the box snaps to its target and stops, which ends the phase
				// once no other box is moving.
				if( Mathf.Abs( Vector3.Distance( tempBox.m_boxGO.transform.position, tempBox.m_newEndPoint ) ) < 0.2f )
				{
					tempBox.m_boxGO.transform.position	= tempBox.m_newEndPoint;
					tempBox.m_bAnimating		= false;
				}
			}
		}
		
		// Step 1 finished: start column compaction, which sets step 2. Step 2 finished: back to
		// idle, then check a cleared board (status 1) before no moves left (status 2).
		if( bAnimating == false && m_animationStep == 1 )
		{
			MoveColumnsCloser( );
		}
		else if( bAnimating == false && m_animationStep == 2 )
		{
			m_animationStep = 0;
			
			if( IsBoardCompleted( ) == true )
			{
				ShowGameOver( 1 );
				return;
			}
			
			if( CheckForValidMovesLeft( ) == false )
			{
				ShowGameOver( 2 );
				return;
			}
		}
	}
	
	/// <summary>
	/// Only the first touch is read on phone platforms; elsewhere the left mouse button is used in
	/// its place.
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
	
	/// <summary>
	/// Raycasts up to 1000 units from the camera through the screen point; a hit button gets
	/// pressed, a hit box starts a move.
	/// </summary>
	void TouchDownAt(Vector3 position)
	{		
	    Ray ray = Camera.main.ScreenPointToRay(position);
	    RaycastHit hit;
	    if (Physics.Raycast(ray, out hit, 1000))
	    {	
			if( hit.transform.tag == "Button")
			{
				if( SoundManager.IsSoundEnabled( ) )
				{
					AudioSource.PlayClipAtPoint( m_buttonAudioClip, new Vector3( 0.0f, 0.0f, Camera.main.transform.position.z ) );
				}
				
				// Presses the first tagged button whose name equals the hit object's name, so
				// button names need to be distinct.
				GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
				for(int i = 0 ; i < buttons.Length ; i ++)
				{
					if(hit.transform.name == buttons[i].name )
					{
						ButtonState tempButton = buttons[i].GetComponent<ButtonState>();
						tempButton.TouchDown();
						break;
					}
				}
			}
			else if( hit.transform.tag == "Box")
			{
				bool bFound = false;
				// Finds the Box record for the hit object by name; bFound stops the outer loop
				// once the inner break has run.
				for(int i = 0 ; i < m_boxRows.Count && bFound == false; i ++)
				{
					ArrayList	tempRow = (ArrayList)m_boxRows[i];

					for(int j = 0 ; j < tempRow.Count ; j ++)
					{
						Box tempBox = (Box)tempRow[ j ];
						if( tempBox.m_boxGO.name == hit.transform.name )
						{
							bFound = true;
							m_currentBox = tempBox;

							// Flood fill from the tapped box; for an active box the result
							// includes the box itself, so a count of 2 means the box plus one
							// matching neighbour.
							m_similarBoxes.Clear( );
							GetSameBoxesAround( tempBox );
							
							if( m_similarBoxes.Count >= 2  )
							{
								for( int k = 0 ; k < m_similarBoxes.Count ; k++ )
								{
									Box removeBox = (Box)m_similarBoxes[ k ];
									// Cleared boxes are only hidden and flagged inactive; they
									// stay in the grid as gaps for RearrangeCubes to move upward.
									removeBox.m_boxGO.SetActive( false );
									removeBox.m_bActive = false;
								}
								
								RearrangeCubes( );
								
								if( SoundManager.IsSoundEnabled( ) )
								{
									AudioSource.PlayClipAtPoint( m_rightMoveAudioClip, new Vector3( 0.0f, 0.0f, Camera.main.transform.position.z ) );
								}									
							}
							else
							{
								if( SoundManager.IsSoundEnabled( ) )
								{
									AudioSource.PlayClipAtPoint( m_wrongMoveAudioClip, new Vector3( 0.0f, 0.0f, Camera.main.transform.position.z ) );
								}									
							}
							
							break;
						}
					}
				}
			}
		}
	}
	
	void TouchMovedAt(Vector3 position)
	{
		
	    Ray ray = Camera.main.ScreenPointToRay(position);
	    RaycastHit hit;
	    if (Physics.Raycast(ray, out hit, 1000))
	    {	
		}
	}
	
	/// <summary>
	/// A button acts only if an earlier TouchDownAt pressed it and the release lands on it too.
	/// </summary>
	void TouchUpAt(Vector3 position)
	{
	    Ray ray = Camera.main.ScreenPointToRay(position);
	    RaycastHit hit;
	    if (Physics.Raycast(ray, out hit, 1000))
	    {
			if( hit.transform.tag == "Button")
			{
				if( hit.transform.GetComponent<ButtonState>().m_bPressed == true )
				{
					if(hit.transform.name == "PauseButton" )
					{
						m_bPause = true;
						Instantiate( m_pauseScreenPrefab, m_pauseScreenPrefab.transform.position, m_pauseScreenPrefab.transform.rotation );
					}
					else if(hit.transform.name == "ReplayButton" )
					{
						Application.LoadLevel("GamePlay");
					}
				}
			}
		}

		// Every button is released whether or not the ray hit it, so a press dragged off a button
		// is dropped.
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		for(int i = 0 ; i < buttons.Length ; i ++)
		{
			ButtonState tempButton = buttons[i].GetComponent<ButtonState>();
			tempButton.TouchUp();
		}
	}
	
	/// <summary>
	/// A cancelled touch releases every button without triggering any action.
	/// </summary>
	void TouchCanceled(Vector3 position)
	{
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		for(int i = 0 ; i < buttons.Length ; i ++)
		{
			ButtonState tempButton = buttons[i].GetComponent<ButtonState>();
			tempButton.TouchUp();
		}
	}
	
	/// <summary>
	/// Recursive flood fill: adds box to m_similarBoxes if it is active and of m_currentBox's type,
	/// then visits its four orthogonal neighbours. A box already in the list, found by m_name, ends
	/// the branch and stops endless recursion. Example: tapping red (0,0) with red (0,1) and blue
	/// (1,0) adds (0,0), then (0,1), whose visit back to (0,0) stops; blue is ignored; count 2.
	/// Recursion depth can reach the group size, up to 169 on a 13x13 board.
	/// </summary>
	void GetSameBoxesAround( Box box )
	{
		if( box.m_bActive == false )
			return;
		
		if( box.m_type == m_currentBox.m_type )
		{
			for( int i = 0 ; i < m_similarBoxes.Count ; i ++ )
			{
				Box tempBox = m_similarBoxes[ i ] as Box;
				if( tempBox.m_name == box.m_name )
					return;
			}
			
			m_similarBoxes.Add( box );
			
			// Neighbours are read from m_boxRows by the box's own m_row and m_col, so those fields
			// must match the list positions.
			if( box.m_col > 0 )
			{
				ArrayList	tempRow = (ArrayList)m_boxRows[ box.m_row ];
				Box 		tempBox = (Box)tempRow[ box.m_col - 1 ];

				GetSameBoxesAround( tempBox );
			}
			
			if( box.m_col < m_nCols - 1 )
			{
				ArrayList	tempRow = (ArrayList)m_boxRows[ box.m_row ];
				Box 		tempBox = (Box)tempRow[ box.m_col + 1 ];
				GetSameBoxesAround( tempBox );
			}
			
			if( box.m_row > 0 )
			{
				ArrayList	tempRow = (ArrayList)m_boxRows[ box.m_row - 1 ];
				Box 		tempBox = (Box)tempRow[ box.m_col ];
				GetSameBoxesAround( tempBox );
			}
			
			if( box.m_row < m_nRows - 1 )
			{
				ArrayList 	tempRow = (ArrayList)m_boxRows[ box.m_row + 1 ];
				Box 		tempBox = (Box)tempRow[ box.m_col ];
				GetSameBoxesAround( tempBox );
			}
		}
	}
	
	/// <summary>
	/// Lets active boxes fall within each column. Scanning a column from row 0 upward, gaps are
	/// queued; an active box above a gap swaps with the lowest queued gap, exchanging list slots,
	/// m_row and target positions, and that gap rejoins the queue at the box's old row. Example
	/// column [A, gap, gap, B]: B swaps with the row-1 gap, giving [A, B, gap, gap].
	/// </summary>
	void RearrangeCubes( )
	{
		for( int j = 0 ; j < m_nCols ; j ++ )
		{
			m_tempEmptyBoxes.Clear( );
			for( int i = 0 ; i < m_nRows ; i ++ )
			{
				ArrayList tempRow = (ArrayList)m_boxRows[ i ];
				Box tempBox = (Box)tempRow[ j ];
				if( tempBox.m_bActive == false )
				{
					m_tempEmptyBoxes.Add( tempBox );
				}
				else if( m_tempEmptyBoxes.Count > 0 )
				{
					Box tempBox1 = (Box)m_tempEmptyBoxes[ 0 ];
					ArrayList tempRow1 = (ArrayList)m_boxRows[ tempBox1.m_row ];
					tempRow1.RemoveAt( j );
					tempRow1.Insert( j, tempBox );
                    
					tempRow.RemoveAt( j );
					tempRow.Insert( j, tempBox1 );
				
					// The moved gap now sits higher than every other queued gap, so appending
					// keeps the queue ordered from the lowest row up.
					m_tempEmptyBoxes.RemoveAt( 0 );
					m_tempEmptyBoxes.Add( tempBox1 );

					int	tempPos = tempBox.m_row;
					tempBox.m_row = tempBox1.m_row;
					tempBox1.m_row = tempPos;
					
					tempBox.m_bAnimating = true;
					tempBox1.m_bAnimating = true;
					
					// Exchanging target points rather than computing them from indexes works
					// because each slot's position travels with whichever box holds it.
					Vector3 tempEndPoint	= tempBox.m_newEndPoint;
					tempBox.m_newEndPoint = tempBox1.m_newEndPoint;
					tempBox1.m_newEndPoint = tempEndPoint;
					
					// Both boxes restart their interpolation now; the hidden gap's object is never
					// moved by Update, only its target changes.
					tempBox.m_animationStartTime	= Time.time;
					tempBox1.m_animationStartTime = Time.time;
					
					tempBox.m_journeyLength		= Vector3.Distance( tempBox.m_boxGO.transform.position, tempBox.m_newEndPoint );
					tempBox1.m_journeyLength		= Vector3.Distance( tempBox1.m_boxGO.transform.position, tempBox1.m_newEndPoint );
				}
			}
		}
		
        // Step 1 is set even when nothing moved, so the next idle frame goes straight to
        // MoveColumnsCloser.
        m_animationStep = 1;
	}
	
	/// <summary>
	/// Shifts non-empty columns left over empty ones after the fall. A column counts as empty when
	/// its row-0 box is inactive, which is reliable here because RearrangeCubes has already dropped
	/// every remaining box to row 0. Each non-empty column after a gap swaps, row by row, with the
	/// leftmost queued empty column. Example row 0 [A, gap, B, C]: B's column moves to 1, then C's
	/// to 2, leaving the gap in column 3.
	/// </summary>
	void MoveColumnsCloser( )
	{
		if( SoundManager.IsSoundEnabled( ) )
		{
			AudioSource.PlayClipAtPoint( m_cubesDroppedAudioClip, new Vector3( 0.0f, 0.0f, Camera.main.transform.position.z ) );
		}

		m_tempEmptyBoxes.Clear( );
        // allBoxes is row 0 itself, so the swaps below also change what this loop reads next.
        ArrayList allBoxes = (ArrayList)m_boxRows[ 0 ];
		for( int j = 0 ; j < m_nCols ; j ++ )
		{
			Box tempBox = (Box)allBoxes[ j ];
			if( tempBox.m_bActive == false )
			{
				m_tempEmptyBoxes.Add( tempBox );
			}
			else if( m_tempEmptyBoxes.Count > 0 )
			{
				Box tempBox1 			= (Box)m_tempEmptyBoxes[ 0 ];

				int emptyCol 		= tempBox1.m_col;
				int	colWithContent 	= tempBox.m_col;
				
				for( int i = 0 ; i < m_nRows ; i ++ )
				{
			        ArrayList rowBox = (ArrayList)m_boxRows[ i ];

					Box boxWithContent = (Box)rowBox[ colWithContent ];
					Box boxBecomesEmpty = (Box)rowBox[ emptyCol ];
					
					// emptyCol is always left of colWithContent, so removing the content column
					// first keeps emptyCol pointing at the right element; when the content came
					// from the last column its index lies past the shortened list, so the gap is
					// appended instead of inserted.
					rowBox.RemoveAt( boxWithContent.m_col );
					rowBox.RemoveAt( boxBecomesEmpty.m_col );
					rowBox.Insert( boxBecomesEmpty.m_col, boxWithContent );
										
					if( boxWithContent.m_col > rowBox.Count - 1 )
						rowBox.Add( boxBecomesEmpty );
					else
						rowBox.Insert( boxWithContent.m_col, boxBecomesEmpty );
					
					int tempCol				= boxWithContent.m_col;
					boxWithContent.m_col	= boxBecomesEmpty.m_col;
					boxBecomesEmpty.m_col 	= tempCol;
					
					boxWithContent.m_bAnimating = true;
					boxBecomesEmpty.m_bAnimating = true;
					
					Vector3 tempEndPoint	= boxWithContent.m_newEndPoint;
					boxWithContent.m_newEndPoint = boxBecomesEmpty.m_newEndPoint;
					boxBecomesEmpty.m_newEndPoint = tempEndPoint;
					
					boxWithContent.m_animationStartTime	= Time.time;
					boxBecomesEmpty.m_animationStartTime = Time.time;
					
					boxWithContent.m_journeyLength		= Vector3.Distance( boxWithContent.m_boxGO.transform.position, boxWithContent.m_newEndPoint );
					boxBecomesEmpty.m_journeyLength		= Vector3.Distance( boxBecomesEmpty.m_boxGO.transform.position, boxBecomesEmpty.m_newEndPoint );
				}

				// The moved gap column is now the rightmost gap, so it goes to the back of the
				// queue.
				m_tempEmptyBoxes.RemoveAt( 0 );
				m_tempEmptyBoxes.Add( tempBox1 );
			}
		}
		
        m_animationStep = 2;
	}
	
	/// <summary>
	/// True only when no box in any row is active.
	/// </summary>
	bool IsBoardCompleted( )
	{
		for( int i = 0 ; i < m_nRows ; i ++ )
		{
			ArrayList rowBox = (ArrayList)m_boxRows[ i ];
			for( int j = 0 ; j < rowBox.Count ; j ++ )
			{
				Box tempBox = (Box)rowBox[ j ];
				if( tempBox.m_bActive == true )
					return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// status 1 means the board was cleared and 2 that no moves are left. The m_bPause guard lets
	/// it run once; setting it also stops Update and board input.
	/// </summary>
	void ShowGameOver( int status )
	{
		if( m_bPause == true )
			return;
		
		m_bPause = true;
		
		if( status == 1 )
		{
			// The best completed level is kept per pack under its own key and only ever raised; a
			// pack number outside 1 to 5 records nothing.
			int levelsPack 		= PreviewLabs.PlayerPrefs.GetInt( "LevelsPack", 1 );
			int currentLevel 	= PreviewLabs.PlayerPrefs.GetInt( "CurrentLevel", 1 );
			
			if( levelsPack == 1 )
			{
				int completedLevel	= PreviewLabs.PlayerPrefs.GetInt( "LevelsCompletedIn5x5", 0 );
				if( currentLevel > completedLevel )
				{
					PreviewLabs.PlayerPrefs.SetInt( "LevelsCompletedIn5x5", currentLevel );
				}
			}

			if( levelsPack == 2 )
			{
				int completedLevel	= PreviewLabs.PlayerPrefs.GetInt( "LevelsCompletedIn7x7", 0 );
				if( currentLevel > completedLevel )
				{
					PreviewLabs.PlayerPrefs.SetInt( "LevelsCompletedIn7x7", currentLevel );
				}
			}
			if( levelsPack == 3 )
			{
				int completedLevel	= PreviewLabs.PlayerPrefs.GetInt( "LevelsCompletedIn9x9", 0 );
				if( currentLevel > completedLevel )
				{
					PreviewLabs.PlayerPrefs.SetInt( "LevelsCompletedIn9x9", currentLevel );
				}
			}
			if( levelsPack == 4 )
			{
				int completedLevel	= PreviewLabs.PlayerPrefs.GetInt( "LevelsCompletedIn11x11", 0 );
				if( currentLevel > completedLevel )
				{
					PreviewLabs.PlayerPrefs.SetInt( "LevelsCompletedIn11x11", currentLevel );
				}
			}
			if( levelsPack == 5 )
			{
				int completedLevel	= PreviewLabs.PlayerPrefs.GetInt( "LevelsCompletedIn13x13", 0 );
				if( currentLevel > completedLevel )
				{
					PreviewLabs.PlayerPrefs.SetInt( "LevelsCompletedIn13x13", currentLevel );
				}
			}

			m_ExcellentTextMesh.animation.Play( );
		}
		else
		{
			m_NoMoreMovesTextMesh.animation.Play( );
		}
		
		// Status is saved and flushed before the status screen opens two seconds later; Invoke
		// finds the method by its name string, so renaming the method breaks the call.
		PreviewLabs.PlayerPrefs.SetInt( "Status", status );
		PreviewLabs.PlayerPrefs.Flush();

		Invoke( "ShowLevelStatusScreen", 2.0f );
	}
	
	void ShowLevelStatusScreen( )
	{
		// Stops the background sound on this object's AudioSource before spawning the completion
		// screen.
		audio.Stop( );
		Instantiate( m_levelCompletedPrefab, m_levelCompletedPrefab.transform.position, m_levelCompletedPrefab.transform.rotation );
	}
	
	/// <summary>
	/// Runs the flood fill from each active box in turn and stops at the first group of two or
	/// more. It overwrites m_currentBox and m_similarBoxes, so it must not run while a move still
	/// needs them.
	/// </summary>
	bool CheckForValidMovesLeft( )
	{
		for(int i = 0 ; i < m_nRows ; i ++)
		{
			ArrayList	tempRow = (ArrayList)m_boxRows[ i ];

			for(int j = 0 ; j < tempRow.Count ; j ++)
			{
				Box tempBox = (Box)tempRow[ j ];
				if( tempBox.m_bActive == true )
				{
					m_currentBox = tempBox;
					
					m_similarBoxes.Clear( );
					GetSameBoxesAround( tempBox );
					
					if( m_similarBoxes.Count >= 2  )
					{
						return true;
					}
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Serialises the board in the format LoadLevel reads: "row:" per row followed by
	/// ":Box:row_col_type_active" per box, with rows joined directly. Example: a row holding an
	/// active type-2 box and a cleared type-3 box gives row::Box:0_0_2_1:Box:0_1_3_0.
	/// </summary>
	public string GetAsString( )
	{
		string content = string.Empty;
		for(int i = 0 ; i < m_boxRows.Count ; i ++)
		{
			string		tempString = "row:";
			ArrayList	tempRow = (ArrayList)m_boxRows[ i ];
			
			for(int j = 0 ; j < tempRow.Count ; j ++)
			{
				Box tempBox = (Box)tempRow[ j ];
				
				string tempTile = ":Box:" + tempBox.m_row + "_" + tempBox.m_col + "_" + (int)(tempBox.m_type) + "_" + ( tempBox.m_bActive == true ? 1 : 0 );
				tempString += tempTile;
			}

			content += tempString;
		}
		
		return content;
	}
	
	/// <summary>
	/// Builds m_boxRows from a text resource, then instantiates and places a box object for each
	/// entry. Returns false when the resource is missing, a cell has fewer than four
	/// underscore-separated fields, or a box's stored row and column differ from its position; a
	/// non-numeric field makes Convert.ToInt32 throw.
	/// </summary>
	bool LoadLevel(string level)
	{
		string 			line;
		string			content = string.Empty;
		
		TextAsset 		textAsset =  (TextAsset)Resources.Load( level, typeof (TextAsset)) ;
	    if (textAsset == null) 
		{
	        Debug.Log (string.Empty + level + ".txt not found or not readable");
	        return false;
        } 
		
		StringReader textReader = new StringReader( textAsset.text );
        if( textReader  == null) 
		{
	        Debug.Log (string.Empty + level + ".txt not found or not readable");
	        return false;
        }
		
        while (true) 
		{
            line = textReader.ReadLine();
            if (line == null) 
			{
	       		break;
	        }
			
			// Lines are joined with no separator, so line breaks in the file carry no meaning;
			// rows are found only by the "row:" markers.
			content += line;
		}
		
		string[] seperatorArray1 = { "row:" };		
		string[] seperatorArray2 = { ":Box:" };
		string[] seperatorArray3 = { "_" };
        // RemoveEmptyEntries drops the empty piece before the first "row:" and before each row's
        // first ":Box:".
        string[] rowsInLevel = content.Split(seperatorArray1, StringSplitOptions.RemoveEmptyEntries);
		
		for(int i = 0 ; i < rowsInLevel.Length ; i ++)
		{
			ArrayList	tempRow 	= new ArrayList( );
			string 		tempString 	= rowsInLevel[ i ];
			string[] columns 		= tempString.Split(seperatorArray2, StringSplitOptions.RemoveEmptyEntries);
			
			for(int j = 0 ; j < columns.Length ; j ++)
			{
				string[] cell = columns[ j ].Split(seperatorArray3, StringSplitOptions.RemoveEmptyEntries);
				if( cell.Length < 4 )
				{
					return false;
				}
				
				Box newBox = new Box( );
				
				newBox.m_row 	= Convert.ToInt32( cell[ 0 ] );
				newBox.m_col 	= Convert.ToInt32( cell[ 1 ] );
				newBox.m_type 	= (BoxType)Convert.ToInt32( cell[ 2 ] );
				// Any value other than 1 loads the box as cleared.
				newBox.m_bActive= Convert.ToInt32( cell[ 3 ] ) == 1 ? true : false;
				
				tempRow.Add( newBox );
			}
		
			m_boxRows.Add( tempRow );
		}
		
		int		levelsPack 	= PreviewLabs.PlayerPrefs.GetInt ("LevelsPack", 1);
		GameObject  	boxPrefab	= GetBoxPrefabForPack( levelsPack );
		float 	boxSize		= GetSizeOfBoxForPack( levelsPack );
		
		// Integer division: 5 columns give x = -2, so column j sits at (j - 2) * boxSize, from -2
		// to 2; with pack 4 (11 columns, box size 0.8) column 0 lands at -4.0 and column 10 at
		// 4.0. Rows start at y = -3.7 and rise by boxSize.
		float x = - m_nCols / 2;
        float y = -3.7f;
       	for (int i = 0; i < m_boxRows.Count; i++)
       	{
			ArrayList	tempRow = (ArrayList)m_boxRows[ i ];
		    for (int j = 0; j < tempRow.Count; j++)
		    {
				Box tempBox		= (Box)tempRow[ j ];		        
				tempBox.m_boxGO     = Instantiate( boxPrefab, new Vector3( (x + j)*boxSize, y + i * boxSize, 0.0f), boxPrefab.transform.rotation ) as GameObject;

				if( tempBox.m_col != j || tempBox.m_row != i )
				{
					return false;
				}
					
				tempBox.m_boxGO.name 	= "Box_" + i + "_" + j;				
				tempBox.m_name				= "Box_" + i + "_" + j;				
								
				// Each box gets its own material copy, built from the entry for its type.
				tempBox.m_boxGO.renderer.material = new Material( m_materials[(int)tempBox.m_type] );
				
				// A box's target starts at its spawn point, which the swaps in RearrangeCubes and
				// MoveColumnsCloser then pass between boxes.
				tempBox.m_newEndPoint 	= tempBox.m_boxGO.transform.position;
				
				tempBox.m_boxGO.transform.parent = m_boxContainer.transform;
		    }
		}
		
		return true;
	}
	
	/// <summary>
	/// Fills an m_nRows by m_nCols board with random types, using the same layout, naming and
	/// parenting as LoadLevel.
	/// </summary>
	void CreateLevelAtRun( )
	{
		int		levelsPack 	= PreviewLabs.PlayerPrefs.GetInt ("LevelsPack", 1);
		GameObject  	boxPrefab	= GetBoxPrefabForPack( levelsPack );
		float 	boxSize		= GetSizeOfBoxForPack( levelsPack );
		
		float x = - m_nCols / 2;
        float y = -3.7f;
        for (int i = 0; i < m_nRows; i ++)
        {
			ArrayList	tempRow = new ArrayList( );
		    for (int j = 0; j < m_nCols; j++)
		    {
		        Box tempBox			= new Box( );
		        tempBox.m_boxGO     = Instantiate( boxPrefab, new Vector3( (x + j)*boxSize, y + i * boxSize, 0.0f), boxPrefab.transform.rotation ) as GameObject;
		        tempBox.m_col 		= j;
		        tempBox.m_row 		= i;
		        tempBox.m_boxGO.name 	= "Box_" + i + "_" + j;
				
				tempBox.m_name 			= "Box_" + i + "_" + j;
				
				int tempTypeIndex 	= TGUnityUtilities.RandomNumber( m_minMaterialIndex, m_maxMaterialIndex );
				tempBox.m_type 		= (BoxType)tempTypeIndex;
				
				tempBox.m_boxGO.renderer.material = new Material( m_materials[tempTypeIndex] );				
				tempBox.m_bActive = true;
				tempBox.m_newEndPoint 	= tempBox.m_boxGO.transform.position;
				tempBox.m_boxGO.transform.parent = m_boxContainer.transform;
				
				tempRow.Add( tempBox );
		    }
			
			m_boxRows.Add( tempRow );
		}
	}
	
	/// <summary>
	/// Both this and ContinueFromPausedState only lift the pause; the help overlay calls the
	/// latter.
	/// </summary>
	public void ContinueGame( )
	{
		m_bPause = false;
	}
	
	/// <summary>
	/// Plays or stops this object's AudioSource to match the current sound setting; being public,
	/// other scripts can call it to reapply the setting.
	/// </summary>
	public void WorkOnBackgroundSounds( )
	{
		if( SoundManager.IsSoundEnabled( ) )
			audio.Play( );
		else
			audio.Stop( );
	}
	
	/// <summary>
	/// Packs 1 to 3 share the same prefab; any other pack number returns null.
	/// </summary>
	GameObject GetBoxPrefabForPack( int levelPackNumber )
	{
		GameObject boxPrefab = null;
		switch (levelPackNumber) 
		{
		case 1:
			boxPrefab = m_boxPrefab9;
			break;
		case 2:
			boxPrefab = m_boxPrefab9;
			break;
		case 3:
			boxPrefab = m_boxPrefab9;
			break;
		case 4:
			boxPrefab = m_boxPrefab11;
			break;
		case 5:
			boxPrefab = m_boxPrefab13;
			break;
		}
		
		return boxPrefab;
	}
	
	/// <summary>
	/// Boxes shrink for the larger packs; example: 13 columns at 0.7 span about the same width as 9
	/// at 1.0. Unknown packs get size 1.
	/// </summary>
	float GetSizeOfBoxForPack( int levelPackNumber )
	{
		float boxSize = 1;
		switch (levelPackNumber) 
		{
		case 1:
			boxSize = 1.0f;
			break;
		case 2:
			boxSize = 1.0f;
			break;
		case 3:
			boxSize = 1.0f;
			break;
		case 4:
			boxSize = 0.8f;
			break;
		case 5:
			boxSize = 0.7f;
			break;
		}
		
		return boxSize;
	}
	
	/// <summary>
	/// Grid side length per pack, 5 up to 13; unknown packs default to 9.
	/// </summary>
	int GetMatrixSizeForPack( int levelPackNumber )
	{
		int size = 9;
		switch (levelPackNumber) 
		{
		case 1:
			size = 5;
			break;
		case 2:
			size = 7;
			break;
		case 3:
			size = 9;
			break;
		case 4:
			size = 11;
			break;
		case 5:
			size = 13;
			break;
		}
		
		return size;		
	}
	
	/// <summary>
	/// Resources folder for each pack; unknown packs fall back to the 5x5 folder.
	/// </summary>
	string GetLevelsPackFolderName( int levelPackNumber )
	{
		string levelsPackFolderName = "Levels5x5";
		switch (levelPackNumber) 
		{
		case 1:
			levelsPackFolderName = "Levels5x5";
			break;
		case 2:
			levelsPackFolderName = "Levels7x7";
			break;
		case 3:
			levelsPackFolderName = "Levels9x9";
			break;
		case 4:
			levelsPackFolderName = "Levels11x11";
			break;
		case 5:
			levelsPackFolderName = "Levels13x13";
			break;
		}
		
		return levelsPackFolderName;
	}
	
	public void ContinueFromPausedState( )
	{
		m_bPause = false;
	}
}
