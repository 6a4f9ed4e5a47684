/*
 * Opens pop-up windows on a canvas, tracks open windows in a bottom-to-top stack list, and fades a
 * full-screen loading image in and out. PopWindow places a new or reused instance on a canvas and
 * asks the window to open. AddOnStack and RemoveFromStack keep the stack, the shared blocker
 * overlay and the sibling order in step, and hide or reveal windows that sit under a full-screen
 * one. The open and close fades are tracked in two tweener fields so each fade runs only once at a
 * time. While a fade runs, a per-frame coroutine forces the time scale back to 1 if it drops,
 * because DOTween tweens follow the scaled time by default and would otherwise stall.
 */
using UnityEngine;
 using UnityEngine.UI;
 
 using System.Collections;
 using System.Collections.Generic;
 using System.Linq;
 
 using DG.Tweening;
 
 using ELRENOR;
 using ELRENOR.Core;

 using Object = UnityEngine.Object;

namespace ELRENOR
{
public static class PopupManager
{

    const float fadeDuration = 0.25f;

    public static bool	 applicationQuiting;

    static	PopupList		_popupList;

    /// <summary>
    /// Evaluates to "Parameters/PopupList", so the asset must sit at
    /// Resources/Parameters/PopupList. Static property initializers run before the static
    /// constructor body, so this is ready when the constructor reads popupList.
    /// </summary>
    public	static	string		popupListPath { get; }		= popupListFolder + "/PopupList";
    public	static	string		popupListFolder				{ get { return "Parameters"; }}
    /// <summary>
    /// Loads the asset once and caches it. If the asset is missing, the getter logs an error on
    /// every access and returns null.
    /// </summary>
    public	static PopupList	popupList 
    {
        get 
        {
            if (_popupList == null)
            {
                _popupList = Resources.Load<PopupList>(popupListPath);
                if (_popupList == null)
                {
                    Debug.LogError("Couldn't find popupList at " + popupListPath);
                }
            }

            return _popupList;
        }
    }

    static	List<PopupBaseWindow>  _stack;
    /// <summary>
    /// Bottom-to-top order: the last element is the top window, matching the SetAsLastSibling calls
    /// that keep the hierarchy order the same.
    /// </summary>
    public	static List<PopupBaseWindow>  stack
    {
        get
        {
            if (_stack == null) _stack = new List<PopupBaseWindow>();

            return _stack;
        }
        set
        {
            _stack = value;
        }
    }

    static PopupManagerSceneLoader	_popupSceneLoader;
    /// <summary>
    /// Creates a persistent host object the first time it is needed, and again if that object is
    /// destroyed.
    /// </summary>
    static PopupManagerSceneLoader	PopupSceneLoader
    {
        get
        {
            if (_popupSceneLoader == null)
            {
                var go = new GameObject("popupSceneLoader");
                _popupSceneLoader = go.AddComponent<PopupManagerSceneLoader>();
                Object.DontDestroyOnLoad(go);
            }

            return _popupSceneLoader;
        }
    }

    /// <summary>
    /// Runs on the first use of PopupManager and subscribes Clear to the level-clear event, so the
    /// stack is emptied when a level is cleared.
    /// </summary>
    static PopupManager()
    {
        if (popupList)
        {
            GameEventSystem.Events.onClearLevel.AddListener(OnClearLevel, popupList);
            GameEventSystem.Events.requestOpenLoadingScreen.AddListener(() => ShowLoadingScreen(), popupList);
            GameEventSystem.Events.requestOpenLoadingScreenImmediate.AddListener(() => ShowLoadingScreen(true), popupList);
            GameEventSystem.Events.requestCloseLoadingScreen.AddListener(HideLoadingScreen, popupList);
        }
        else
        {
            Debug.LogError("PopupManager has no popupList defined");
        }
    }

    private static void OnClearLevel()
    {
        PopupManager.Clear();
    }

    /// <summary>
    /// Turns false once applicationQuiting is set, after which stacking, reuse and instantiation
    /// are skipped.
    /// </summary>
    public static bool IsPlaying => !applicationQuiting;


    #region Windows

    public	static Canvas		FindMainCanvas()
    {
        return FindCanvasWithName("MainCanvas", searchByTag:true);
    }

