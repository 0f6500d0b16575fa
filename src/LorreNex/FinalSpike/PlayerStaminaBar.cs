using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace LorreNex.FinalSpike
{
    /// <summary>
    /// Fills the bar to the player's fatigue and recolours it by band: below 0.5 green with no
    /// text, 0.5 to 0.75 yellow with "!", 0.75 and up red with "!!" and a looping punch.
    /// </summary>
    public class PlayerStaminaBar : MonoBehaviour
    {
        private Image barImage;
        private PlayerInput_State playerStateRef;
        /// <summary>
        /// Tracks the current band so colour and text tweens start once per band change, not every
        /// frame. It starts at 0, so the green branch first runs only after the bar has left the
        /// green band. Hiding sets it to -1, so the bar's band is applied afresh when it shows again.
        /// </summary>
        private int fatigueLevel;
        public bool staminaBarVisible;
        private Vector3 defaultScale;

        private void Start()
        {
            DOTween.Init();
            GetComponentInChildren<Text>().DOText(string.Empty, 0);
            barImage = transform.Find("Stamina").GetComponent<Image>();
            playerStateRef = transform.parent.GetComponentInParent<PlayerInput_State>();
            defaultScale = transform.localScale;
        }

        private void Update()
        {
            // The bands read fillAmount, which trails fatigue by this 0.1 s tween, so the colour
            // follows the bar as drawn.
            barImage.DOFillAmount(playerStateRef.NormalizedFatigue, 0.1f);
        }

        private void LateUpdate()
        {
            if (staminaBarVisible)
            {
                //if stamina amount is between 0.0 to 0.49, get green
                if (barImage.fillAmount < 0.5f && fatigueLevel != 0)
                {
                    fatigueLevel = 0;
                    barImage.DOColor(Color.green, 0.5f);
                    GetComponentInChildren<Text>().DOText(string.Empty, 0);
                }
                //if stamina amount is between 0.5 to 0.74, get yellow
                if (barImage.fillAmount >= 0.5f && barImage.fillAmount < 0.75f && fatigueLevel != 1)
                {
                    if (fatigueLevel == 2)
                    {
                        // Leaving red must stop the endless punch tween and restore the scale it
                        // was moving.
                        DOTween.Kill(transform);
                        transform.localScale = defaultScale;
                    }
                    fatigueLevel = 1;
                    barImage.DOColor(Color.yellow, 0.5f);
                    GetComponentInChildren<Text>().DOFade(1, 0.5f);
                    GetComponentInChildren<Text>().DOText("!", 0);
                }
                //if stamina amount is between 0.75 to 1, get red
                if (barImage.fillAmount >= 0.75f && fatigueLevel != 2)
                {
                    fatigueLevel = 2;
                    barImage.DOColor(Color.red, 0.5f);
                    GetComponentInChildren<Text>().DOText("!!", 0);
                    // SetLoops(-1) repeats until the tween is killed.
                    transform.DOPunchScale(defaultScale * 1.01f, 2, 2, 0.25f).SetLoops(-1);
                }
            }
        }

        public void ShowStaminaBar()
        {
            GetComponent<CanvasGroup>().DOFade(1, 0.25f);
            transform.Find("StaminaFrame").GetComponent<Image>().color = playerStateRef.DefaultColor;
            staminaBarVisible = true;
        }

        public void HideStaminaBar()
        {
            // Killed before the scale is reset, so a running punch cannot overwrite defaultScale.
            DOTween.Kill(transform);
            transform.localScale = defaultScale;
            GetComponentInChildren<Text>().DOText(string.Empty, 0);
            GetComponent<CanvasGroup>().DOFade(0, 0.25f);
            staminaBarVisible = false;
            fatigueLevel = -1;
        }
    }
}
