/*
 * Base class for per-stage managers. It holds stage visuals and footstep clips in public fields
 * and offers empty ScoreEffects and StopCheer hooks that stage subclasses override.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

namespace LorreNex.FinalSpike
{
    public class LevelManager : MonoBehaviour
    {
        public static LevelManager instance;
        public Gradient sandColorGradient;
        public Color ballColor;

        public List<AudioClip> footstepSounds;
        // Start is called before the first frame update
        protected virtual void Start()
        {
            // Assigned in Start, so instance stays null until the first manager's Start runs.
            instance = this;
        }

        public virtual void ScoreEffects()
        {

        }

        public virtual void StopCheer()
        {

        }
    }
}
