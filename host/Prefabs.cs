using LorreNex.FinalSpike;
using UnityEngine;

namespace FinalSpike.Host
{
    /// <summary>
    /// The prefabs, built in code and registered under the paths the scripts load.
    /// </summary>
    public static class Prefabs
    {
        public static void Register()
        {
            Resources.RegisterPrefab("Prefabs/OneShotAudio", () =>
            {
                GameObject go = Build.Obj("OneShotAudio");
                go.AddComponent<AudioSource>();
                go.AddComponent<OneShotAudioScript>();
                return go;
            });
            Resources.RegisterPrefab("Prefabs/UIElements/SelectBox", SelectBox);
            Resources.RegisterPrefab("Prefabs/UIElements/P1CharaSelectArrow", () => Arrow("P1CharaSelectArrow"));
            Resources.RegisterPrefab("Prefabs/UIElements/P2CharaSelectArrow", () => Arrow("P2CharaSelectArrow"));
        }

        static GameObject SelectBox()
        {
            GameObject box = Build.Obj("SelectBox");
            box.layer = 5;
            box.AddComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            box.AddComponent<BoxCollider>().size = new Vector3(3, 3, 1);
            box.AddComponent<SelectBoxScript>();
            Build.Obj("BoxBack", box.transform).AddComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            Build.Obj("BoxMid", box.transform).AddComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            Build.Obj("Outline", box.transform).AddComponent<cakeslice.Outline>().enabled = false;
            return box;
        }

        static GameObject Arrow(string name)
        {
            GameObject arrow = Build.Obj(name);
            Build.Obj("Cursor", arrow.transform).AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Images/Select Screen/UI/Cursor");
            GameObject label = Build.UI("Canvas", arrow.transform, 0, 2);
            Build.Label("Label", label.transform, "");
            arrow.AddComponent<SelectArrowScript>().With(a => { a.arrowLabel = label; a.uiLayer = 1 << 5; });
            return arrow;
        }
    }
}
