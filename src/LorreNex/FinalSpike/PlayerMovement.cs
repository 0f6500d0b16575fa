/*
 * Turns the shared input axis and Rewired buttons into velocity and state changes for one player.
 * Each physics step, once InitId has run and the game is unpaused, ComputeVelocity picks a
 * movement routine for the current state, handles jump input, then runs that routine. The routines
 * write velocity through PhysicsObject_Raycast and request state changes through
 * PlayerInput_State.SetCurrentState. The resulting state then decides which routine the next step
 * picks.
 */
using DG.Tweening;
using UnityEngine;

namespace LorreNex.FinalSpike{
    [RequireComponent(typeof(PlayerInput_State))]
    [RequireComponent(typeof(PhysicsObject_Raycast))]
    [RequireComponent(typeof(RaycastController))]
    public class PlayerMovement : MonoBehaviour
    {
        #region Singleton variables
        /// <summary>
        /// Signature of the per-state routine that ComputeVelocity selects and calls.
        /// </summary>
        delegate void StateUpdate();

        #endregion
        #region Game System
        [Header("Config")]
        public int playerID;
        /// <summary>
        /// Slide duration in seconds, counted by Slide through slideTimer.
        /// </summary>
        float slideLength = .3f;

        [Header("Debug")]
        [SerializeField] bool init = false;

        StateUpdate stateUpdate;
        Rewired.Player thisPlayer;
        PlayerInput_State stateManager;
        PhysicsObject_Raycast physCtrl;
        RaycastController raycastCont;

        /// <summary>
        /// Blocks FixedUpdate until an InitId overload has cached the components and the input
        /// player.
        /// </summary>
        bool initialized = false;
        #endregion
        #region Inspector properties
        public float movementSpeed;
        public float jumpHeight;
        public float slideSpeed;

        bool cancelSlide;
        float slideTimer;
        float currentSlideVelocity;

        Vector2 stickInput;
        GameObject slideParticlePrefab;

        public Rewired.Player ThisPlayer{ get => thisPlayer;}
        #endregion

        #region Unity Messages
        private void Awake() {
            DG.Tweening.DOTween.Init();

            // Loaded once here and instantiated on every slide.
            slideParticlePrefab = Resources.Load("Prefabs/Game Objects/SlideParticles") as GameObject;
            if (init)
                InitId(0);
        }

        /// <summary>
        /// Player 0 starts facing +1 and player 1 facing -1. Any other id leaves thisPlayer null,
        /// yet every button read needs it.
        /// </summary>
        public void InitId(int id) {
            playerID = id;
            stateManager = GetComponent<PlayerInput_State>();
            physCtrl = GetComponent<PhysicsObject_Raycast>();
            raycastCont = GetComponent<RaycastController>();

            // PLAYER'S RELATED
            switch (playerID) {
                case (0):
                    raycastCont.collisionsInfo.facingDir = 1;
                    thisPlayer = ControllerManager.player1;
                    break;
                case (1):
                    raycastCont.collisionsInfo.facingDir = -1;
                    thisPlayer = ControllerManager.player2;
                    break;
            }
            initialized = true;
        }

        /// <summary>
        /// Same setup as InitId(id), but also overrides the run speed, jump height and slide speed.
        /// </summary>
        public void InitId(int id, float newMov, float newJmp, float newSlide) {
            playerID = id;
            stateManager = GetComponent<PlayerInput_State>();
            physCtrl = GetComponent<PhysicsObject_Raycast>();
            raycastCont = GetComponent<RaycastController>();

            movementSpeed = newMov;
            jumpHeight = newJmp;
            slideSpeed = newSlide;

            switch (playerID) {
                case (0):
                    raycastCont.collisionsInfo.facingDir = 1;
                    thisPlayer = ControllerManager.player1;
                    break;
                case (1):
                    raycastCont.collisionsInfo.facingDir = -1;
                    thisPlayer = ControllerManager.player2;
                    break;
            }
            initialized = true;
        }

        protected virtual void FixedUpdate() {

            if (initialized) {
                if (!PauseManager.IsPaused) {
                    stickInput = stateManager.PlayerInputVector;
                    ComputeVelocity();
                }
            }
        }
        #endregion

