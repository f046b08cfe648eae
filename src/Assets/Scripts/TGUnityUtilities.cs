/*
 * Picks a random integer in min..max inclusive; the integer Random.Range excludes its upper bound,
 * hence max + 1.
 */
using UnityEngine;

public class TGUnityUtilities : MonoBehaviour {

	public static int RandomNumber(int min, int max)
    {		
        int randomNumber = min;
		while ( true ) {
	        randomNumber = Random.Range( min, max + 1 );
			if ( randomNumber<=max ) {
				break ;
			}
		}
		
        return randomNumber;
	}
}
