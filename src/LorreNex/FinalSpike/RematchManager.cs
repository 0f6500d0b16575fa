/*
 * Runs one player's end-of-game choice by rewriting the option texts. Init stores the original
 * labels and resets to option 0, unlocked, and Update does nothing until Init has run once. Each
 * frame, Update reads that player's raw vertical axis and buttons, and CurrentOption and
 * isSelected expose the result.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace LorreNex.FinalSpike
{
    /// <summary>
    /// One player's game-end menu: 0 Rematch, 1 Character Select, 2 Title. While unlocked the player's
    /// vertical input moves the choice (wrapping), Submit locks it and Cancel unlocks it.
    /// </summary>
    public class RematchManager : MonoBehaviour
    {
        public int playerID;
        public bool isSelected;
        public Text[] optionTexts;

        private int currentOption;
        private float lastVertical;
        private string[] optionLabels;

        public int CurrentOption { get { return currentOption; } }

        public void Init()
        {
            // The labels are captured only on the first Init; later calls reuse them, because by
            // then the texts already carry markers.
            if (optionLabels == null)
            {
                optionLabels = new string[optionTexts.Length];
                for (int i = 0; i < optionTexts.Length; i++)
                    optionLabels[i] = optionTexts[i].text;
            }
            currentOption = 0;
            isSelected = false;
            MarkOption();
        }

        void Update()
        {
            if (optionLabels == null)
                return;

            Player player = ReInput.players.GetPlayer(playerID);
            float vertical = player.GetAxisRaw("UIVertical");

            if (!isSelected)
            {
                // Up goes to the option above, so a positive axis lowers the index.
                if (vertical != 0 && lastVertical == 0)
                {
                    // With three options, pushing up from 0 gives (0 - 1 + 3) % 3 = 2, so the
                    // cursor wraps to the last option; adding the length keeps the value from
                    // going negative.
                    currentOption = (currentOption + (vertical > 0 ? -1 : 1) + optionTexts.Length) % optionTexts.Length;
                    AudioManager.instance.PlaySFX("CursorMove");
                    MarkOption();
                }
                if (player.GetButtonDown("UISubmit"))
                {
                    isSelected = true;
                    AudioManager.instance.PlaySFX("CharaSelect");
                    MarkOption();
                }
            }
            else if (player.GetButtonDown("UICancel"))
            {
                isSelected = false;
                AudioManager.instance.PlaySFX("Cancel");
                MarkOption();
            }

            // This is saved every frame, so holding the stick moves the cursor only once until the
            // axis returns to 0.
            lastVertical = vertical;
        }

        private void MarkOption()
        {
            for (int i = 0; i < optionTexts.Length; i++)
                optionTexts[i].text = (i == currentOption ? (isSelected ? "[OK] " : "> ") : "") + optionLabels[i];
        }
    }
}
