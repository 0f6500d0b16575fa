using LorreNex.FinalSpike;
using UnityEngine;
using UnityEngine.UI;

namespace FinalSpike.Host.Scenes
{
    /// <summary>
    /// The character and stage select screen: portraits with stat bars, the banner, the grid's parent,
    /// the stage panel, the return prompt and the control prompts.
    /// </summary>
    public static class SelectScreen
    {
        static readonly string[] stats = { "Mass", "MoveSpeed", "JumpHeight", "SlideSpeed", "StaminaRegen", "StunReduction", "SpikePower" };

        public static void Build()
        {
            Project.Common("SelectTheme", "Rewired Event System");
            SelectScreenManager manager = null;

            GameObject camera = Host.Build.Obj("Main Camera", null, 0, 0, -10);
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>().orthographicSize = 15f;
            camera.AddComponent<cakeslice.OutlineEffect>().With(o => { o.lineColor0 = new Color(1f, 0.2f, 0.2f); o.lineColor1 = new Color(0.2f, 0.4f, 1f); });

            Transform canvas = Host.Build.UI("Canvas", null).AddComponent<Canvas>().transform;
            Shared.ControllerButtons(canvas);
            Portrait("P1Portrait", canvas, -700);
            Portrait("P2Portrait", canvas, 700);

            GameObject banner = Host.Build.Picture("CharaSelectBanner", canvas, null, 0, 450).gameObject;
            banner.AddComponent<CanvasGroup>();
            Host.Build.Label("BannerText", banner.transform, "");
            banner.AddComponent<BannerScript>().With(b => { b.inputStrings = new[] { "CHARACTER SELECT", "CHOOSE YOUR PLAYER" }; b.startPosOffset = new Vector3(0, 300, 0); });

            Controls("P1Controls", canvas, -700, 0);
            Controls("P2Controls", canvas, 700, 1);

            GameObject stagePanel = Host.Build.Group("StageSelect", canvas, 1, 0, 0).gameObject;
            Host.Build.Label("DisplayName", stagePanel.transform, "", 0, 250);
            Host.Build.Picture("PreviewImage", stagePanel.transform);
            Host.Build.Picture("ImageFlash", stagePanel.transform).color = new Color(1, 1, 1, 0);
            Host.Build.Picture("LeftArrow", stagePanel.transform, null, -500, 0);
            Host.Build.Picture("RightArrow", stagePanel.transform, null, 500, 0);
            Image chooserBack = Host.Build.Picture("SelectingPlayerBack", stagePanel.transform, null, 0, 350);
            Host.Build.Label("SelectingPlayer", chooserBack.transform, "");
            GameObject stageBanner = Host.Build.UI("StageBanner", stagePanel.transform, 0, -300);
            Host.Build.Label("BannerText", stageBanner.transform, "");
            stageBanner.AddComponent<BannerScript>().inputStrings = new[] { "STAGE SELECT", "HOLD UP FOR A RANDOM STAGE" };
            stagePanel.AddComponent<StageSelectManager>();

            GameObject prompt = Host.Build.UI("Return Prompt", canvas);
            Host.Build.Picture("CancelerBack", prompt.transform, null, 0, 100);
            Host.Build.Label("CancelerPlayer", prompt.transform, "", -200, 100);
            Host.Build.Label("Question", prompt.transform, "RETURN TO THE TITLE?", 0, 100);
            Host.Build.Button("YesBtn", prompt.transform, "YES", -150, 0, () => manager.LoadLevel("Title"));
            Host.Build.Button("NoBtn", prompt.transform, "NO", 150, 0, () => manager.ToggleReturnToMainPrompt(0));

            GameObject fader = Host.Build.Picture("Fader", canvas).gameObject;
            fader.GetComponent<Image>().color = Color.black;
            fader.AddComponent<CanvasGroup>().alpha = 0f;

            manager = Host.Build.Obj("CharaGrid", null, -6, 2, 0).AddComponent<SelectScreenManager>().With(m => { m.xOffset = 4; m.yOffset = 4; });
        }

        static void Portrait(string name, Transform canvas, float x)
        {
            GameObject portrait = Host.Build.UI(name, canvas, x, 0);
            Transform frame = Host.Build.UI("Portrait", portrait.transform, 0, 200).transform;
            Host.Build.Picture("Back", frame);
            Host.Build.Picture("PortraitImage", frame);
            Host.Build.Picture("Frame", frame);
            Transform info = Host.Build.UI("Info", portrait.transform, 0, -150).transform;
            Host.Build.Label("InfoText", info, "");
            Transform bars = Host.Build.UI("BarsCanvas", info, 0, -100).transform;
            for (int i = 0; i < stats.Length; i++)
            {
                Transform row = Host.Build.UI(stats[i] + "Row", bars, 0, -40 * i).transform;
                Host.Build.Label("Label", row, "");
                Transform holder = Host.Build.UI("Bar", row, 100, 0).transform;
                Host.Build.Label("Level", holder, "");
                Host.Build.Picture(stats[i], holder).gameObject.AddComponent<StatBarScript>();
            }
            portrait.AddComponent<SelectPortraitScript>();
        }

        static void Controls(string name, Transform canvas, float x, int player)
        {
            Transform group = Host.Build.Group(name, canvas, 0, x, -450).transform;
            Shared.Prompt(name + "Move", group, -150, 0, "UIHorizontal").playerID = player;
            Shared.Prompt(name + "Submit", group, 0, 0, "UISubmit").playerID = player;
            Shared.Prompt(name + "Cancel", group, 150, 0, "UICancel").playerID = player;
        }
    }
}
