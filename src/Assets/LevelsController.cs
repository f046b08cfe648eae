/*
 * Runs a horizontally swipeable level picker for the current pack, made of pages in m_levelImages
 * with ten buttons each. Start reads how many levels the pack has completed, places the pages so
 * the page holding the player's progress sits near x = 0, and numbers and colours each button.
 * Update sends Escape to pack selection and other input to down, move, up and cancel handlers.
 * Those handlers share m_button, m_touchStartX and previousX, where -100 marks "no drag in
 * progress". A drag moves all pages by the pointer's horizontal movement; a release without
 * horizontal movement opens the pressed level, while a swipe snaps the nearest page to x = 0.
 * Showing the locked screen sets m_bPause, which blocks all input until ContinueFromPausedState is
 * called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelsController : MonoBehaviour {

    public AudioClip m_buttonAudioClip;
    /// <summary>
    /// World-space gap between page centres, used both for the initial layout and for snap targets.
    /// </summary>
    public float m_distanceBetweenLevelScreens = 1f;
    public GameObject[] m_levelImages;
    public GameObject m_loadingScreenPrefab;
    public Texture2D m_completedImage;
    public Texture2D m_incompleteImage;
    public Texture2D m_lockedImage;
    public GameObject m_lockedScreenPrefab;


    /// <summary>
    /// World units moved per screen pixel of drag.
    /// </summary>
    private float m_movingSpeed = 0.007f;
    /// <summary>
    /// -100 is the "no drag" marker: TouchMovedAt ignores moves while it is set, and SmoothMoveEnds
    /// keeps running only while it is set.
    /// </summary>
    private float previousX = -100f;
    /// <summary>
    /// Screen x where the current press began; TouchUpAt compares the release x with it to tell a
    /// tap from a swipe.
    /// </summary>
    private float m_touchStartX = -100f;


    /// <summary>
    /// A mouse has no Moved phase, so this flag makes TouchMovedAt run every frame from button down
    /// until button up.
    /// </summary>
    private bool m_bTrackMouse = false;
    /// <summary>
    /// Starts at the default 0; Start moves it left so a later page lands near the centre.
    /// </summary>
    private float m_startX;
    /// <summary>
    /// The tagged button hit at touch down; TouchUpAt acts on this object rather than on whatever
    /// lies under the release point.
    /// </summary>
    private GameObject m_button;
    public GameObject m_ratingScreenPrefab;
    /// <summary>
    /// While true, Update returns at once, so the locked screen can be shown without input reaching
    /// this screen.
    /// </summary>
    private bool m_bPause;

	// Use this for initialization
	void Start () 
    {


        // Packs 1 to 5 map to their own completed-count keys; any other pack value leaves the
        // count at 0.
        int countLevelsCompleted = 0;
        int levelsPack = PreviewLabs.PlayerPrefs.GetInt("LevelsPack", 1);
        if(levelsPack==1)
        {
            countLevelsCompleted = PreviewLabs.PlayerPrefs.GetInt("LevelsCompletedIn5x5", 0);
        }
        else if(levelsPack==2)
        {
            countLevelsCompleted = PreviewLabs.PlayerPrefs.GetInt("LevelsCompletedIn7x7", 0);
        }
        else if(levelsPack==3)
        {
            countLevelsCompleted = PreviewLabs.PlayerPrefs.GetInt("LevelsCompletedIn9x9", 0);
        }
        else if(levelsPack==4)
        {
            countLevelsCompleted = PreviewLabs.PlayerPrefs.GetInt("LevelsCompletedIn11x11", 0);
        }
        else if(levelsPack==5)
        {
            countLevelsCompleted = PreviewLabs.PlayerPrefs.GetInt("LevelsCompletedIn13x13", 0);
        }

        // With more than 20 levels done the start moves two spacings left, putting page 2 at x =
        // 0; with more than 10 done it moves one spacing. For example, 15 done with spacing 1
        // places pages at -1, 0 and 1.
        if(countLevelsCompleted > 20)
        {
            m_startX = m_startX - (2 * m_distanceBetweenLevelScreens);
        }
        else if(countLevelsCompleted > 10)
        {
            m_startX = m_startX - (m_distanceBetweenLevelScreens);
        }

        for(int i=0; i<m_levelImages.Length; i++)
        {
            // Page i goes to startX + i * spacing; its y and z are kept.
            m_levelImages[i].transform.position = new Vector3(m_startX + (m_distanceBetweenLevelScreens*i), m_levelImages[i].transform.position.y, m_levelImages[i].transform.position.z);

            GameObject image1 = m_levelImages[i].transform.Find("Button1").gameObject;
            GameObject image2 = m_levelImages[i].transform.Find("Button2").gameObject;
            GameObject image3 = m_levelImages[i].transform.Find("Button3").gameObject;
            GameObject image4 = m_levelImages[i].transform.Find("Button4").gameObject;
            GameObject image5 = m_levelImages[i].transform.Find("Button5").gameObject;
            GameObject image6 = m_levelImages[i].transform.Find("Button6").gameObject;
            GameObject image7 = m_levelImages[i].transform.Find("Button7").gameObject;
            GameObject image8 = m_levelImages[i].transform.Find("Button8").gameObject;
            GameObject image9 = m_levelImages[i].transform.Find("Button9").gameObject;
            GameObject image10 = m_levelImages[i].transform.Find("Button10").gameObject;

            // Button1 gets a copy of its own material and the other nine get copies of that copy,
            // so each button has its own material instance.
            image1.renderer.material = new Material(image1.renderer.material);
            image2.renderer.material = new Material(image1.renderer.material);
            image3.renderer.material = new Material(image1.renderer.material);
            image4.renderer.material = new Material(image1.renderer.material);
            image5.renderer.material = new Material(image1.renderer.material);
            image6.renderer.material = new Material(image1.renderer.material);
            image7.renderer.material = new Material(image1.renderer.material);
            image8.renderer.material = new Material(image1.renderer.material);
            image9.renderer.material = new Material(image1.renderer.material);
            image10.renderer.material = new Material(image1.renderer.material);

            // Page i labels levels i*10+1 to i*10+10; for example, page 2 shows 21 to 30.
            image1.GetComponent<LevelButton>().SetText(string.Empty + (i*10+1));
            image2.GetComponent<LevelButton>().SetText(string.Empty + (i*10+2));
            image3.GetComponent<LevelButton>().SetText(string.Empty + (i*10+3));
            image4.GetComponent<LevelButton>().SetText(string.Empty + (i*10+4));
            image5.GetComponent<LevelButton>().SetText(string.Empty + (i*10+5));
            image6.GetComponent<LevelButton>().SetText(string.Empty + (i*10+6));
            image7.GetComponent<LevelButton>().SetText(string.Empty + (i*10+7));
            image8.GetComponent<LevelButton>().SetText(string.Empty + (i*10+8));
            image9.GetComponent<LevelButton>().SetText(string.Empty + (i*10+9));
            image10.GetComponent<LevelButton>().SetText(string.Empty + (i*10+10));

            // Names like "Button2_5" are distinct for every button on every page, which
            // TouchDownAt relies on when it matches the hit object by name.
            image1.name = "Button" + i + "_" + 1;
            image2.name = "Button" + i + "_" + 2;
            image3.name = "Button" + i + "_" + 3;
            image4.name = "Button" + i + "_" + 4;
            image5.name = "Button" + i + "_" + 5;
            image6.name = "Button" + i + "_" + 6;
            image7.name = "Button" + i + "_" + 7;
            image8.name = "Button" + i + "_" + 8;
            image9.name = "Button" + i + "_" + 9;
            image10.name = "Button" + i + "_" + 10;

            SetImageForLevelButton(image1, i*10+1, countLevelsCompleted);
            SetImageForLevelButton(image2, i*10+2, countLevelsCompleted);
            SetImageForLevelButton(image3, i*10+3, countLevelsCompleted);
            SetImageForLevelButton(image4, i*10+4, countLevelsCompleted);
            SetImageForLevelButton(image5, i*10+5, countLevelsCompleted);
            SetImageForLevelButton(image6, i*10+6, countLevelsCompleted);
            SetImageForLevelButton(image7, i*10+7, countLevelsCompleted);
            SetImageForLevelButton(image8, i*10+8, countLevelsCompleted);
            SetImageForLevelButton(image9, i*10+9, countLevelsCompleted);
            SetImageForLevelButton(image10, i*10+10, countLevelsCompleted);
        }
	}

    /// <summary>
    /// Levels up to the completed count get the completed image, the next level gets the incomplete
    /// image, and the rest get the locked image. For example, with 7 completed, levels 1 to 7 are
    /// completed, 8 is incomplete and 9 onward are locked. Both ButtonState textures receive the
    /// same image.
    /// </summary>
    void SetImageForLevelButton(GameObject levelButton, int levelNumber, int completedLevelNumber)
    {
        if(levelNumber<=completedLevelNumber) 
        {
            levelButton.GetComponent<ButtonState>().m_texture1 = m_completedImage;
            levelButton.GetComponent<ButtonState>().m_texture2 = m_completedImage;
        }
        else if(levelNumber==completedLevelNumber+1) 
        {
            levelButton.GetComponent<ButtonState>().m_texture1 = m_incompleteImage;
            levelButton.GetComponent<ButtonState>().m_texture2 = m_incompleteImage;
        }
        else 
        {
            levelButton.GetComponent<ButtonState>().m_texture1 = m_lockedImage;
            levelButton.GetComponent<ButtonState>().m_texture2 = m_lockedImage;
        }

        levelButton.GetComponent<ButtonState>().SetState(1);
    }

    // Update is called once per frame
	void Update () 
    {
        if(m_bPause)
        {
            return;
        }
        // Escape goes back to pack selection and skips touch handling in that frame.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            Application.LoadLevel("LevelPackSelection");
        }
        else
        {
            HandleTouchActions();            
        }

	}


    void HandleTouchActions()
    {
        // Only touch index 0 is followed, including its Moved phase, which drives the drag.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WP8Player)
        {
            if (Input.touchCount > 0) 
            {
                if (Input.GetTouch (0).phase == TouchPhase.Began) 
                {
                    TouchDownAt(Input.GetTouch(0).position);
                }
                if (Input.GetTouch (0).phase == TouchPhase.Moved) 
                {
                    
                    TouchMovedAt(Input.GetTouch(0).position);
                }
                if (Input.GetTouch (0).phase == TouchPhase.Ended) 
                {
                    TouchUpAt(Input.GetTouch(0).position);
                }
                if (Input.GetTouch (0).phase == TouchPhase.Canceled) 
                {
                    TouchCanceled(Input.GetTouch(0).position);
                }
                
            }
        }
        else 
        {
            if (Input.GetMouseButtonDown (0)) {
                TouchDownAt(Input.mousePosition);
                m_bTrackMouse = true;
            }
            if (Input.GetMouseButtonUp (0)) {
                TouchUpAt(Input.mousePosition);
                m_bTrackMouse = false;
            }
            // Also runs in the frame of mouse down, right after TouchDownAt, where previousX
            // equals the current x and the move is zero.
            if(m_bTrackMouse)
            {
                TouchMovedAt(Input.mousePosition);
            }
        }
    }
    
    /// <summary>
    /// The drag start is recorded only when the ray hits some collider; otherwise previousX stays
    /// -100 and the following moves are ignored.
    /// </summary>
    void TouchDownAt(Vector3 position)
    {
        Ray ray = Camera.main.ScreenPointToRay (position);
        RaycastHit hit;
        if (Physics.Raycast (ray, out hit, 1000f)) 
        {
            if(hit.transform.tag=="Button")
            {
                if(SoundManager.IsSoundEnabled())
                {
                    AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
                }
                GameObject[] objects = GameObject.FindGameObjectsWithTag("Button");
                for(int i=0; i<objects.Length; i++)
                {
                    if(hit.transform.name==objects[i].name)
                    {
                        objects[i].GetComponent<ButtonState>().TouchDown();
                        // Remembered so the release can act on this button even if the pointer has
                        // left it.
                        m_button = objects[i];
                        break;
                    }
                }
            }

            m_touchStartX = position.x;
            previousX = position.x;
        }
    }
    /// <summary>
    /// Each move shifts every page by the pixel delta times m_movingSpeed, so a 100-pixel drag
    /// moves the pages 0.7 units. Moves are applied only while the ray hits something and a drag is
    /// active.
    /// </summary>
    void TouchMovedAt(Vector3 position)
    {
        Ray ray = Camera.main.ScreenPointToRay (position);
        RaycastHit hit;
        if (Physics.Raycast (ray, out hit, 1000f) && previousX != -100f) 
        {
            float difference = position.x - previousX;
            for(int i=0; i<m_levelImages.Length; i++)
            {
                
                m_levelImages[i].transform.Translate(new Vector3(difference * m_movingSpeed, 0, 0));
            }
            previousX = position.x;
        }
    }
    
    void TouchUpAt(Vector3 position)
    {
        Ray ray = Camera.main.ScreenPointToRay (position);
        RaycastHit hit;
        if (Physics.Raycast (ray, out hit, 1000f)) 
        {
            if(hit.transform.tag=="Button")
            {
                // Back works whatever the drag distance, as long as the Back button itself is
                // still pressed.
                if(hit.transform.name=="BackButton")
                {
                    if(hit.transform.GetComponent<ButtonState>().m_bPressed)
                    {
                        Application.LoadLevel("LevelPackSelection");
                    }
                }
                else if(m_button && Mathf.Abs(m_touchStartX - position.x)<0.1f)
                {
                    if(m_button.transform.name=="CreateButton")
                    {
                        // "CurrentLevel" 0 is stored for the create button; the scene loads 0.2 s
                        // later while the loading screen prefab is shown.
                        PreviewLabs.PlayerPrefs.SetInt("CurrentLevel", 0);
                        PreviewLabs.PlayerPrefs.Flush();

                        Invoke("StartGamePlay", 0.2f);

                        Instantiate(m_loadingScreenPrefab, m_loadingScreenPrefab.transform.position, m_loadingScreenPrefab.transform.rotation);

                        m_button.GetComponent<ButtonState>().TouchUp();
                    }
                    else
                    {
                        int countLevelsCompleted = 0;
                        int levelsPack = PreviewLabs.PlayerPrefs.GetInt("LevelsPack", 1);
                        if(levelsPack==1)
                        {
                            countLevelsCompleted = PreviewLabs.PlayerPrefs.GetInt("LevelsCompletedIn5x5", 0);
                        }
                        else if(levelsPack==2)
                        {
                            countLevelsCompleted = PreviewLabs.PlayerPrefs.GetInt("LevelsCompletedIn7x7", 0);
                        }
                        else if(levelsPack==3)
                        {
                            countLevelsCompleted = PreviewLabs.PlayerPrefs.GetInt("LevelsCompletedIn9x9", 0);
                        }
                        else if(levelsPack==4)
                        {
                            countLevelsCompleted = PreviewLabs.PlayerPrefs.GetInt("LevelsCompletedIn11x11", 0);
                        }
                        else if(levelsPack==5)
                        {
                            countLevelsCompleted = PreviewLabs.PlayerPrefs.GetInt("LevelsCompletedIn13x13", 0);
                        }

                        // The level number comes back from the button's label text;
                        // Convert.ToInt32 throws if that text is not a number.
                        int currentLevel = System.Convert.ToInt32(m_button.GetComponent<LevelButton>().GetText());
                        // A level past the next playable one shows the locked screen and pauses
                        // input instead of loading.
                        if(currentLevel > countLevelsCompleted+1)
                        {
                            m_bPause = true;
                            Instantiate(m_lockedScreenPrefab, m_lockedScreenPrefab.transform.position, m_lockedScreenPrefab.transform.rotation);
                        }
                        else
                        {
                            PreviewLabs.PlayerPrefs.SetInt("ShowHelp", 1);
                            PreviewLabs.PlayerPrefs.SetInt("CurrentLevel", currentLevel);
                            PreviewLabs.PlayerPrefs.Flush();
                            
                            Invoke("StartGamePlay", 0.2f);
                            
                            Instantiate(m_loadingScreenPrefab, m_loadingScreenPrefab.transform.position, m_loadingScreenPrefab.transform.rotation);
                        }

                        m_button.GetComponent<ButtonState>().TouchUp();
                    }
                }
            }

            // Cleared before snapping so a later release cannot reuse a stale button.
            m_button = null;


            // Finds the page closest to x = 0. The search starts with distance 100 and index 0, so
            // page 0 is chosen when no page lies within 100 units.
            if(previousX != -100f)
            {
                float distance = 100;
                int imageIndex = 0;
                for(int i=0; i<m_levelImages.Length; i++)
                {
                    GameObject levelImage = m_levelImages[i];
                    float d = Mathf.Abs(levelImage.transform.position.x);
                    if(d<distance)
                    {
                        distance = d;
                        imageIndex = i;
                    }
                }
                // Reset before starting the coroutine, because SmoothMoveEnds loops only while
                // previousX is -100; the next touch down sets it again and stops the snap.
                previousX = -100;
                // A release with no horizontal movement is a tap and goes to CheckClick with the
                // raycast hit point; anything else snaps to the nearest page.
                if(Mathf.Abs(m_touchStartX - position.x)<0.1f)
                {
                    CheckClick(imageIndex, hit.point);
                }
                else
                {
                    StartCoroutine(SmoothMoveEnds(imageIndex));   
                }
                m_touchStartX = -100;
            }
        }
        
        
        // Clears the pressed state of every tagged button after any release.
        GameObject[] objects = GameObject.FindGameObjectsWithTag("Button");
        for(int i=0; i<objects.Length; i++)
        {
            objects[i].GetComponent<ButtonState>().TouchUp();
        }
    }

    /// <summary>
    /// If the tap lies inside the nearest page's renderer bounds, nothing moves. Otherwise the
    /// first page whose bounds contain the point is snapped to the centre, so tapping a
    /// neighbouring page brings it in. The point's z is set to the nearest page's z so the bounds
    /// test depends on x and y.
    /// </summary>
    void CheckClick(int nearestIndex, Vector3 clickPosition)
    {
        Debug.Log("index selected = " + nearestIndex);
        GameObject nearestImage = m_levelImages[nearestIndex];
        clickPosition.z = nearestImage.transform.position.z;
        if(nearestImage.transform.renderer.bounds.Contains(clickPosition))
        {
            Debug.Log("Clicked on index: " + nearestIndex);
        }
        else
        {
            for(int j=0; j<m_levelImages.Length; j++)
            {
                GameObject levelImage = m_levelImages[j];
                if(levelImage.transform.renderer.bounds.Contains(clickPosition))
                {
                    StartCoroutine(SmoothMoveEnds(j));
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Clears pressed states and drag tracking without snapping, so the pages stay where the drag
    /// left them.
    /// </summary>
    void TouchCanceled(Vector3 position)
    {
        GameObject[] objects = GameObject.FindGameObjectsWithTag("Button");
        for(int i=0; i<objects.Length; i++)
        {
            objects[i].GetComponent<ButtonState>().TouchUp();
        }

        if(m_button)
        {
            m_button.GetComponent<ButtonState>().TouchUp();
        }
        m_button = null;


        m_touchStartX = -100;
        previousX = -100;
    }


    /// <summary>
    /// Every 0.02 s each page moves 20% of the remaining way to (i - imageIndex) * spacing, which
    /// puts the chosen page at x = 0. For example, a page starting at x = 1 goes to 0.8, then 0.64,
    /// and so on, dropping below 0.1 after 11 steps. The loop ends early if a new drag starts.
    /// </summary>
    IEnumerator SmoothMoveEnds(int imageIndex)
    {
        while(Mathf.Abs(m_levelImages[imageIndex].transform.position.x)>0.1f && previousX == -100f)
        {
            for(int i=0; i<m_levelImages.Length; i++)
            {
                GameObject levelImage = m_levelImages[i];
                levelImage.transform.position = Vector3.Lerp(levelImage.transform.position, new Vector3((i-imageIndex)*m_distanceBetweenLevelScreens, levelImage.transform.position.y, levelImage.transform.position.z), 0.2f);
            }
            yield return new WaitForSeconds(0.02f);
        }
    }

    /// <summary>
    /// Called by name through Invoke after the 0.2 s delay, so renaming it breaks both Invoke
    /// calls.
    /// </summary>
    void StartGamePlay()
    {
        Application.LoadLevel("GamePlay");
    }

    /// <summary>
    /// Public so that other code can clear m_bPause and let input reach this screen again after the
    /// locked screen.
    /// </summary>
    public void ContinueFromPausedState()
    {
        m_bPause = false;
    }
}
