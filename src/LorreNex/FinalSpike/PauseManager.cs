/*
 * Polls controller input every frame to pause and resume a match. While paused it watches only the
 * player who paused; otherwise it looks for any player's Start, and only in PLAY. The static
 * IsPaused flag and instance are the state other code can read, and Awake resets both and hides
 * the menu, so pauseMenu must be assigned before Awake runs. StartPause and StopPause undo each
 * other step by step: time scale, music, snapshot, menu, selection and the UI map.
 */
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LorreNex.FinalSpike
{
    /// <summary>
    /// During play a player's Start pauses the match: time stands still, the music pauses under the
    /// pause snapshot, and the pause menu opens for that player. Start again, Cancel or Resume ends it.
    /// </summary>
    public class PauseManager : MonoBehaviour
    {
        public static PauseManager instance;
        public static bool IsPaused;

        public GameObject pauseMenu;

        private Player pausingPlayer;

        void Awake()
        {
            instance = this;
            IsPaused = false;
            pauseMenu.SetActive(false);
        }

        void Update()
        {
            // Update still runs at time scale 0, which is why the pause can be ended from here.
            if (IsPaused)
            {
                if (pausingPlayer.GetButtonDown("Start") || pausingPlayer.GetButtonDown("UICancel"))
                    StopPause();
                return;
            }

            if (GameManager.Instance.CurrentGameState != GameStates.PLAY)
                return;

            foreach (Player player in ReInput.players.Players)
            {
                if (player.GetButtonDown("Start"))
                {
                    StartPause(player);
                    // The first player found pressing Start is the one who pauses; the break stops
                    // a second press in the same frame from taking over.
                    break;
                }
            }
        }

        private void StartPause(Player player)
        {
            IsPaused = true;
            pausingPlayer = player;
            Time.timeScale = 0f;
            AudioManager.PauseMusic();
            AudioManager.instance.ApplyPauseSnapshot();
            pauseMenu.SetActive(true);
            player.controllers.maps.SetMapsEnabled(true, "UI");
            EventSystem.current.SetSelectedGameObject(pauseMenu.GetComponentInChildren<Button>().gameObject);
        }

        public void StopPause()
        {
            if (!IsPaused)
                return;

            IsPaused = false;
            Time.timeScale = 1f;
            AudioManager.UnpauseMusic();
            AudioManager.instance.ApplyNormalSnapshot();
            pauseMenu.SetActive(false);
            EventSystem.current.SetSelectedGameObject(null);
            pausingPlayer.controllers.maps.SetMapsEnabled(false, "UI");
        }
    }
}
