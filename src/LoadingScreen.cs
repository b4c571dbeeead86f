/*
 * Loads the scene whose build index was stored in the static SceneBuildIndex before this scene
 * started, filling a progress image while it loads.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
    public static int SceneBuildIndex;
    public Image progressbar;

    void Start()
    {
        StartCoroutine(LoadLevel(SceneBuildIndex));
    }

    IEnumerator LoadLevel(int buildIndex)
    {
        AsyncOperation async = SceneManager.LoadSceneAsync(buildIndex);

        while (!async.isDone)
        {
            if (progressbar != null && async != null)
            {
                // Dividing by 1.05 keeps the bar short of full; for example, progress 0.9 fills
                // 0.857.
                progressbar.fillAmount = async.progress / 1.05f;
            }

            yield return new WaitForEndOfFrame();
        }
    }

}
