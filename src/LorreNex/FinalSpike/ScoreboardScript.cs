/*
 * Shows one team's score on a board and can blink it. Start assigns the team from the half of the
 * main camera's view that the board sits in: left of centre is team 0, otherwise team 1. Update
 * copies the GameManager score every frame.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace LorreNex.FinalSpike{
    public class ScoreboardScript : MonoBehaviour{
        int teamID;
        Text scoreText;
        private void Start() {
            DG.Tweening.DOTween.Init();
            if(Camera.main.WorldToViewportPoint(this.transform.position).x < .5f)
                teamID = 0;
            else
                teamID = 1;

            scoreText = GetComponentInChildren<Canvas>().GetComponentInChildren<Text>();
        }
        private void Update() {
            switch (teamID) {
                case (0):
                    scoreText.text = GameManager.P1TeamScore.ToString();
                    break;
                case (1):
                    scoreText.text = GameManager.P2TeamScore.ToString();
                    break;
            }
        }
        public void BlinkScore() {
            // Six loops of hide, wait 0.25 s, show, wait 0.25 s give about 3 s of blinking.
            var s = DOTween.Sequence();
            s.SetLoops(6);
            s.Append(scoreText.DOFade(0, 0));
            s.AppendInterval(0.25f);
            s.Append(scoreText.DOFade(1, 0));
            s.AppendInterval(0.25f);
        }

       public int TeamID { get => teamID;}
  }
}
