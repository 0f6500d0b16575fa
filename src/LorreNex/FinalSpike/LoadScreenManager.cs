/*
 * Loading scene that moves on to the scene named in the static sceneToLoad, which has to be set
 * before this scene starts. The coroutine waits one second, then loads the target asynchronously
 * with activation held back and mirrors progress on loadingBar. Once loading reaches 0.9, it fades
 * the fader in and only then lets the new scene activate.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LorreNex.FinalSpike
{
    public class LoadScreenManager : MonoBehaviour
    {
        //singleton
        public static LoadScreenManager Instance;
        
        void Start()
        {
            Instance = this;
            StartCoroutine(LoadingSceneRealProgress(sceneToLoad));
            DOTween.Init();
        }
        
        public static string prevScene;
        public static string sceneToLoad;
        private AsyncOperation sceneAO;
        public Image loadingBar;
        public Image fader;
        private Sequence fadeSequence;

        void Update()
        {
        }

        IEnumerator LoadingSceneRealProgress(string sceneName)
        {
            yield return new WaitForSeconds(1f);
            sceneAO = SceneManager.LoadSceneAsync(sceneName);
            // With activation held back, Unity stops progress at 0.9, so the bar never fills past
            // that and isDone stays false until the fade completes.
            sceneAO.allowSceneActivation = false;

            while (!sceneAO.isDone)
            {
                loadingBar.fillAmount = sceneAO.progress;
                if (sceneAO.progress >= 0.9f)
                {
                    if (fader.color.a == 0)
                    {
                        fadeSequence = DOTween.Sequence();
                        fadeSequence.Append(fader.DOFade(1, 0.5f));
                        fadeSequence.AppendInterval(0.5f);
                        fadeSequence.OnComplete(() => {sceneAO.allowSceneActivation = true;});
                    }
                }
                Debug.Log(sceneAO.progress);
                yield return null;
            }
            
        }


    }
}