        #region Movement Methods
        protected virtual void ComputeVelocity() {
            // When a state has no case here, as FASTFALLING, or its guard fails, as IDLE while
            // airborne, stateUpdate keeps the routine from an earlier step. A fast fall entered
            // from AerialMovement therefore keeps running AerialMovement until it lands.
            switch (stateManager.CurrentState) {
                case (PlayerStates.IDLE):
                case (PlayerStates.RUNNING):
                case (PlayerStates.SPIKING):
                    if (stateManager.isGrounded) {
                        stateUpdate = GroundedMovement;
                    }
                    break;

                case (PlayerStates.CROUCHING):
                    stateUpdate = Crouching;
                    break;

                case (PlayerStates.JUMPING):
                case (PlayerStates.FALLING):
                case (PlayerStates.AIRSPIKING):
                    stateUpdate = AerialMovement;
                    break;

                case (PlayerStates.SLIDING):
                    stateUpdate = Slide;
                    break;

                case (PlayerStates.STUNNED):
                case (PlayerStates.WIN):
                case (PlayerStates.LOSE):
                    // No routine runs while stunned or at match end. The jump checks below still
                    // run, but they act only in IDLE, RUNNING, SLIDING or JUMPING.
                    stateUpdate = null;
                    break;

                case (PlayerStates.SETTING):
                    // A grounded set uses ground movement unless Crouch is held or the set came
                    // from crouching. In that case the previous routine stays selected.
                    if (stateManager.isGrounded && !thisPlayer.GetButton("Crouch") && stateManager.PreviousState != PlayerStates.CROUCHING)
                        stateUpdate = GroundedMovement;
                    else if (!stateManager.isGrounded)
                        stateUpdate = AerialMovement;
                    break;
            }

            // INPUT
            if (thisPlayer.GetButton("Jump") && !thisPlayer.GetButton("Crouch") && GetComponent<RaycastController>().collisionsInfo.below) {
                switch (stateManager.CurrentState) {
                    case (PlayerStates.IDLE):
                    case (PlayerStates.RUNNING):
                        StartJump();
                        break;
                }
            }

            // Jump Slide
            if (thisPlayer.GetButtonDown("Jump")) {
                // A slide can become a jump after 0.1 s on the ground. cancelSlide stops the Slide
                // routine, which still runs later in this same step, from overwriting the jump's
                // horizontal velocity.
                if (slideTimer > 0.1f && GetComponent<RaycastController>().collisionsInfo.below && stateManager.CurrentState == PlayerStates.SLIDING) {
                    cancelSlide = true;
                    StartJump();
                }
            }

            if (thisPlayer.GetButtonUp("Jump")) {
                if (stateManager.CurrentState == PlayerStates.JUMPING) {
                    // Releasing Jump while still in JUMPING halves the speed, for example 12 to 6,
                    // for a shorter hop.
                    GetComponent<PhysicsObject_Raycast>().SetYVel(GetComponent<PhysicsObject_Raycast>().GetYVel() * .5f);
                }
            }

            // The routine runs after the jump checks, so it sees the state and velocity they set
            // in this step.
            if(stateUpdate != null)
                stateUpdate();
        }

        void GroundedMovement() {
            // cancelSlide stays set from a slide jump until ground movement next runs.
            if (cancelSlide) {
                cancelSlide = false;
            }

            float targetVelocityX = stickInput.x * movementSpeed;

            physCtrl.SetXVel(targetVelocityX);

            if (stateManager.CurrentState == PlayerStates.AIRSPIKING)
                stateManager.SetCurrentState(PlayerStates.IDLE);

            // RUNNING or IDLE depends on the resulting x velocity. Example: stick 0.5 and speed 8
            // give 4, so RUNNING; no stick input gives 0, so IDLE.
            if (raycastCont.collisionsInfo.below) {
                switch (stateManager.CurrentState) {
                    case (PlayerStates.IDLE):
                    case (PlayerStates.RUNNING):
                        if (physCtrl.CurrentVelocity.x != 0)
                            stateManager.SetCurrentState(PlayerStates.RUNNING);
                        else
                            stateManager.SetCurrentState(PlayerStates.IDLE);
                        break;
                }
            }

            // Crouch is checked before the slide check, so crouch plus a jump press in one step
            // first crouches, then slides.
            if (thisPlayer.GetButton("Crouch")) {
                switch (stateManager.CurrentState) {
                    case (PlayerStates.IDLE):
                    case (PlayerStates.RUNNING):
                        physCtrl.SetVelocity(Vector2.zero);
                        stateManager.SetCurrentState(PlayerStates.CROUCHING);
                        break;
                }
            }

            if (thisPlayer.GetButton("Crouch") && thisPlayer.GetButtonDown("Jump")) {
                StartSlide();
            }
        }

        void Crouching() {
            // From a crouch, a jump press starts a slide and releasing Crouch returns to IDLE.
            if (thisPlayer.GetButtonDown("Jump")) {
                StartSlide();
            }

            if (!thisPlayer.GetButton("Crouch"))
                stateManager.SetCurrentState(PlayerStates.IDLE);
        }

