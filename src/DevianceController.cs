/*
 * Holds the deviance score and maps it to a level from 0 to 4, which DayCycle reads to unlock
 * scripts and choices. Start resets the score to 0.
 */
using UnityEngine;

public class DevianceController : MonoBehaviour
{
    public int deviance;

    public int level
    {
        get
        {
            // A score of 0 or 1 gives level 0, 2 to 4 gives 1, 5 to 8 gives 2, 9 to 13 gives 3,
            // and 14 and above gives 4. Negative scores give 0.
            if (deviance < 2)
            {
                return 0;
            }
            else if (deviance < 5)
            {
                return 1;
            }
            else if (deviance < 9)
            {
                return 2;
            }
            else if (deviance < 14)
            {
                return 3;
            }
            else
            {
                return 4;
            }
        }
    }
    
    // Start is called before the first frame update
    void Start()
    {
        deviance = 0;
    }
}
