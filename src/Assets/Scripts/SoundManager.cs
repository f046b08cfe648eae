/*
 * Caches the sound on/off setting, which is read lazily from the stored "SoundDisabled" flag and
 * written back and flushed on every change.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	/// <summary>
	/// -1 means not loaded yet, 0 means off and 1 means on.
	/// </summary>
	static int soundEnabled = -1;
	
	public static bool IsSoundEnabled()
	{
		if(soundEnabled == -1)
		{
			soundEnabled = PreviewLabs.PlayerPrefs.GetBool("SoundDisabled") ? 0 : 1;
		}
		
		return ( soundEnabled == 1 ) ? true : false;
	}
	
	public static void SetSoundEnabled( bool bEnabled )
	{
		soundEnabled = bEnabled ? 1 : 0;
		PreviewLabs.PlayerPrefs.SetBool("SoundDisabled",!bEnabled);
		PreviewLabs.PlayerPrefs.Flush();
	}

}
