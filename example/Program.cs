// The start, the host's part: hands the two scenes to the Unity stand-in, loads MainMenu and runs
// frames, with the console as the screen and the keyboard.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

Scenes.Register();
SceneManager.LoadScene("MainMenu");
Host.Run(Console.In, Console.Out);
