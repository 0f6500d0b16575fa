/*
 * Builds a playable character from one blank prefab and per-character stats. MakePlayer reads the
 * character table from CharaData.json in streaming assets and instantiates the Blank_Raycast
 * prefab at the given position and rotation. It then pushes the values stored under the nameRef
 * key into the movement, input-state, physics and spike components. Sprites and animator
 * controllers come from Resources folders named after nameRef, and the color argument picks a
 * colour entry inside that character's record.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using DG.Tweening;
using Rewired;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

namespace LorreNex.FinalSpike
{
    public class GeneratePlayer : MonoBehaviour
    {
        public static GeneratePlayer instance;

        public static GameObject MakePlayer(string nameRef, int playID, string color, Vector3 newPosition, Quaternion newRotation)
        {
            // The file is read and parsed again on every call; nothing is cached between players.
            JSONNode saveData = FileIOUtil.ReadJsonFromFile(Application.streamingAssetsPath + "/CharaData.json");

            //Get prefab of character
            GameObject obj = Resources.Load("Prefabs/Characters/Blank_Raycast") as GameObject;

            //Create player with data
            GameObject player = Instantiate(obj, newPosition, newRotation);
            player.name = nameRef;

            //Set variables
            player.GetComponent<PlayerMovement>().InitId(playID, saveData[nameRef]["MoveSpeed"].AsFloat, saveData[nameRef]["JumpHeight"].AsFloat, saveData[nameRef]["SlideSpeed"].AsFloat);

            //Color character
            Color32 c = new Color32((byte) saveData[nameRef][color]["Color_R"].AsFloat, 
                                    (byte) saveData[nameRef][color]["Color_G"].AsFloat, 
                                    (byte) saveData[nameRef][color]["Color_B"].AsFloat, 
                                    255);
            // The body and the hand share one tint, and the same colour is handed to
            // PlayerInput_State. The float-to-byte cast drops the fraction, so 200.7 becomes 200,
            // and alpha is fixed at 255.
            player.transform.Find("Sprite").GetComponent<SpriteRenderer>().color = c;
            player.transform.Find("Spiker").GetComponent<SpriteRenderer>().color = c;
            player.GetComponent<PlayerInput_State>().Init(playID, c, nameRef);

            //Set mass
            player.GetComponent<PlayerPhysicsObject>().SetGravityMultiplier(saveData[nameRef]["Mass"].AsFloat);

            //Grab sprites
            player.transform.Find("Spiker").GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/Characters/Players/" + nameRef + "/" + nameRef + "_Hand");

            //Init Spike
            player.GetComponentInChildren<PlayerSpike>().Init(saveData[nameRef]["SpikePower"].AsFloat, 0.1f, 0.3f, saveData[nameRef]["StunTime"].AsFloat, saveData[nameRef]["SetVelX"].AsFloat, saveData[nameRef]["SetVelY"].AsFloat, saveData[nameRef]["SpikeVelX"].AsFloat, saveData[nameRef]["SpikeVelY"].AsFloat);

            //Grab anim ctrl
            player.transform.Find("Sprite").GetComponent<Animator>().runtimeAnimatorController = Resources.Load("Animations/Players/" + nameRef + "/" + nameRef + "_AnimCtrl") as RuntimeAnimatorController;
            // For nameRef "Foo" the path is Animations/Players/Foo/FooHand_AnimCtrl, with no
            // underscore before Hand, while the hand sprite above loads Foo_Hand.
            player.transform.Find("Spiker").GetComponent<Animator>().runtimeAnimatorController = Resources.Load("Animations/Players/" + nameRef + "/" + nameRef + "Hand_AnimCtrl") as RuntimeAnimatorController;

            //Fatigue
            player.GetComponent<PlayerInput_State>().fatigueReduction = saveData[nameRef]["StaminaRegen"].AsFloat;
            // The JSON key StunReduction feeds the stunRate field, and StaminaRegen feeds
            // fatigueReduction.
            player.GetComponent<PlayerInput_State>().stunRate = saveData[nameRef]["StunReduction"].AsFloat;

            return player;
        }
    }
}
