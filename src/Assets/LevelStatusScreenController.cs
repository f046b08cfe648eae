/*
 * Shows the end-of-level result and handles the buttons on that screen. Start reads the "Status"
 * preference (1 means completed, anything else failed), shows Next or Retry to match, plays the
 * matching sound and copies the status text into a second text mesh. Each frame, Escape returns to
 * LevelSelection; otherwise the first touch (on Android, iPhone or WP8) or the left mouse button
 * goes to raycasting down, up and cancel handlers that drive ButtonState on "Button"-tagged
 * objects. A release over a pressed button dispatches by object name to Retry, Next, Menu or
 * Share. Retry, Next and Menu also count toward an interstitial ad shown on every third such
 * press.
 */
using UnityEngine;

public class LevelStatusScreenController : MonoBehaviour {

    public AudioClip m_buttonAudioClip;
    public TextMesh m_statusTextMesh;
    public TextMesh m_statusTextMesh1;
    public GameObject m_nextButton;
    public GameObject m_retryButton;
    public AudioClip m_levelCompletedAudioClip;
    public AudioClip m_levelFailedAudioClip;

	// Use this for initialization
    private static int m_CounterToShowAds = 0;

	void Start () 
    {
        // Defaults to 1, so a missing "Status" value is shown as completed.
        int status = PreviewLabs.PlayerPrefs.GetInt("Status", 1);
        if(status==1)
        {
            m_statusTextMesh.text = "Completed";
            m_nextButton.SetActive(true);
            m_retryButton.SetActive(false);

            if(SoundManager.IsSoundEnabled())
            {
                AudioSource.PlayClipAtPoint(m_levelCompletedAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
            }
        }
        else
        {
            m_statusTextMesh.text = "Failed";
            m_nextButton.SetActive(false);
            m_retryButton.SetActive(true);

            if(SoundManager.IsSoundEnabled())
            {
                AudioSource.PlayClipAtPoint(m_levelFailedAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
            }
        }

        // The second text mesh always shows the same word as the first.
        m_statusTextMesh1.text = m_statusTextMesh.text;

        Utilities.EnablePlusOneButton(true, 5, 5, 5, 1);
	}
	
	// Update is called once per frame
	void Update () 
    {
        // In the frame Escape is pressed, touch input is not processed.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            Application.LoadLevel("LevelSelection");
        }
        else
        {
            HandleTouchActions(); 
        }

	}
    
    
    void HandleTouchActions()
    {
        // Only touch index 0 is examined; each phase check repeats the touchCount guard before it
        // calls GetTouch(0).
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WP8Player)
        {
            if (Input.touchCount > 0) 
            {
                if (Input.GetTouch (0).phase == TouchPhase.Began) 
                {
                    TouchDownAt(Input.GetTouch(0).position);
                }
            }
            if (Input.touchCount > 0) 
            {
                if (Input.GetTouch (0).phase == TouchPhase.Ended) 
                {
                    TouchUpAt(Input.GetTouch(0).position);
                }
            }
            if (Input.touchCount > 0) 
            {
                if(Input.GetTouch (0).phase == TouchPhase.Canceled)
                {
                    TouchCanceled(Input.GetTouch(0).position);
                }
            }

        }
        else 
        {
            if (Input.GetMouseButtonDown (0)) {
                TouchDownAt(Input.mousePosition);
            }
            if (Input.GetMouseButtonUp (0)) {
                TouchUpAt(Input.mousePosition);
            }
        }
        
    }
    
    void TouchDownAt(Vector3 position)
    {
        Ray ray = Camera.main.ScreenPointToRay (position);
        RaycastHit hit;
        if (Physics.Raycast (ray, out hit, 1000f)) 
        {
            // Only tagged buttons react; the first object with the same name gets TouchDown.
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
                        break;
                    }
                }
            }
            
        }
    }
    
    void TouchMovedAt(Vector3 position)
    {
        Ray ray = Camera.main.ScreenPointToRay (position);
        RaycastHit hit;
        if (Physics.Raycast (ray, out hit, 1000f)) 
        {
            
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
                // Acts only when the released-over button still reports m_bPressed.
                if(hit.transform.GetComponent<ButtonState>().m_bPressed)
                {

                    // Retry keeps "CurrentLevel" as it is, so the same level is replayed.
                    if(hit.transform.name=="RetryButton")
                    {
                        ShowAds();
                        Application.LoadLevel("GamePlay");
                    }
                    else if(hit.transform.name=="NextButton")
                    {
                        ShowAds();
                        int countLevelsCompleted = 0;
                        // Packs 1 to 5 each read their own completed-count key; any other pack
                        // value leaves the count at 0, so Next then always advances to the next
                        // level.
                        int levelsPack = PreviewLabs.PlayerPrefs.GetInt("LevelsPack", 1);
                        int levelNumber = PreviewLabs.PlayerPrefs.GetInt("CurrentLevel", 1);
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

                        // Returns to pack selection only when all 30 levels of the pack are done
                        // and level 30 was just played; otherwise the level number goes up by one,
                        // for example from 12 to 13.
                        if(countLevelsCompleted==30 && levelNumber==30)
                        {
                            Application.LoadLevel("LevelPackSelection");
                        }
                        else
                        {
                            PreviewLabs.PlayerPrefs.SetInt("CurrentLevel", levelNumber+1);
                            // Flushes before loading so that GamePlay reads the new level number.
                            PreviewLabs.PlayerPrefs.Flush();
                            
                            Application.LoadLevel("GamePlay");
                        }


                    }
                    else if(hit.transform.name=="MenuButton")
                    {
                        ShowAds();
                        Application.LoadLevel("LevelSelection");
                    }
                    else if(hit.transform.name=="ShareButton")
                    {
                        // Share triggers no ad and no scene change, so the player stays on this
                        // screen.
                        Utilities.Share("Playing awesome puzzle game Candy Cubes, ");
                    }
                }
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
    /// A cancelled touch only clears pressed states; no button action fires.
    /// </summary>
    void TouchCanceled(Vector3 position)
    {
        GameObject[] objects = GameObject.FindGameObjectsWithTag("Button");
        for(int i=0; i<objects.Length; i++)
        {
            objects[i].GetComponent<ButtonState>().TouchUp();
        }
    }

    /// <summary>
    /// Counts presses and acts on every third one: calls 1 and 2 only increment, call 3 resets the
    /// counter to 0 and may show an interstitial.
    /// </summary>
    void ShowAds()
    {
        m_CounterToShowAds++;
        if(m_CounterToShowAds>=3)
        {
            m_CounterToShowAds = 0;

            // The preference key is the id of the first non-consumable purchase; while that flag
            // is false or unset, the ad is shown.
            if(!PreviewLabs.PlayerPrefs.GetBool(InAppPurchaseIds.GetShared().GetNonConsumableInAppPurchaseIdAtIndex(0), false))
            {
                AdsPlugin.Instance.ShowInterstitial();
            }
        }
    }
}
