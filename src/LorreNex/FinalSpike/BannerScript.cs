using UnityEngine;
using UnityEngine.UI;

namespace LorreNex.FinalSpike
{
    /// <summary>
    /// A banner whose Text shows inputStrings in turn while it is started. startPosOffset is where a
    /// screen parks it before sliding it in.
    /// </summary>
    public class BannerScript : MonoBehaviour
    {
        public string[] inputStrings;
        public Vector3 startPosOffset;
        public float stringDuration = 2f;

        private int currentString;

        public void StartBanner()
        {
            CancelInvoke("ShowNextString");
            InvokeRepeating("ShowNextString", 0f, stringDuration);
        }

        public void StartBanner(string[] newStrings)
        {
            inputStrings = newStrings;
            StartBanner();
        }

        public void StopBanner()
        {
            CancelInvoke("ShowNextString");
        }

        public void ReInitialize()
        {
            StopBanner();
            currentString = 0;
            GetComponentInChildren<Text>().text = string.Empty;
        }

        private void ShowNextString()
        {
            if (inputStrings == null || inputStrings.Length == 0)
                return;
            GetComponentInChildren<Text>().text = inputStrings[currentString % inputStrings.Length];
            currentString = (currentString + 1) % inputStrings.Length;
        }
    }
}