        void AerialMovement() {
            // After a slide jump, 5 times the facing direction is added. Example: stick 0.5, speed
            // 8, facing -1 gives 4 - 5 = -1. The boost lasts only while previousState is SLIDING,
            // so it ends when JUMPING turns into FALLING.
            float targetVelocityX = (stickInput.x * movementSpeed) + 
                (stateManager.PreviousState == PlayerStates.SLIDING ? 
                (5f * raycastCont.collisionsInfo.facingDir) : 0);

            physCtrl.SetXVel(targetVelocityX);

            if (thisPlayer.GetButtonDown("Crouch")) {
                if (stateManager.CurrentState != PlayerStates.FASTFALLING)
                    stateManager.SetCurrentState(PlayerStates.FASTFALLING);
            }

            // A rising jump becomes FALLING at the apex. Landing needs a downward speed of at
            // least 0.1 plus both ground flags.
            if (physCtrl.CurrentVelocity.y < 0 && stateManager.CurrentState == PlayerStates.JUMPING) {
                stateManager.SetCurrentState(PlayerStates.FALLING);
            } else if (physCtrl.CurrentVelocity.y <= -.1f && raycastCont.collisionsInfo.below && stateManager.isGrounded) {
                switch (stateManager.CurrentState) {
                    case (PlayerStates.JUMPING):
                    case (PlayerStates.FALLING):
                    case (PlayerStates.FASTFALLING):
                    case (PlayerStates.AIRSPIKING):
                        stateManager.SetCurrentState(PlayerStates.IDLE);
                        break;
                }
            }
        }
        #endregion

        void StartJump() {
            // Clears the below flag, so later checks in this same step treat the player as
            // airborne.
            raycastCont.collisionsInfo.below = false;

            switch (stateManager.CurrentState) {
                default:
                    AudioManager.instance.PlaySFX("Jump");
                    physCtrl.SetYVel(jumpHeight);
                    break;
                case (PlayerStates.SLIDING):
                    GetComponentInChildren<AfterimageScript>().enabled = true;
                    AudioManager.instance.PlaySFX("SuperJump");
                    // A slide jump keeps 5 times the facing direction as horizontal speed and
                    // jumps 15% higher. Example: jumpHeight 20 gives y 23.
                    physCtrl.SetVelocity(new Vector2(5f * raycastCont.collisionsInfo.facingDir,
                        jumpHeight * 1.15f));
                    break;
            }

            // JUMPING is set after the velocity. Leaving SLIDING has no exit action, so a slide
            // jump keeps its afterimage on.
            stateManager.SetCurrentState(PlayerStates.JUMPING);
        }

        void StartSlide() {
            slideTimer = 0;
            // The slide speed is fixed from the facing direction at the start. Example: slideSpeed
            // 12 and facing -1 give -12 for the whole slide.
            currentSlideVelocity = slideSpeed * raycastCont.collisionsInfo.facingDir;

            physCtrl.SetXVel(currentSlideVelocity);

            // Partículas da Derrapada Instanciadas
            Quaternion newDir = Quaternion.Euler(-180f, 90f * raycastCont.collisionsInfo.facingDir, -90f);
            GameObject slideFX = Instantiate(slideParticlePrefab, transform.position, newDir);
            // The particle object is destroyed 0.1 s after its particle duration.
            Destroy(slideFX, slideFX.GetComponent<ParticleSystem>().main.duration + 0.1f);

            // Ativação Trail
            GetComponentInChildren<AfterimageScript>().enabled = true;

            // Som Derrapada
            AudioManager.instance.PlaySFX("GroundSlide");

            stateManager.SetCurrentState(PlayerStates.SLIDING);
        }

        void Slide() {
            if (!cancelSlide) {
                physCtrl.SetXVel(currentSlideVelocity);
                // Called from FixedUpdate, so Time.deltaTime is the fixed step. At 0.02 s, the
                // slide ends after 15 steps.
                slideTimer += Time.deltaTime;
            }
            if (slideTimer >= slideLength) {
                EndSlide();
            }

        }

        /// <summary>
        /// Stops all motion. A grounded player with Crouch held goes to CROUCHING; a grounded
        /// player without it goes to IDLE; otherwise the player falls.
        /// </summary>
        void EndSlide() {
            physCtrl.SetVelocity(Vector2.zero);

            // AFTERIMAGE STUFF
            GetComponentInChildren<AfterimageScript>().enabled = false;
            
            // STATE SWITCHING STUFF
            if (raycastCont.collisionsInfo.below && stateManager.isGrounded) {
                if (thisPlayer.GetButton("Crouch")) {
                    stateManager.SetCurrentState(PlayerStates.CROUCHING);
                } else {
                    stateManager.SetCurrentState(PlayerStates.IDLE);
                }
            } else {
                stateManager.SetCurrentState(PlayerStates.FALLING);
            }
        }
    }
}
