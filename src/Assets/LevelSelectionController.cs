/*
 * Lays out 30 numbered level buttons when the scene starts and turns a press-and-release on one of
 * them into a level load. Each frame, touch phases on iPhone and Android (or left mouse down and
 * up elsewhere) go to TouchDownAt, TouchUpAt or TouchCanceled, which raycast from the main camera.
 * A press plays the button sound and calls TouchDown on the matching "Button"-tagged object. A
 * release over a button that reports m_bPressed acts on it. Every release or cancel then clears
 * the pressed state of all tagged buttons.
 */
using UnityEngine;

public class LevelSelectionController : MonoBehaviour {
    public AudioClip m_buttonAudioClip;
    public GameObject m_levelButtonPrefab;


	// Use this for initialization
    private static int m_levels = 30;
	void Start () {

        // Grid layout: x steps -1.9, 0, 1.9 and wraps once it passes 1.9, so each row holds three
        // buttons. Rows start at y = 4.3 and drop by 0.9, so the 30 buttons fill ten rows and the
        // last row sits near y = -3.8.
        float x = -1.9f;
        float y = 4.3f;
        float distanceX = 1.9f;
        float distanceY = 0.9f;

        for(int i=0; i< m_levels; i++)
        {

            GameObject button = Instantiate(m_levelButtonPrefab, new Vector3(x, y, -1f), m_levelButtonPrefab.transform.rotation) as GameObject;

            TextMesh text = button.transform.Find("Text").gameObject.GetComponent<TextMesh>();
            text.text = string.Empty + (i + 1);

            // The object name is set to the label so TouchDownAt can match it by name and
            // TouchUpAt can parse the level number back out of it.
            button.name = text.text;

            x += distanceX;
            if(x>1.9f)
            {
                x = -1.9f;
                y -= distanceY;
            }
        }
	}

    // Update is called once per frame
    void Update () 
	{
        HandleTouchActions ();
	}



    void HandleTouchActions()
    {
        // On phones every active touch is handled, in index order; the mouse path has no cancel
        // case.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) 
        {
            for (var i = 0; i < Input.touchCount; ++i) 
            {

                if (Input.GetTouch (i).phase == TouchPhase.Began) 
                {
                    TouchDownAt(Input.GetTouch(i).position);
                }
                if (Input.GetTouch (i).phase == TouchPhase.Ended) 
                {
                    TouchUpAt(Input.GetTouch(i).position);
                }
                if (Input.GetTouch (i).phase == TouchPhase.Canceled) 
                {
                    TouchCanceled(Input.GetTouch(i).position);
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
            // Only objects tagged "Button" react; hits on anything else are ignored.
            if(hit.transform.tag=="Button")
            {
                if(SoundManager.IsSoundEnabled())
                {
                    AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
                }
                // Finds the tagged object whose name equals the hit one and presses only the first
                // match, so duplicate names press just one of them.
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
        if (Physics.Raycast (ray, out hit, 1000)) 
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
                if(hit.transform.GetComponent<ButtonState>().m_bPressed)
                {
                    int levelNumber;
                    // For names that are not numbers, such as "RetryButton", TryParse leaves
                    // levelNumber at 0, and the positive check below skips them.
                    int.TryParse(hit.transform.name, out levelNumber);
                    if(levelNumber>0)
                    {
                        // Flush writes the chosen level before the scene switch so that GamePlay
                        // can read it.
                        PreviewLabs.PlayerPrefs.SetInt("CurrentLevel", levelNumber);
                        PreviewLabs.PlayerPrefs.Flush();
                        
                        Application.LoadLevel("GamePlay");   
                    }

                    // Retry reloads GamePlay without touching "CurrentLevel".
                    if(hit.transform.name=="RetryButton")
                    {
                        Application.LoadLevel("GamePlay");
                    }
                }
            }
        }

        // Runs after every release, hit or miss, so no button stays pressed.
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
}
