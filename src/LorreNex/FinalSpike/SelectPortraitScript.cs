/*
 * Shows one player's portrait panel on the select screen: the public fields are written from
 * outside (the select arrow sets them while hovering a box), and Update copies them onto the Image
 * and Text parts each frame while the screen is in CHARASELECT. Initialize finds those parts and
 * turns on the bars canvas, which Start looks up and hides, so nothing is drawn until Initialize
 * has run.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorreNex.FinalSpike
{
    public class SelectPortraitScript : MonoBehaviour
    {
        private Image portraitBack;
        private Image portraitImage;
        private Image portraitFrame;
        private Text infoText;
        private bool initialized;
        private GameObject barsCanvas;

        public Sprite currentCharImage;
        public string currentCharaName;
        public string currentInfoText;
        public Color32 currentPortColor;


        private void Start()
        {
            barsCanvas = transform.Find("Info").Find("BarsCanvas").gameObject;
            barsCanvas.SetActive(false);
        }

        public void Initialize(int id)
        {
            portraitBack = transform.Find("Portrait").Find("Back").GetComponent<Image>();
            // Image and Frame are siblings of Back under the Portrait child.
            portraitImage = portraitBack.transform.parent.Find("PortraitImage").GetComponent<Image>();
            portraitFrame = portraitBack.transform.parent.Find("Frame").GetComponent<Image>();
            infoText = transform.Find("Info").GetComponentInChildren<Text>();
            barsCanvas.SetActive(true);
            initialized = true;
        }

        private void Update()
        {
            // Before Initialize the Image and Text references are unset, so nothing is copied.
            if (initialized)
            {
                switch (SelectScreenManager.CurrentState)
                {
                    case SelectScreenStates.CHARASELECT:
                        portraitImage.sprite = currentCharImage;
                        // The portrait and its frame take the same tint, the hovered box's current
                        // selection colour.
                        portraitImage.color = currentPortColor;
                        portraitFrame.color = currentPortColor;
                        infoText.text = currentInfoText;
                        break;
                    // In any other state the panel keeps whatever it last showed.
                    default:
                        break;
                }
            }
        }
    }
}