    /// <summary>
    /// Tries the tag first, then the object name, then any Canvas in the scene, so it returns some
    /// canvas whenever one exists. Unity throws if the tag is not defined in the project.
    /// </summary>
    public	static Canvas	FindCanvasWithName(string name, bool searchByTag = false)
    {
        GameObject go = null;

        if (searchByTag) go = GameObject.FindGameObjectWithTag(name);

        if (go == null) go = GameObject.Find(name);

        Canvas canvas = null;

        if (go != null)
        {
            canvas = go.GetComponent<Canvas>();
            // Covers a named root that holds its Canvas on a child.
            if (canvas == null) canvas = go.GetComponentInChildren<Canvas>();
        }

        if (canvas == null) 
        {
            Debug.LogWarning("Failed to find canvas"+name);
            canvas = GameObject.FindObjectOfType<Canvas>();
        }


        return canvas;
    }

    static	GameObject _loadingCanvasGameObject;
    static	GameObject  LoadingCanvasGameObject
    {
        get
        {
            if (_loadingCanvasGameObject == null)
            {
                _loadingCanvasGameObject = GameObject.Find("LoadingCanvas");
                if (!_loadingCanvasGameObject)
                {
                    Debug.LogWarning("Failed to find Loading Canvas");
                }
            }
            return _loadingCanvasGameObject;
        }
    }
    static	Animator	_loadingAnimator;
    static	Animator	loadingAnimator
    {
        get
        {
            if (_loadingAnimator == null)
            {
                if (LoadingCanvasGameObject)
                {
                    _loadingAnimator = LoadingCanvasGameObject.GetComponent<Animator>();
                }
                else
                {
                    Debug.LogWarning("Failed to find Loading Canvas");
                }
            }
            return _loadingAnimator;
        }
    }


    static	UI_Blocker _blocker;
    /// <summary>
    /// Creates the overlay under the main canvas on first use. Unity's null check also treats a
    /// destroyed blocker as missing, so the overlay is built again after DestroyBlocker.
    /// </summary>
    static	UI_Blocker	GetBlocker()
    {
        if (!_blocker)
        {
            return _blocker = UI_Helper.PopUIPrefabWithAnchors(popupList.Blocker, FindMainCanvas().transform);
        }
        return _blocker;
    }
    public	static	void	SetBlockerSiblingIndex(int i)
    {
        if (_blocker)
        {
            _blocker.transform.SetSiblingIndex(i);
        }
    }

    /// <summary>
    /// Expects exactly one prefab of type T under Resources/Popups; finding none or several throws
    /// and lists the names found.
    /// </summary>
    public	static	T PopWindow <T>(bool strictTypeReuse = true) where T: PopupBaseWindow
    {
        var foundWindows = Resources.LoadAll<T>("Popups");

        if (foundWindows.Length == 0)
        {
            throw new System.Exception("No " + typeof(T).Name + " found in Resources/Popups");
        }

        if (foundWindows.Length > 1)
        {
            string error = "More than one popup of type " + typeof(T).Name + "found in Resources/Popups";
            foreach (var found in foundWindows)
            {
                error += "\n- " + found.name;
            }
            throw new System.Exception(error);
        }

        return PopWindow(foundWindows[0], strictTypeReuse);
    }

    public static	void PopWindowFromScenePath<T>(ScenePath scenePath, bool strictTypeReuse = false, Canvas wantedCanvas = null) where T: MonoBehaviour
    {
        PopupSceneLoader.PopFromScenePath<T>(scenePath);
    }

