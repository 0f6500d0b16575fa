using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using SimpleJSON;

namespace LorreNex.FinalSpike
{
    /// <summary>
    /// One cell of the character grid. It holds its grid position, the character name, and two
    /// selection colours read from the character data, and it records who picked it in the screen
    /// manager.
    /// </summary>
    public class SelectBoxScript : MonoBehaviour
    {
        //  Grid vars
        public int slot;    //  Unique color
        public int gridLocX;
        public int gridLocY;

        //  Character image vars
        public string thisBoxCharaName; //  Which character this cane be
        /// <summary>
        /// Colour channels are stored as 0–255 numbers and cast to bytes. Alpha is always 255.
        /// </summary>
        public Dictionary<string, Color32> selectionColors;
        public Color currentSelectionColor;
        private string currentColorName;
        private Sprite selfImage;
        private int numSelectedPlayers;

        //  The 3D model of the character's animated model
        private GameObject generatedPlayer;

        private JSONNode charaDataJSONNode;

        #region Initializer
        private void Awake()
        {
            DOTween.Init();
        }


        public void Initialize(int newSlot, int gridX, int gridY)
        {
            slot = newSlot;
            gridLocX = gridX;
            gridLocY = gridY;
        }

        public void Initialize(int newSlot, int gridX, int gridY, string charaName)
        {
            slot = newSlot;
            gridLocX = gridX;
            gridLocY = gridY;
            thisBoxCharaName = charaName;

            //  Read CharaData file
            charaDataJSONNode = FileIOUtil.ReadJsonFromFile(Application.streamingAssetsPath + "/CharaData.json");

            //  Grab the appropriate image for this character based off of the image name

            selfImage = SelectScreenManager.smallPortSprites[thisBoxCharaName + "_Small"];  

            //  Grab predefined color sets based on the characters name
            selectionColors = new Dictionary<string, Color32>();
            selectionColors.Add("Color1" , new Color32(
                (byte)charaDataJSONNode[thisBoxCharaName]["Color1"]["Color_R"].AsFloat,
                (byte)charaDataJSONNode[thisBoxCharaName]["Color1"]["Color_G"].AsFloat,
                (byte)charaDataJSONNode[thisBoxCharaName]["Color1"]["Color_B"].AsFloat, 
                255)
            );

            selectionColors.Add("Color2" , new Color32(
                (byte)charaDataJSONNode[thisBoxCharaName]["Color2"]["Color_R"].AsFloat,
                (byte)charaDataJSONNode[thisBoxCharaName]["Color2"]["Color_G"].AsFloat,
                (byte)charaDataJSONNode[thisBoxCharaName]["Color2"]["Color_B"].AsFloat,
                255)
            );

            //  Set which color cube to start with
            ChangeSelectionColor("Color1");

            //  Assign the image of the box
            GetComponent<SpriteRenderer>().sprite = selfImage;
        }
        #endregion

        private void Update()
        {
        }

        #region Selection Funcs
        //  This one is called by the player/controller if they select the box
        
        //  Triggered by CrossButton press on controller || Left Mouse click
        public void Select(int id)
        {
            //  A player holds one pick at a time; one who already holds a pick changes nothing here
            if (SelectScreenManager.instance.currentSelectedCharacters[id] != null)
                return;

            GetComponent<SpriteRenderer>().color = currentSelectionColor;
            transform.Find("BoxMid").GetComponent<SpriteRenderer>().DOFade(1, .1f)
                                               .SetLoops(2, LoopType.Yoyo);
            transform.Find("BoxBack").GetComponent<SpriteRenderer>().color = Color.gray;

            GetComponentInChildren<cakeslice.Outline>().enabled = false;

            //  Add to the arrays that hold who selected what
            SelectScreenManager.instance.AddPlayerToSelected(thisBoxCharaName, id);
            SelectScreenManager.CharaColors[id] = currentColorName;
            numSelectedPlayers++;

            // A second player picking the same box then sees and takes Color2.
            ChangeSelectionColor("Color2");
        }
        

        //  Triggered by CircleButton press on controller || Right Mouse click
        public void Deselect(int id)
        {
            numSelectedPlayers--;

            // The tint is cleared only when no picker remains. The next picker gets the colour this
            // player leaves, or Color1 once the box is free.
            if (numSelectedPlayers == 0)
            {
                GetComponent<SpriteRenderer>().color = Color.white;
                transform.Find("BoxBack").GetComponent<SpriteRenderer>().color = Color.white;
            }
            GetComponentInChildren<cakeslice.Outline>().enabled = true;

            SelectScreenManager.instance.currentSelectedCharacters[id] = null;

            ChangeSelectionColor(numSelectedPlayers == 0 ? "Color1" : SelectScreenManager.CharaColors[id]);
        }


        public void ChangeSelectionColor(string newColor)
        {
            currentSelectionColor = selectionColors[newColor];
            currentColorName = newColor;
        }

        #endregion
    }
}
