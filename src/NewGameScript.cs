/*
 * Replaces all open scenes with the scene named StartScene when called.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NewGameScript : MonoBehaviour
{
    public void StartNewGame()
    {
        SceneManager.LoadScene("StartScene", LoadSceneMode.Single);
    }

}
