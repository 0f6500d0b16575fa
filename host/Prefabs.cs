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
            Resources.RegisterPrefab("Prefabs/Characters/Blank_Raycast", Player);
            Resources.RegisterPrefab("Prefabs/Game Objects/Volleyball_Raycast", Ball);
            Resources.RegisterPrefab("Prefabs/Game Objects/BallShadow", () => Sprite("BallShadow"));
            Resources.RegisterPrefab("Prefabs/Game Objects/VolleyballFlames", () => { GameObject go = Sprite("VolleyballFlames"); go.AddComponent<FlamesScript>(); return go; });
            Resources.RegisterPrefab("Prefabs/Game Objects/SpikeParticles", () => Particles("SpikeParticles"));
            Resources.RegisterPrefab("Prefabs/Game Objects/SlideParticles", () => Particles("SlideParticles"));
            Resources.RegisterPrefab("Prefabs/Game Objects/SandParticles", () => { GameObject go = Particles("SandParticles"); go.AddComponent<SandParticleScript>(); return go; });
            Resources.RegisterPrefab("Prefabs/Game Objects/Cloud", () =>
            {
                GameObject go = Sprite("Cloud");
                go.AddComponent<Rigidbody2D>();
                go.AddComponent<CloudScript>();
                return go;
            });
            Resources.RegisterPrefab("Prefabs/Game Objects/WaterReflection", () => Sprite("WaterReflection"));
            Resources.RegisterPrefab("Prefabs/Game Objects/WaveRipple", () =>
            {
                GameObject go = Sprite("WaveRipple");
                go.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
                go.GetComponent<SpriteRenderer>().sortingOrder = 5;
                go.AddComponent<WaveRippleAnimation>().vertOffset = 0.3f;
                return go;
            });
            Resources.RegisterPrefab("Prefabs/UIElements/DynamicText", () =>
            {
                GameObject go = Build.UI("DynamicText", null);
                go.AddComponent<CanvasGroup>().alpha = 0f;
                GameObject back = Build.Label("BGText", go.transform, "").gameObject;
                Build.Label("Text", back.transform, "");
                go.AddComponent<DynamicTextScript>().font = Resources.Load<Font>("Fonts/GameFont");
                return go;
            });
        }

        static GameObject Sprite(string name)
        {
            GameObject go = Build.Obj(name);
            go.AddComponent<SpriteRenderer>();
            return go;
        }

        static GameObject Particles(string name)
        {
            GameObject go = Build.Obj(name);
            go.AddComponent<ParticleSystem>().duration = 0.5f;
            return go;
        }

        // A character: 2 x 3 box whose bottom is 1.5 below its position, its sprite, the spiking hand
        // and the stamina bar.
        static GameObject Player()
        {
            GameObject player = Build.Obj("Blank_Raycast");
            player.layer = 13;
            player.AddComponent<BoxCollider2D>().size = new Vector2(2, 3);
            player.AddComponent<RaycastController>();
            player.AddComponent<PlayerController2D>();
            player.AddComponent<PlayerPhysicsObject>();
            player.AddComponent<PlayerInput_State>();
            player.AddComponent<PlayerMovement>();
            GameObject sprite = Sprite("Sprite");
            sprite.transform.SetParent(player.transform, false);
            sprite.AddComponent<Animator>();
            sprite.AddComponent<AfterimageScript>().enabled = false;
            GameObject spiker = Sprite("Spiker");
            spiker.transform.SetParent(player.transform, false);
            spiker.transform.localPosition = Vector3.up * 3f;
            spiker.AddComponent<Animator>();
            spiker.AddComponent<BoxCollider2D>().size = new Vector2(2.5f, 1.5f);
            spiker.AddComponent<PlayerSpike>();
            Build.Obj("Trail", spiker.transform).AddComponent<TrailRenderer>();
            GameObject canvas = Build.UI("Canvas", player.transform, 0, 2.5f);
            canvas.AddComponent<Canvas>();
            GameObject bar = Build.UI("StaminaBar", canvas.transform);
            bar.AddComponent<CanvasGroup>().alpha = 0f;
            Build.Picture("StaminaFrame", bar.transform);
            Build.Picture("Stamina", bar.transform).fillAmount = 0f;
            Build.Label("Text", bar.transform, "");
            bar.AddComponent<PlayerStaminaBar>();
            return player;
        }

        static GameObject Ball()
        {
            GameObject ball = Sprite("Volleyball_Raycast");
            ball.layer = 10;
            ball.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
            ball.AddComponent<RaycastController>();
            ball.AddComponent<BallPhysicsObject>();
            ball.AddComponent<BallScript>();
            ball.AddComponent<Animator>();
            ball.AddComponent<LineRenderer>().enabled = false;
            ball.AddComponent<TrailRenderer>().startWidth = 0.5f;
            ball.AddComponent<AfterimageScript>().enabled = false;
            GameObject range = Build.Obj("SlowdownRange", ball.transform);
            range.layer = 10;
            range.AddComponent<SlowdownScript>();
            return ball;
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
