/*
 * Closes the running application when its Quit method is called.
 */
using UnityEngine;

public class QuitScript : MonoBehaviour
{
    public void Quit()
    {
        Application.Quit();
    }
}
