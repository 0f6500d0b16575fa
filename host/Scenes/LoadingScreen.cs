using LorreNex.FinalSpike;
using UnityEngine;
using UnityEngine.UI;

namespace FinalSpike.Host.Scenes
{
    /// <summary>
    /// The loading screen: a progress bar and a fader.
    /// </summary>
    public static class LoadingScreen
    {
        public static void Build()
        {
            Transform canvas = Host.Build.UI("Canvas", null).AddComponent<Canvas>().transform;
            Image bar = Host.Build.Picture("LoadingBar", canvas, null, 0, -400);
            bar.fillAmount = 0f;
            Image fader = Host.Build.Picture("Fader", canvas);
            fader.color = new Color(0, 0, 0, 0);
            Host.Build.Obj("LoadScreenManager").AddComponent<LoadScreenManager>().With(m => { m.loadingBar = bar; m.fader = fader; });
        }
    }
}
