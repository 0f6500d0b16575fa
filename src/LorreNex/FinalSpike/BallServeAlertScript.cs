using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace LorreNex.FinalSpike
{
    /// <summary>
    /// Shows a three-second countdown above the serving side, then spawns the ball there.
    /// </summary>
    public class BallServeAlertScript : MonoBehaviour
    {
        //References
        public static BallServeAlertScript instance;

        private Text countdown;

        //Timer
        private float timer;
        private bool isCountingDown;

        //Relevant to which side the ball will spawn on
        private int nextSide;

        private void Awake()
        {
            //Init DoTween
            DOTween.Init();

            instance = this;
            countdown = transform.Find("Countdown").GetComponent<Text>();
        }

        // Start is called before the first frame update
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {
            //Only run the countdown while the game hasn't ended
            if (GameManager.Instance.CurrentGameState != GameStates.GAMEEND)
            {
                    //Do this part if countdown is active
                    if (timer > 0)
                    {
                        //Count down, visualized
                        timer -= Time.deltaTime;

                        // The displayed number is the ceiling of the timer: with 2.4 seconds left
                        // it shows 3, and just above zero it shows 1.
                        countdown.text = Mathf.FloorToInt(timer + 1).ToString() + "";
                    }
                    else
                    {
                        //Erase it once the countdown has run out
                        if (timer <= 0f)
                        {
                            countdown.text = string.Empty;
                        }

                        //True when the countdown is finished
                        if (isCountingDown)
                        {
                            // Clearing the flag first means the fade and SpawnBall run once per
                            // alert.
                            isCountingDown = false;
                            AudioManager.instance.PlaySFX("CharaSelect");
                            GetComponent<CanvasGroup>().DOFade(0, 0.5f).OnComplete(() =>
                            {
                                // The ball spawns only after the half-second fade-out.
                                GameManager.Instance.SpawnBall(nextSide);
                            });
                        }
                    }
            }
        }

        /// <summary>
        /// side must be 0 or 1. Any other value leaves the alert where it was but still spawns on
        /// that side.
        /// </summary>
        public void StartAlert(int side)
        {
            //Play audio thrice!
            Invoke("AlertSound", 0f);
            Invoke("AlertSound", 1f);
            Invoke("AlertSound", 2f);

            timer = 3f;
            isCountingDown = true;

            //Visual prep
            nextSide = side;
            GetComponent<CanvasGroup>().DOFade(1f, 0f);

            switch (side)
            {
                case 0:
                    transform.position = GameManager.Instance.P1SpawnPoint.transform.position + Vector3.down;
                    break;

                case 1:
                    transform.position = GameManager.Instance.P2SpawnPoint.transform.position + Vector3.down;
                    break;
            }

            //Match the scale of the main text to their effect
            countdown.transform.localScale = transform.localScale;

            //Weird effect to make this sucker stand out more
            transform.DOMove(new Vector3(transform.position.x, transform.position.y - 1f*transform.localScale.y, transform.position.z), 0.5f).SetLoops(6, LoopType.Yoyo);
        }

        private void AlertSound()
        {
            AudioManager.instance.PlaySFX("CursorMove");
        }
    }
}
