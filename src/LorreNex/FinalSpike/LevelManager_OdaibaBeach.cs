/*
 * Gathers every SFX clip with Sand in its name as a footstep once the base Start has set the
 * instance. On a score it plays Cheer and starts each child of Spectators cheering after a random
 * delay.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

namespace LorreNex.FinalSpike
{
    public class LevelManager_OdaibaBeach : LevelManager
    {
        public float cheerDelay;
        // Start is called before the first frame update
        protected override void Start()
        {
            base.Start();

            // Start appends to whatever the list already holds from the inspector, so clips set
            // there are kept.
            foreach (AudioClip a in Resources.LoadAll<AudioClip>("Audio/SFX"))
            {
                if (a.name.Contains("Sand"))
                {
                    footstepSounds.Add(a);
                }
            }
        }

        public override void ScoreEffects()
        {
            AudioManager.instance.PlaySFX("Cheer");

            //Shuffle through spectators and make them cheer progressively
            if (GameObject.Find("Spectators"))
            {
                foreach (Transform obj in GameObject.Find("Spectators").transform)
                {
                    obj.GetComponent<SpectatorScript>().StartCheer(Random.Range(0f, cheerDelay));
                }
            }
        }
    }
}
