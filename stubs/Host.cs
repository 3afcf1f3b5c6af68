// Stand-in of Unity's player loop, of its renderer and of its input devices: runs frames, and
// whenever the game waits for a key or a click, prints what can be seen on the console and reads
// the player's next line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static TextWriter screen = Console.Out;
        internal static string sceneToLoad;
        internal static bool keyAsked;
        internal static bool returnDown;
        internal static bool quit;
        static List<Coroutine> coroutines = new List<Coroutine>();
        static Dictionary<Behaviour, int> shown = new Dictionary<Behaviour, int>();
        static bool returnPressed;
        static int frame;

        /// <summary>
        /// Runs frames until Application.Quit or the end of the input. A frame that asked for a key
        /// with none down, or that leaves a button to click, waits: what was set since the last
        /// wait is printed, then a line is read. Then a number clicks that button; otherwise the
        /// line is a press of Return in the next frame.
        /// </summary>
        public static void Run(TextReader input, TextWriter output)
        {
            screen = output;
            quit = false;
            while (true)
            {
                bool built = Frame();
                if (quit)
                {
                    return;
                }
                List<Button> buttons = Walk(roots, true, true).Where(place => place.open)
                    .Select(place => place.gameObject.GetComponent<Button>()).Where(button => button != null && button.enabled).ToList();
                if (built || buttons.Count == 0 && (!keyAsked || returnDown))
                {
                    continue;
                }
                Print(buttons);
                int number = 0;
                do
                {
                    string line = input.ReadLine();
                    if (line == null)
                    {
                        return;
                    }
                    returnPressed = buttons.Count == 0;
                    int.TryParse(line, out number);
                }
                while (buttons.Count > 0 && (number < 1 || number > buttons.Count));
                if (buttons.Count > 0)
                {
                    buttons[number - 1].onClick.Invoke();
                }
            }
        }

        /// <summary>
        /// One frame: Awake of every new behaviour, then Start of each not yet started, then every
        /// Update, then the coroutines that may go on; at its end, what was destroyed goes and a
        /// scene that was asked for replaces the loaded one. Returns whether it built a scene, which
        /// is seen only once its first frame has run.
        /// </summary>
        public static bool Frame()
        {
            frame++;
            returnDown = returnPressed;
            returnPressed = false;
            keyAsked = false;
            List<MonoBehaviour> fresh;
            while ((fresh = behaviours.Where(b => !b.awoken && b.gameObject.activeInHierarchy).ToList()).Count > 0)
            {
                foreach (MonoBehaviour behaviour in fresh)
                {
                    behaviour.awoken = true;
                    Call(behaviour, "Awake");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours.ToList().Where(b => b.awoken && !b.started && Live(b)))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in behaviours.ToList().Where(b => b.started && Live(b)))
            {
                Call(behaviour, "Update");
            }
            for (bool moved = true; moved;)
            {
                moved = false;
                foreach (Coroutine coroutine in coroutines.ToList())
                {
                    Coroutine awaited = coroutine.routine.Current as Coroutine;
                    if (!coroutine.done && (awaited != null ? awaited.done : coroutine.resumeFrame <= frame))
                    {
                        Step(coroutine);
                        moved = true;
                    }
                }
            }
            foreach (Object gone in destroyQueue.ToList())
            {
                DestroyNow(gone);
            }
            destroyQueue.Clear();
            if (sceneToLoad != null)
            {
                foreach (GameObject root in roots.ToList())
                {
                    DestroyNow(root);
                }
                shown.Clear();
                string scene = sceneToLoad;
                sceneToLoad = null;
                SceneManager.scenes[scene]();
                return true;
            }
            return false;
        }

        /// <summary>
        /// The first component of type T in the loaded scene.
        /// </summary>
        public static T Find<T>()
        {
            return Walk(roots, true, true).SelectMany(place => place.gameObject.components.OfType<T>()).FirstOrDefault();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        // Runs the coroutine to its next yield; a yield of null resumes it in the next frame.
        static void Step(Coroutine coroutine)
        {
            if (coroutine.owner.destroyed || !coroutine.routine.MoveNext())
            {
                coroutine.done = true;
                coroutines.Remove(coroutine);
            }
            coroutine.resumeFrame = frame + 1;
        }

        internal static void DestroyNow(Object gone)
        {
            if (gone.destroyed)
            {
                return;
            }
            gone.destroyed = true;
            if (gone is GameObject gameObject)
            {
                foreach (Transform child in gameObject.transform)
                {
                    DestroyNow(child.gameObject);
                }
                gameObject.components.ForEach(component => component.destroyed = true);
                gameObject.transform.SetParent(null);
                roots.Remove(gameObject);
            }
            else if (gone is Component component)
            {
                component.gameObject.components.Remove(component);
            }
            behaviours.RemoveAll(behaviour => behaviour.destroyed);
        }

        static bool Live(MonoBehaviour behaviour)
        {
            return behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        static void Call(MonoBehaviour behaviour, string method)
        {
            behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
        }

        // Each object in the order of the hierarchy, with whether it can be seen (active, and no
        // CanvasGroup on it or above it at alpha 0) and clicked (active, and every CanvasGroup on
        // it or above it interactable and blocking raycasts).
        static IEnumerable<(GameObject gameObject, bool seen, bool open)> Walk(IEnumerable<GameObject> level, bool seen, bool open)
        {
            foreach (GameObject gameObject in level.ToList())
            {
                List<CanvasGroup> groups = gameObject.components.OfType<CanvasGroup>().ToList();
                bool itSeen = seen && gameObject.activeSelf && groups.All(group => group.alpha > 0);
                bool itOpen = open && gameObject.activeSelf && groups.All(group => group.interactable && group.blocksRaycasts);
                yield return (gameObject, itSeen, itOpen);
                foreach (var below in Walk(gameObject.transform.children.Select(child => child.gameObject), itSeen, itOpen))
                {
                    yield return below;
                }
            }
        }

        // A text as itself and an Image as [object name: sprite name], each once it was set again
        // or came into sight; a button's label only in the numbered list of buttons.
        static void Print(List<Button> buttons)
        {
            foreach (var place in Walk(roots, true, true))
            {
                bool onButton = false;
                for (Transform up = place.gameObject.transform; up != null; up = up.parent)
                {
                    onButton |= up.GetComponent<Button>() != null;
                }
                foreach (Behaviour part in place.gameObject.components.OfType<Behaviour>())
                {
                    string text = null;
                    if (part is TextMeshProUGUI label && !onButton && !string.IsNullOrEmpty(label.text))
                    {
                        text = label.text;
                    }
                    else if (part is Image image && image.color.a > 0)
                    {
                        text = "[" + place.gameObject.name + (image.sprite == null ? "" : ": " + image.sprite.name) + "]";
                    }
                    if (text == null || !place.seen || !part.enabled)
                    {
                        shown.Remove(part);
                    }
                    else if (!shown.TryGetValue(part, out int version) || version != part.version)
                    {
                        shown[part] = part.version;
                        screen.WriteLine(text);
                    }
                }
            }
            for (int i = 0; i < buttons.Count; i++)
            {
                screen.WriteLine((i + 1) + ". " + buttons[i].GetComponentInChildren<TextMeshProUGUI>().text);
            }
        }
    }
}
