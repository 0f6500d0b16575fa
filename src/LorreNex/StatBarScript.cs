/*
 * Fills one bar of a character's stat panel, and the GameObject's own name picks which stat it
 * shows. Awake finds the portrait script above it, loads the character data and the per-stat
 * limits from streaming assets, and sets the label text from that name. Every frame, Update reads
 * that stat for the portrait's current character. CalculateStat then tweens the fill and colour
 * and writes a level word for the value.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SimpleJSON;

namespace LorreNex
{
    namespace FinalSpike
    {
        public class StatBarScript : MonoBehaviour
        {
            public int id;

            private SelectPortraitScript parentPortScriptRef;

            private JSONNode charaDataJSONNode;

            private JSONNode statMinMaxJSONNode;

            private Image barFill;

            private Text statLevel;

            private Text statLabel;

            void Awake()
            {

                DOTween.Init();

                // Climbs three parents before searching upward, so the portrait script must sit on
                // the great-grandparent or above; GetComponentInParent also checks the object it
                // starts from.
                parentPortScriptRef = transform.parent.parent.parent.GetComponentInParent<SelectPortraitScript>();

                charaDataJSONNode = FileIOUtil.ReadJsonFromFile(Application.streamingAssetsPath + "/CharaData.json");

                statMinMaxJSONNode = FileIOUtil.ReadJsonFromFile(Application.streamingAssetsPath + "/StatMinMax.json");

                barFill = GetComponent<Image>();

                // Level is a sibling of the bar and Label is a sibling of the bar's parent, so the
                // bar must keep that nesting.
                statLevel = transform.parent.Find("Level").GetComponent<Text>();

                statLabel = transform.parent.parent.Find("Label").GetComponent<Text>();  

                // A name not in this list leaves the label text as it was set in the scene.
                switch(name)
                {
                    case "Mass":
                    statLabel.text = "Mass";
                    break;

                    case "MoveSpeed":
                    statLabel.text = "Speed";
                    break;

                    case "JumpHeight":
                    statLabel.text = "Jump";
                    break;

                    case "SlideSpeed":
                    statLabel.text = "Slide";
                    break;

                    case "StaminaRegen":
                    statLabel.text = "Stamina";
                    break;

                    case "StunReduction":
                    statLabel.text = "Stun";
                    break;

                    case "SpikePower":
                    statLabel.text = "Spike";
                    break;
                }

            }

            // Update is called once per frame
            void Update()
            {
                // The GameObject name keys both files, so it must match a stat field in CharaData
                // and an entry in StatMinMax.
                CalculateStat(name, charaDataJSONNode[parentPortScriptRef.currentCharaName][name].AsFloat, 
                statMinMaxJSONNode[name]["Min"].AsFloat, statMinMaxJSONNode[name]["Max"].AsFloat);
            }

            public void CalculateStat(string statName, float value, float min, float max)
            {
               // The fill is the value as a share of the maximum; a value of 6 with a max of 10
               // gives 0.6, which lands in the High band below.
               float barFillAmount = value / max;

                barFill.DOFillAmount(barFillAmount, 1f);

                if(barFillAmount < 0.4)
                {
                    statLevel.text = "Very Low";
                    barFill.DOColor(Color.magenta, 1f);
                }

                else if(barFillAmount >= 0.4 && barFillAmount < 0.5)
                {
                    statLevel.text = "Low";
                    barFill.DOColor(Color.blue, 1f);
                }

                else if(barFillAmount >= 0.5 && barFillAmount < 0.6)
                {
                    statLevel.text = "Average";
                    barFill.DOColor(Color.green, 1f);
                }

                else if(barFillAmount >= 0.6 && barFillAmount < 0.76)
                {
                    statLevel.text = "High";
                    barFill.DOColor(Color.yellow, 1f);
                }

                else
                {
                    // Any fill of 0.76 or more falls through to here.
                    statLevel.text = "Very High";
                    barFill.DOColor(Color.red, 1f);
                }
            }

        }
    }
}