    /// <summary>
    /// Chooses a canvas, reuses or instantiates the window, moves it to the top sibling and copies
    /// the prefab's RectTransform onto it. A PopupBaseWindow is left inactive and opened through
    /// OpenThenEnableCanvasAtNextFrame; any other MonoBehaviour is simply activated.
    /// </summary>
    public	static	T		PopWindow <T>(T prefabPopup, bool strictTypeReuse = false, Canvas wantedCanvas = null, string renameTo = null) where T : MonoBehaviour
    {
        T	instance = default(T);

        Canvas parentCanvas = wantedCanvas ? wantedCanvas : FindMainCanvas();

        if (!parentCanvas) return default(T);

        var rT = prefabPopup.GetComponent<RectTransform>();

        var popupWindow = prefabPopup as PopupBaseWindow;
        if (popupWindow)
        {
            // A window can name another canvas. The name is looked up first as a child of the
            // chosen canvas, then anywhere in the scene.
            string parentCanvasName = popupWindow.OverrideParentCanvas();
            if (!string.IsNullOrEmpty(parentCanvasName))
            {
                var parentCanvasGO = parentCanvas.transform.Find(parentCanvasName);
                if (parentCanvasGO)
                {
                    parentCanvas = parentCanvasGO.GetComponentInChildren<Canvas>();
                }
                else
                {
                    parentCanvas = GameObject.Find(parentCanvasName).GetComponent<Canvas>();
                }
            }

            if (IsPlaying && popupWindow.IsReusable())
            {
                // With strictTypeReuse the search uses the prefab's runtime type rather than T.
                // Inactive children are included, so a hidden instance from an earlier open is
                // found and reused.
                instance = strictTypeReuse ? parentCanvas.gameObject.GetComponentInChildren(prefabPopup.GetType(), true) as T : parentCanvas.gameObject.GetComponentInChildren<T>(true);

                if (instance && instance.gameObject.activeSelf)
                {
                    Debug.LogWarning("Reusing an already active Popup (" + instance.name + ").", instance);
                }
            }

            if (IsPlaying && popupWindow.UsesLoadingScreen())
            {
                ShowLoadingScreen();
            }
        }

        if (!instance && IsPlaying)
        {
            instance = UI_Helper.PopUIPrefabWithAnchors(prefabPopup, parentCanvas.transform);
        }

        if (!instance) return default(T);

        if (!string.IsNullOrEmpty(renameTo))
        {
            instance.name = renameTo;
        }

        // Deactivating before repositioning keeps the window hidden until its own open sequence
        // enables it.
        var popup = instance as PopupBaseWindow;
        if (popup)
        {
            instance.gameObject.SetActive(false);
        }

        instance.gameObject.transform.SetAsLastSibling();
        UI_Helper.ApplyRectTransformOnGameObject(instance.gameObject, rT);

        if (popup)
        {
            popup.OpenThenEnableCanvasAtNextFrame();
        }
        else
        {
            instance.gameObject.SetActive(true);
        }

        return instance;
    }

    /// <summary>
    /// Moves every UnBlocable window to the end of the stack. The last element is never checked.
    /// Because i and count both drop after a move, the element that slid into slot i is checked
    /// next and moved windows are not scanned again. For example, [A(unblocable), B, C] becomes [B,
    /// C, A].
    /// </summary>
    public static void SetUnblocableWindowsOnTop()
    {
        int count = stack.Count - 1;
        for (int i = 0; i < count; i++)
        {
            var currWindow = stack[i];
            if (currWindow.UnBlocable)
            {
                stack.RemoveAt(i);
                stack.Add(currWindow);
                currWindow.transform.SetAsLastSibling();

                count--;
                i--;
            }
        }
    }

    /// <summary>
    /// The blocker is opened and recoloured for every window that uses it, even one already on the
    /// stack.
    /// </summary>
    public	static void AddOnStack(PopupBaseWindow newWindow)
    {
        if (!IsPlaying) return;
        
        if (newWindow.UsesBlocker())
        {
            GetBlocker();
            _blocker.Open();
            _blocker.SetColor(newWindow.BlockerColor());
        }

        // A window that is already stacked is moved to the top instead of being added twice, so
        // each window appears at most once.
        if (stack.Contains(newWindow))
        {
            PutOnTopOfStack(newWindow);
        }
        else
        {
            stack.Add(newWindow);
            newWindow.transform.SetAsLastSibling();
        }


        // Hides every other stacked window under a full-screen one; RemoveFromStack makes them
        // visible again.
        if (newWindow.IsFullScreen())
        {
            foreach (var window in stack)
            {
                if (window != newWindow) window.SetVisible(false);
            }
        }

    }

    /// <summary>
    /// Only the exact type matches, not subclasses. The search starts from the bottom of the stack
    /// and returns null if nothing matches.
    /// </summary>
    public	static T		GetFromStack<T>() where T : PopupBaseWindow
    {
        foreach (var item in stack)
        {
            if (item.GetType() == typeof(T))
            {
                return (T)item;
            }
        }
        return null;
    }

