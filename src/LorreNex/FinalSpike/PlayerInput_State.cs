/*
 * Tracks one player's state, facing direction, sprite flip and fatigue, and runs the one-off
 * effects of each state change. Init must run before the first FixedUpdate, because FixedUpdate
 * reads the input player, animator and stamina bar that Init caches, with no check. Each physics
 * step reads the horizontal axis, updates facing and sprite flip, and starts or stops a repeating
 * fatigue decay. SetCurrentState is the only code that writes currentState: it runs exit actions
 * for the old state, then entry actions for the new one. A stun disables PlayerMovement and
 * PlayerSpike, and EndStun undoes this after a delay in seconds equal to the fatigue.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LorreNex.FinalSpike{
    [RequireComponent(typeof(RaycastController))]
    [RequireComponent(typeof(PhysicsObject_Raycast))]
    public class PlayerInput_State : MonoBehaviour{
        #region Singleton variables
        /// <summary>
        /// Cached in Init, not Awake, so both stay null until Init has run.
        /// </summary>
        RaycastController raycastCont;
        PhysicsObject_Raycast physCtrl;
        #endregion
        #region Game System
        [Header("Config")]
        public int playerID;

        /// <summary>
        /// These values are used as Unity layer indices: Init gives player 0 and player 1 their
        /// layer, and also gives it to the direct children.
        /// </summary>
        public enum PlayerLayers{
            P1Layer = 13,
            P2Layer = 14
        }
        #endregion
        #region Fatigue properties
        public float fatigueReduction;
        public float stunRate;
        /// <summary>
        /// Static, so every player shares one decay interval. InvokeRepeating reads it only when
        /// the repeat starts, so a change takes effect only after the decay loop restarts.
        /// </summary>
        public static float fatigueReductRate = 1.5f;

        /// <summary>
        /// Upper bound for every fatigue change. Since a stun lasts currentFatigue seconds, it also
        /// caps a stun at 4 seconds.
        /// </summary>
        float maxFatigue = 4f;
        float currentFatigue;

        public float CurrentFatigue { get => currentFatigue; }
        public float MaxFatigue { get => maxFatigue; }
        /// <summary>
        /// Example: 2 of 4 gives 0.5. The stun code counts that as not above half.
        /// </summary>
        public float NormalizedFatigue { get => currentFatigue / maxFatigue; }
        #endregion
        #region Inspector properties
        string playerName;
        GameObject spiker;
        Vector2 playerInputVector;
        Vector2 defaultCollOffset;
        Vector2 defaultCollSize;
        Rewired.Player thisPlayer;
        PlayerStates currentState;
        PlayerStates previousState;
        Animator animCtrl;
        Color defaultColor;
        PlayerStaminaBar staminaBarRef;
        BoxCollider2D coll2D;
        float lastSlideTime;
        
        public string PlayerName { get => playerName;}
        public Vector2 PlayerInputVector { get => playerInputVector;}
        public Rewired.Player ThisPlayer { get => thisPlayer;}
        public PlayerStates CurrentState { get => currentState;}
        public PlayerStates PreviousState { get => previousState;}
        public Color DefaultColor { get => defaultColor; }
        public float LastSlideTime { get => lastSlideTime; set => lastSlideTime = value; }
        #endregion

        /// <summary>
        /// Cleared on entering JUMPING. Landing, ending a stun and ending a slide all check it
        /// together with the raycast's below flag.
        /// </summary>
        public bool isGrounded;
        #region Unity Messages
        // Use this for initialization
        void Awake() {
            DG.Tweening.DOTween.Init();
            // Cached in Awake because SetCurrentState moves the spiker and drives its Animator on
            // several state entries.
            spiker = transform.FindAnyChild<PlayerSpike>("Spiker").gameObject;
        }

        // Start
        public void Init(int id, Color color, string name) {
            raycastCont = GetComponent<RaycastController>();
            physCtrl = GetComponent<PhysicsObject_Raycast>();

            animCtrl = GetComponentInChildren<Animator>();
            currentFatigue = 0;
            staminaBarRef = transform.Find("Canvas").GetComponentInChildren<PlayerStaminaBar>();

            coll2D = GetComponent<BoxCollider2D>();
            defaultCollOffset = coll2D.offset;
            defaultCollSize = coll2D.size;

            playerID = id;

            // playerID indexes Rewired's player list, so it must be a valid index there.
            thisPlayer = Rewired.ReInput.players.Players[playerID];
            defaultColor = color;
            playerName = name;

            // Ids other than 0 and 1 keep the layer the object already had.
            switch (playerID) {
                case (0):
                    gameObject.layer = (int)PlayerLayers.P1Layer;
                    break;
                case (1):
                    gameObject.layer = (int)PlayerLayers.P2Layer;
                    break;
            }
            // Iterating a Transform visits only its direct children, so grandchildren keep their
            // own layer.
            foreach (Transform t in transform) {
                t.gameObject.layer = gameObject.layer;
            }
        }

        // Update is called once per frame
        void Update() {

            // Fatigue Debug
            if (Input.GetKeyDown(KeyCode.Alpha1)) {
                currentFatigue = maxFatigue / 2;
            }
            if (Input.GetKeyDown(KeyCode.Alpha2)) {
                currentFatigue = maxFatigue;
            }
        }
        private void FixedUpdate() {
            #region Input
            // The whole step is skipped while paused: no input read, no facing change and no start
            // or stop of fatigue decay.
            if (!PauseManager.IsPaused) {
                playerInputVector = new Vector2(thisPlayer.GetAxis("MoveXAxis"), 0f);
                if (playerInputVector.x != 0) {
                    // Facing follows input only in these states. In slides, spikes, sets and stuns
                    // the direction stays locked.
                    switch (currentState) {
                        case (PlayerStates.IDLE):
                        case (PlayerStates.CROUCHING):
                        case (PlayerStates.RUNNING):
                        case (PlayerStates.JUMPING):
                        case (PlayerStates.FALLING):

                            raycastCont.collisionsInfo.facingDir = (playerInputVector.x > 0 ? 1 : -1);

                            break;
                    }
                } else {
                    // With no input, a stunned player faces the way it is being knocked.
                    // Mathf.Sign returns 1 for zero, so a motionless stun faces +1.
                    if (currentState == PlayerStates.STUNNED) {
                        raycastCont.collisionsInfo.facingDir = (int)Mathf.Sign(physCtrl.CurrentVelocity.x);
                    }
                }
                #endregion
                #region Fliping Animations
                foreach (Transform t in transform) {
                    if (t.GetComponent<SpriteRenderer>()) {
                        // The listed states keep whatever flip they had when entered, so a slide
                        // or spike does not turn around mid-move.
                        switch (currentState) {
                            default:
                                t.GetComponent<SpriteRenderer>().flipX = (Mathf.Sign(raycastCont.collisionsInfo.facingDir) == -1);
                                break;
                            case (PlayerStates.SLIDING):
                            case (PlayerStates.SETTING):
                            case (PlayerStates.SPIKING):
                            case (PlayerStates.AIRSPIKING):
                                break;
                        }
                    }
                }
                #endregion
                #region Animatior variables
                // The IsInvoking check keeps only one repeating decay running. Example: with
                // fatigueReduction 0.5, fatigue 2 takes four ticks (6 s at 1.5 s each) to reach
                // zero; then the bar hides and the repeat is cancelled.
                if (currentFatigue > 0) {
                    if (!staminaBarRef.staminaBarVisible) {
                        staminaBarRef.ShowStaminaBar();
                    }
                    if (!IsInvoking("ReduceFatigue")) {
                        InvokeRepeating("ReduceFatigue", fatigueReductRate, fatigueReductRate);
                    }
                }
                // Fatigue is clamped at 0, so this branch means exactly zero.
                if (currentFatigue <= 0) {
                    staminaBarRef.HideStaminaBar();
                    CancelInvoke("ReduceFatigue");
                }

                // Update do parametro "VelY" no animator do jogador
                animCtrl.SetFloat("VelY", physCtrl.CurrentVelocity.y);
                #endregion
            }
        }
        #endregion

        /// <summary>
        /// A call with the current state is ignored, so entry effects (sounds, particles, stun
        /// fatigue) fire once per real transition. previousState is the state held before the last
        /// real change.
        /// </summary>
        public void SetCurrentState(PlayerStates newState) {

            if (newState != currentState) {

                previousState = currentState;
                currentState = newState;

                #region Previous State
                // Exit actions run before entry actions. Leaving a fast fall marks the landing:
                // afterimage off, slide sound, small shake, and sand particles at z -5.5 that are
                // destroyed 0.1 s after their duration.
                switch (previousState) {
                    case (PlayerStates.RUNNING):
                        // Restores the root motion that entering RUNNING turned off on the
                        // spiker's Animator.
                        spiker.GetComponent<Animator>().applyRootMotion = true;
                        spiker.GetComponent<Animator>().Play("Idle");
                        break;
                    case (PlayerStates.FALLING):
                        PlayStepSound();
                        break;
                    case (PlayerStates.FASTFALLING):
                        GetComponentInChildren<AfterimageScript>().enabled = false;
                        AudioManager.instance.PlaySFX("GroundSlide");
                        GameObject.Find("EffectsCamera").GetComponent<CameraShake>().StartShake(0.05f, false);
                        GameObject slide = Instantiate(Resources.Load("Prefabs/Game Objects/SandParticles") as GameObject, new Vector3(transform.position.x, transform.position.y, -5.5f), Quaternion.Euler(-90f, 0, 0));
                        slide.name = "SandParticles";
                        Destroy(slide, slide.GetComponent<ParticleSystem>().main.duration + 0.1f);
                        PlayStepSound();
                        break;
                    // Leaving a stun resets the player's rotation to zero.
                    case (PlayerStates.STUNNED):
                        foreach (Transform t in transform) {
                            if (t.GetComponent<SpriteRenderer>()) {
                                transform.rotation = Quaternion.Euler(Vector3.zero);
                            }
                        }
                        break;
                }
                #endregion

                #region Current State
                switch (currentState) {
                    case (PlayerStates.IDLE):
                        // The spiker height follows posture: 3 when idle, 4 when jumping, 2 when
                        // crouching, 0 when sliding.
                        spiker.GetComponent<PlayerSpike>().ChangePos(Vector3.up * 3f);
                        animCtrl.Play("Idle");
                        GetComponentInChildren<AfterimageScript>().enabled = false;
                        // Entering IDLE is the only shown place that restores the gravity lowered
                        // by SETTING and AIRSPIKING.
                        physCtrl.SetGravityMultiplier(physCtrl.DefaultGravityMultiplier);
                        break;
                    case (PlayerStates.JUMPING):
                        animCtrl.SetTrigger("Jump");
                        spiker.GetComponent<PlayerSpike>().ChangePos(Vector3.up * 4f);
                        isGrounded = false;
                        break;
                    case (PlayerStates.FALLING):
                        break;
                    case (PlayerStates.RUNNING):
                        // HasState guards keep Play from being called when an animator has no
                        // "Run" state on layer 0.
                        if (animCtrl.HasState(0, Animator.StringToHash("Run"))) {
                            animCtrl.Play("Run");
                        }
                        if (spiker.GetComponent<Animator>().HasState(0, Animator.StringToHash("Run"))) {
                            spiker.GetComponent<Animator>().applyRootMotion = false;
                            spiker.GetComponent<Animator>().Play("Run");
                        }
                        break;
                    case (PlayerStates.SETTING):
                        // Only an airborne set slows the fall. Example: y velocity -8 becomes -2,
                        // and gravity drops to 0.6 until the next IDLE.
                        if (!isGrounded) {
                            physCtrl.SetYVel(physCtrl.CurrentVelocity.y / 4);
                            physCtrl.SetGravityMultiplier(.6f);
                        }
                        break;
                    case (PlayerStates.AIRSPIKING):
                        physCtrl.SetYVel(physCtrl.CurrentVelocity.y / 4);
                        physCtrl.SetGravityMultiplier(.6f);
                        break;
                    case (PlayerStates.FASTFALLING):
                        // A fast fall replaces all velocity with a fixed downward speed and no
                        // horizontal motion.
                        physCtrl.SetVelocity(0, -50);
                        GetComponentInChildren<AfterimageScript>().enabled = true;
                        animCtrl.Play("Falling");
                        break;
                    case (PlayerStates.CROUCHING):
                        spiker.GetComponent<PlayerSpike>().ChangePos(Vector3.up * 2f);
                        animCtrl.Play("Crouching");
                        break;
                    case (PlayerStates.SLIDING):
                        spiker.GetComponent<PlayerSpike>().ChangePos(Vector3.up * 0f);
                        animCtrl.Play("Slide");
                        break;
                    case (PlayerStates.STUNNED):
                        // Higher fatigue subtracts more. Example: with CurrentStunValue 1.5 and
                        // stunRate 1, fatigue 3 (0.75) adds 0.5. Fatigue 2 (exactly 0.5) takes the
                        // else branch and adds 0.75, giving 2.75. A negative result lowers
                        // fatigue, and AddFatigue clamps it to 0..4.
                        if (NormalizedFatigue > 0.5) {
                            AddFatigue(BallScript.CurrentStunValue - stunRate);
                        } else {
                            AddFatigue(BallScript.CurrentStunValue - (stunRate * .75f));
                        }

                        // Movement and spike stay off until EndStun turns them back on.
                        GetComponent<PlayerMovement>().enabled = false;
                        GetComponentInChildren<PlayerSpike>().enabled = false;

                        foreach (SpriteRenderer s in GetComponentsInChildren<SpriteRenderer>()) {
                            // A zero-length DOColor sets the colour at once: white for the length
                            // of the stun.
                            s.DOColor(Color.white, 0);
                        }
                        // The stun lasts the fatigue reached after the addition, for example 2.75
                        // s. A fatigue of 0 invokes EndStun with no delay.
                        Invoke("EndStun", currentFatigue);

                        break;
                    case (PlayerStates.WIN):
                        physCtrl.SetVelocity(Vector2.zero);
                        animCtrl.Play("Win");
                        break;
                    case (PlayerStates.LOSE):
                        physCtrl.SetVelocity(Vector2.zero);
                        animCtrl.Play("Lose");
                        break;
                }
                #endregion
            }
        }

        /// <summary>
        /// EndStun restores the player colour and re-enables movement and spike. It picks a new
        /// state only if the player is still stunned, so a state set in the meantime, such as WIN,
        /// is kept.
        /// </summary>
        private void EndStun() {
            foreach (SpriteRenderer s in GetComponentsInChildren<SpriteRenderer>()) {
                s.DOColor(defaultColor, 0);
            }
            
            GetComponent<PlayerMovement>().enabled = true;
            GetComponentInChildren<PlayerSpike>().enabled = true;

            if(currentState == PlayerStates.STUNNED) {
                // Being grounded needs both the raycast below flag and isGrounded; otherwise the
                // player falls.
                if(raycastCont.collisionsInfo.below && isGrounded) {
                    SetCurrentState(PlayerStates.IDLE);
                } else {
                    SetCurrentState(PlayerStates.FALLING);
                }
            }
        }

        /// <summary>
        /// Example: 3.5 + 1 clamps to 4. A negative value lowers fatigue, but never below 0.
        /// </summary>
        public void AddFatigue(float valueToAdd) {
            currentFatigue += valueToAdd;
            currentFatigue = Mathf.Clamp(currentFatigue, 0f, maxFatigue);
        }

        /// <summary>
        /// Cancels any pending EndStun and runs it at once, so a current stun ends immediately. It
        /// also re-enables movement and spike when the player is not stunned.
        /// </summary>
        public void ResetFatigue() {
            currentFatigue = 0;
            CancelInvoke("EndStun");
            EndStun();
        }

        public void PlayStepSound() {
            int stepCount = LevelManager.instance.footstepSounds.Count;
            // Random.Range with ints excludes the upper bound, so the index is 0..count-1; the
            // list needs at least one sound.
            AudioManager.instance.PlaySFX(LevelManager.instance.footstepSounds[Random.Range(0, stepCount)].name, .5f);
        }

        /// <summary>
        /// Runs every fatigueReductRate seconds through the InvokeRepeating that FixedUpdate
        /// starts, and stops when FixedUpdate cancels it.
        /// </summary>
        void ReduceFatigue() {
            currentFatigue -= fatigueReduction;
            currentFatigue = Mathf.Clamp(currentFatigue, 0f, maxFatigue);
        }

    }
}
