/*
 * Drives the stage select panel. Start loads the preview sprites into a static table keyed by
 * name, reads the stage list JSON and caches the text, image and arrow objects that the other
 * methods use. Each frame, Update rewrites the prompt for the choosing player and shows the name
 * and sprite of the entry at currentStageIndex. ShowStageSelect and HideStageSelect fade the panel
 * in and out. SwitchStageImage steps the index with wraparound and plays a short pulse, and it
 * raises isSwitchingStageImage until the pulse has finished.
 */
using UnityEngine.UI;
using UnityEngine;
using SimpleJSON;
using DG.Tweening;
using System.Collections.Generic;

namespace LorreNex
{
    namespace FinalSpike
    {
        public class StageSelectManager : MonoBehaviour
        {
            /// <summary>
            /// Set to the last instance whose Start ran, so other code can reach the panel without
            /// a lookup.
            /// </summary>
            public static StageSelectManager Instance;

            /// <summary>
            /// Preview sprites keyed by sprite name. Each stage's StageName value must match one of
            /// these keys, or the lookup in Update throws.
            /// </summary>
            public static Dictionary<string, Sprite> stagePreviewImages;

            private Text stageNameDisplayText;

            private Text selectingCharacterText;

            private Image stagePreviewImage;

            /// <summary>
            /// Looked up by the index written as a string, so entries must be keyed "0", "1" and so
            /// on up to Count - 1 for every index to resolve.
            /// </summary>
            private JSONNode stageListJSONNode;

            private int currentStageIndex = 0;

            /// <summary>
            /// True from the start of SwitchStageImage until its sequence's final callback; other
            /// code reads it through IsSwitchingStageImage.
            /// </summary>
            private bool isSwitchingStageImage = false;

            private GameObject leftArrow;

            private GameObject rightArrow;

            private Vector3 leftArrowStartPos;

            private Vector3 rightArrowStartPos;

            public JSONNode StageListJSONNode => stageListJSONNode;
            public int CurrentStageIndex => currentStageIndex;
            public bool IsSwitchingStageImage => isSwitchingStageImage;

            // Start is called before the first frame update
            void Start()
            {
                DOTween.Init();

                Instance = this;

                // A zero-length fade leaves the panel fully transparent until ShowStageSelect
                // fades it in.
                GetComponent<CanvasGroup>().DOFade(0f, 0f);

                stagePreviewImages = new Dictionary<string, Sprite>();

                Sprite[] stagePreviewImagesArray = Resources.LoadAll<Sprite>("Images/Select Screen/StageImages");

                foreach(Sprite s in stagePreviewImagesArray)
                {
                    // Dictionary.Add throws on a repeated key, so two sprites with the same name
                    // in this folder stop Start here.
                    stagePreviewImages.Add(s.name, s);
                }

                stageListJSONNode = FileIOUtil.ReadJsonFromFile(PlayerPrefs_FSpike.PATH + "/StageList.json");
             
                stageNameDisplayText = transform.Find("DisplayName").GetComponent<Text>();

                selectingCharacterText = GameObject.Find("SelectingPlayer").GetComponent<Text>();

                stagePreviewImage = transform.Find("PreviewImage").GetComponent<Image>();

                leftArrow = GameObject.Find("LeftArrow");

                rightArrow = GameObject.Find("RightArrow");

                // Rest positions are saved so that ShowStageSelect can restart each bob from the
                // same place every time.
                leftArrowStartPos = leftArrow.transform.position;

                rightArrowStartPos = rightArrow.transform.position;
                
            }

            // Update is called once per frame
            void Update()
            {
                // stageChooser is zero-based, so chooser 0 reads "P1 CHOOSE A STAGE".
                selectingCharacterText.text = "P" + (SelectScreenManager.instance.stageChooser + 1).ToString() + " CHOOSE A STAGE";

                // Only choosers 0 and 1 recolour the image behind the prompt; any other value
                // keeps its last colour.
                switch(SelectScreenManager.instance.stageChooser)
                {
                    case 0:
                        selectingCharacterText.GetComponentInParent<Image>().color = Camera.main.GetComponent<cakeslice.OutlineEffect>().lineColor0;
                        break;

                    case 1:
                        selectingCharacterText.GetComponentInParent<Image>().color = Camera.main.GetComponent<cakeslice.OutlineEffect>().lineColor1;
                        break;
                }

                // Name and sprite are re-read every frame, so they follow currentStageIndex as
                // soon as SwitchStageImage or RandomizeStage changes it.
                stageNameDisplayText.text = stageListJSONNode[currentStageIndex.ToString()]["DisplayName"].Value;

                stagePreviewImage.sprite = stagePreviewImages[stageListJSONNode[currentStageIndex.ToString()]["StageName"].Value];			
            }

