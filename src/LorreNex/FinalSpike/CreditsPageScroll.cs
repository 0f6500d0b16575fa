/*
 * Scrolls the credits panel upward with DOTween and switches the title screen back to its main
 * menu when the scroll ends. Awake records the static Instance and the start position.
 * StartCredits and ResetCredits both rely on them, and ResetCredits kills the tween and restores
 * that position.
 */
using UnityEngine;
using DG.Tweening;

namespace LorreNex.FinalSpike {
    public class CreditsPageScroll : MonoBehaviour {

    #region Fields

        private static float creditsSpeed = 30f;
        private static CreditsPageScroll Instance;
        public static Vector3 creditsStartPos;
        public ButtonPromptScript backPrompt;

    #endregion Fields
        #region Methods

        void Awake() {
            Instance = this;
            DOTween.Init();
            creditsStartPos = transform.localPosition;
        }

        void Update() {
        }

        public static void StartCredits() {
            // The target y is fixed and the duration is creditsSpeed seconds, so the scroll speed
            // in units per second depends on the start position.
            Instance.transform.DOLocalMoveY(3350f, creditsSpeed).SetEase(Ease.Linear).OnComplete(delegate () {
                TitleScreenManager.Instance.MenuSwitch(TitleScreenManager.Instance.mainMenu);
            });
        }

        public static void ResetCredits() {
            DOTween.Kill(Instance.transform);
             Instance.transform.localPosition = creditsStartPos;
        }
        #endregion Methods

    }
}
