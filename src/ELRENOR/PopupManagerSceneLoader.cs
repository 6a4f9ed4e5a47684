/*
 * PopupManager's persistent helper for popups kept in a scene of their own: it loads the scene over the current ones
 * and opens the popup of type T found in it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ELRENOR
{
    public class PopupManagerSceneLoader : MonoBehaviour
    {
        public void PopFromScenePath<T>(ScenePath scenePath) where T : MonoBehaviour
        {
            StartCoroutine(LoadAndOpen<T>(scenePath));
        }

        IEnumerator LoadAndOpen<T>(ScenePath scenePath) where T : MonoBehaviour
        {
            yield return SceneManager.LoadSceneAsync(scenePath.SceneName, LoadSceneMode.Additive);
            T popup = FindObjectOfType<T>(true);
            if (popup is PopupBaseWindow window)
            {
                window.OpenThenEnableCanvasAtNextFrame();
            }
            else if (popup)
            {
                popup.gameObject.SetActive(true);
            }
            else
            {
                Debug.LogError("No " + typeof(T).Name + " in scene " + scenePath.SceneName);
            }
        }
    }
}