    static void PutOnTopOfStack(PopupBaseWindow window)
    {
        if (!stack.Contains(window)) return;

        stack.Remove(window);
        stack.Add(window);
        window.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Moves the blocker under the top remaining window that still needs it, makes covered
    /// windows visible again, and closes the blocker when no such window is found.
    /// </summary>
    public static void RemoveFromStack(PopupBaseWindow windowToRemove)
    {
        if (!IsPlaying) return;
        
        // Blocker windows never leave the stack through this path; RemoveFromStack repositions
        // them itself.
        if (windowToRemove.GetType().DerivesFrom(typeof(UI_Blocker))) return;

        if (stack.IndexOf(windowToRemove) != stack.Count - 1)
        {
            Debug.LogWarning("Removing window " + windowToRemove.name + " that is not on top of the stack");
        }

        string prettyStack = "Closing " + windowToRemove.name + "...\nStack:";
        for (int i = 0; i < stack.Count; i++)
        {
            prettyStack += "\n" + i + ":" + (stack[i].name) + " #" + stack[i].transform.GetSiblingIndex();
        }

        int? blockerIndex = null;
        if (_blocker)
        {
            int i = stack.Count;
            // Scans from the top down, passing over the removed window. A full-screen window
            // without a blocker ends the scan, so windows hidden under it cannot keep the blocker
            // open.
            while (--i >= 0)
            { 
                var window = stack[i];
                if (window != windowToRemove)
                {
                    if (window.UsesBlocker())
                    {
                        //if window is blocking the remover, move next to the window
                        int siblingIndex = Mathf.Max(0, window.transform.GetSiblingIndex());
                        {
                            //you are removing 2 elements
                            if (siblingIndex > _blocker.transform.GetSiblingIndex())
                            {
                                // Moving the blocker out from below shifts the target window down
                                // one place. For example, with the blocker at sibling 2 and the
                                // window at 5, the blocker is set to 4, ending directly beneath
                                // the window, which is now at 5.
                                siblingIndex -= 1;
                            }
                        }
                        _blocker.transform.SetSiblingIndex(siblingIndex);
                        // The window's index once the removed window and the blocker have left the stack.
                        blockerIndex = i - stack.Take(i).Count(w => w == windowToRemove || w == _blocker);
                        break;
                    }
                    else if (window.IsFullScreen())
                    {
                        break;
                    }
                }
                else
                {
                    prettyStack += "\nIndex to remove : ".InColor(Color.blue) + i;
                }
            }
        }

        prettyStack += "\nBlocker Index " + blockerIndex;


        //reactivate previous windows in stack if the removed window was fullscreen
        int windowIndex = stack.IndexOf(windowToRemove);
        // Walks down from the removed window and makes each one visible, stopping after the first
        // full-screen window so that windows under it stay hidden.
        while (--windowIndex >= 0)
        {
            var prev = stack[windowIndex];
            prev.SetVisible(true);
            if (prev.IsFullScreen())
            {
                //we dont wnat to reactivate lower full screen windows,
                break;
            }
        }

        stack.Remove(windowToRemove);
        // The blocker is taken out of the list here so that it can be put back at the index found
        // by the scan.
        if (_blocker != null) { stack.Remove(_blocker); }

        if (blockerIndex.HasValue)
        {
            int bIndex = blockerIndex.Value;

            Debug.Log(prettyStack);

            // If the scan index is now past the end of the shrunken list, the blocker is appended
            // instead.
            if (stack.InRange(bIndex))
            {
                stack.Insert(bIndex, _blocker);
            }
            else
            {
                stack.Add(_blocker);
            }
        }
        else
        {
            if (_blocker)
            {
                _blocker.Close();
            }
        }
    }

    #endregion // Windows

    #region Loading Screen

    /// <summary>
    /// Fades the loading image from clear to black over fadeDuration and raises loadingScreenOpened
    /// when the fade ends. With no Image, the event fires at once. The immediate parameter is not
    /// read.
    /// </summary>
    public	static void ShowLoadingScreen(bool immediate = false)
    {
        var canvas = LoadingCanvasGameObject.GetComponent<Canvas>();
        var image = canvas.GetComponent<Image>();

        if (image)
        {
            // A fade-in already running absorbs repeated calls, so the event fires once per fade.
            if (doOpenFade != null) return;

            canvas.enabled = true;

            image.color = Color.clear;

            StartWatchDog(image);

            doOpenFade = image.DOColor(Color.black, fadeDuration).OnComplete(() =>
            {
                GameEventSystem.Events.loadingScreenOpened.Invoke();
                doOpenFade = null;
                StopWatchDog(image);
            });
        }
        else
        {
            GameEventSystem.Events.loadingScreenOpened.Invoke();
        }

    }

    /// <summary>
    /// Mirrors ShowLoadingScreen: fades to clear, disables the canvas and raises
    /// loadingScreenClosed. Repeated calls during a fade-out are ignored.
    /// </summary>
    [CheatFunction(category: CheatCategory.Global)]
    public	static void HideLoadingScreen()
    {
        var canvas = LoadingCanvasGameObject.GetComponent<Canvas>();
        var image = canvas.GetComponent<Image>();

        if (image)
        {
            if (doCloseFade != null) return;

            if (doOpenFade != null)
            {
                Debug.LogWarning("Closing loading screen while opening");
                // Kill(true) completes the open tween first, which runs its OnComplete.
                // loadingScreenOpened still fires and the watchdog stops before the fade-out
                // starts its own watchdog.
                doOpenFade.Kill(true);
                doOpenFade = null;
            }

            StartWatchDog(image);

            doCloseFade = image.DOColor(Color.clear, fadeDuration).OnComplete(() =>
            {
                canvas.enabled = false;
                // Passes true to SetChildrenActive on the loading object and resets the colour, so
                // the next show starts from a clear image.
                ToggleLoadingThingy(true);
                image.color = Color.clear;

                doCloseFade = null;

                GameEventSystem.Events.loadingScreenClosed.Invoke();

                StopWatchDog(image);
            });
        }
        else
        {
            GameEventSystem.Events.loadingScreenClosed.Invoke();

        }
    }

    /// <summary>
    /// Stops every coroutine on the image, not only the watchdog.
    /// </summary>
    private static void StopWatchDog(MonoBehaviour mono)
    {
        mono.StopAllCoroutines();
    }

    private static Coroutine WatchDogCoroutine;

    /// <summary>
    /// Stopping first leaves at most one watchdog running on the image when fades overlap.
    /// </summary>
    private static void StartWatchDog(MonoBehaviour mono)
    {
        mono.StopAllCoroutines();
        mono.StartCoroutine(WatchDeltaTimeDog());
    }

    static IEnumerator WatchDeltaTimeDog()
    {
        while (true)
        {
            // Runs every frame until stopped; any time scale under 0.1 is forced to 1 so the
            // scaled-time tween can finish.
            if (Time.timeScale < 0.1)
            {
                Debug.LogWarning("Time scale was 0, fixing it to unlock the loading");
                TimeScale.Force(1.0f);
            }
            yield return null;
        }
    }

    public	static void	ToggleLoadingThingy(bool active)
    {
        LoadingCanvasGameObject.SetChildrenActive(active);
    }

    #endregion // Loading Screen

    #region Tween Loading Screen

    /// <summary>
    /// Null while no fade is running; the OnComplete callbacks reset them, and the show and hide
    /// guards read them.
    /// </summary>
    static Tweener doOpenFade;
    static Tweener doCloseFade;

    #endregion // Tween Loading Screen


    /// <summary>
    /// Destroys the non-reusable stacked windows, except the blocker, and then the blocker itself.
    /// Reusable windows stay in the scene for PopWindow to find again, but all are dropped from the
    /// stack.
    /// </summary>
    public static void Clear()
    {
        for (int i = 0; i < PopupManager.stack.Count; i++)
        {
            if (PopupManager.stack[i] != _blocker && !PopupManager.stack[i].IsReusable())
            {
                Object.Destroy(PopupManager.stack[i].gameObject);
            }
        }
        DestroyBlocker();
        PopupManager.stack.Clear();
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so _blocker is dropped at once and
    /// GetBlocker creates a new one rather than reopening the dying one.
    /// </summary>
    public static void DestroyBlocker()
    {
        if (!_blocker) return;

        GameObject.Destroy(_blocker.gameObject);
        _blocker = null;
    }
}
}