            public void ShowStageSelect()
            {
                GetComponent<CanvasGroup>().DOFade(1f, 0.25f);

                GetComponentInChildren<BannerScript>().StartBanner();
                
                // Each arrow bobs 20 units outward and back forever, from its start position; the
                // bob left from an earlier visit is stopped first.
                rightArrow.transform.DOKill();
                rightArrow.transform.position = rightArrowStartPos;
                rightArrow.transform.DOMove(rightArrow.transform.position + Vector3.right * 20f, 1f).SetLoops(-1, LoopType.Yoyo);
                
                leftArrow.transform.DOKill();
                leftArrow.transform.position = leftArrowStartPos;
                leftArrow.transform.DOMove(leftArrow.transform.position + Vector3.left * 20f, 1f).SetLoops(-1, LoopType.Yoyo);
            }

            public void HideStageSelect()
            {
                GetComponentInChildren<BannerScript>().StopBanner();

                // The state change waits for the 0.25-second fade to complete, so the panel is
                // fully hidden before the character select state is set.
                GetComponent<CanvasGroup>().DOFade(0f, 0.25f)
                .OnComplete(() =>
                {
                    SelectScreenManager.instance.SetSelectState(SelectScreenStates.CHARASELECT);
                });
            }

            public void RandomizeStage()
            {
                // The integer overload of Random.Range excludes its upper bound, so the result
                // runs from 0 to Count - 1; with four stages it picks 0, 1, 2 or 3.
                currentStageIndex = UnityEngine.Random.Range(0, stageListJSONNode.Count);
            }

            public void SwitchStageImage(float movementDirection)
            {
                Sequence stageSwitchSequence = DOTween.Sequence();

                // The preview shrinks to 0.95 over 0.2 s and the Yoyo loop brings it back, taking
                // 0.4 s in all.
                stageSwitchSequence.Insert(0f, stagePreviewImage.transform.DOScale(0.95f, 0.2f).SetLoops(2, LoopType.Yoyo));
                stageSwitchSequence.InsertCallback(0f, () => 
                {
                    AudioManager.instance.PlaySFX("CursorMove");
                });

                // Set even when movementDirection is zero; in that case only the preview pulse
                // plays and the index stays put.
                isSwitchingStageImage = true;

                if(movementDirection > 0f)
                { 
                    // Wraps forward: with four stages, index 3 steps to 0.
                    if(currentStageIndex + 1 < stageListJSONNode.Count)
                        currentStageIndex++;
                    else
                        currentStageIndex = 0;

                    // The arrow squash starts at 0.1 s, halfway into the preview shrink, and plays
                    // out and back in 0.2 s.
                    stageSwitchSequence.Insert(0.1f, rightArrow.transform.DOScale(new Vector3(rightArrow.transform.localScale.x / 2f, 
                    rightArrow.transform.localScale.y * 1.01f),  0.1f).SetLoops(2, LoopType.Yoyo));
                }

                else if(movementDirection < 0f)
                {
                    // Wraps backward: with four stages, index 0 steps to 3.
                    if(currentStageIndex - 1 > -1)
                        currentStageIndex--;
                    else
                        currentStageIndex = stageListJSONNode.Count - 1;

                    stageSwitchSequence.Insert(0.1f, leftArrow.transform.DOScale(new Vector3(leftArrow.transform.localScale.x / 2f, 
                    leftArrow.transform.localScale.y * 1.01f),  0.1f).SetLoops(2, LoopType.Yoyo));
                }
                
                // The interval is appended after the longest tween, so with the 0.4 s preview
                // pulse the flag clears at about 0.6 s.
                stageSwitchSequence.AppendInterval(0.2f);
                stageSwitchSequence.AppendCallback(() => 
                {
                    isSwitchingStageImage = false;
                });
            }

        }
    }
    
}
