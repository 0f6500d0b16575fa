/*
 * Controls a player's hand hitbox for spikes and sets: it reads the Spike and Set buttons from the
 * player's Rewired controller, puts the state machine into SPIKING, AIRSPIKING or SETTING, and
 * swings the hand with DOTween rotations. Init must run before FixedUpdate, since it caches the
 * parent's state, raycast and physics components and the controller. A swing enables the collider
 * and trail and tweens the hand out; ReturnPos then disables the collider and tweens the hand back
 * to zero, after which EndSpike picks the next state.
 */
using UnityEngine;
using DG.Tweening;
using Rewired;

namespace LorreNex.FinalSpike
{
    public class PlayerSpike : MonoBehaviour
    {
        /// <summary>
        /// Fraction of spikeSwingSpeed that Set waits before enabling the hitbox.
        /// </summary>
        public float spikeActivateTime = 0.25f;

        private int playerID;

        [Header("Config")]
        public float spikePower;
        public float spikeSwingSpeed;
        public float spikeResetSpeed;
        public float stunTime;
        public Vector2 setVelocity;
        public Vector2 spikeVelocity;

        private Animator animCtrl;
        private TrailRenderer trail;
        private Collider2D coll2D;
        private Player thisPlayer;
        private PlayerInput_State stateManager;
        private RaycastController parentRaycastCont;
        private PhysicsObject_Raycast physCtrl;
        private bool handSwingUp;

        public RaycastController ParentRaycastCont { get { return parentRaycastCont; } }
        public int PlayerID { get { return playerID; } }
        /// <summary>
        /// Mirrors the collider, so it is true only between ActivateSpike and DeactivateSpike.
        /// </summary>
        public bool HandActive { get { return coll2D.enabled; } }
        public bool HandSwingUp { get { return handSwingUp; } }

        private void Awake()
        {
            DOTween.Init();
        }

        public void Init(float spikePwr, float swingSpd, float resetSpd, float stunTm, float setX, float setY, float spikeX, float spikeY)
        {
            //initialize variables
            stateManager = GetComponentInParent<PlayerInput_State>();
            // The raycast and physics components are read from the object holding
            // PlayerInput_State, not from the hand.
            parentRaycastCont = stateManager.GetComponent<RaycastController>();
            animCtrl = GetComponent<Animator>();
            trail = GetComponentInChildren<TrailRenderer>();
            physCtrl = stateManager.GetComponent<PhysicsObject_Raycast>();
            coll2D = GetComponent<Collider2D>();
            playerID = stateManager.playerID;
            // The hitbox starts off; only ActivateSpike enables it during a swing.
            coll2D.enabled = false;

            //Initialize Rewired controller reference
            switch (playerID)
            {
                // Player IDs 0 and 1 map to the two controller players; any other ID leaves
                // thisPlayer unassigned.
                case 0:
                    thisPlayer = ControllerManager.player1;
                    break;
                case 1:
                    thisPlayer = ControllerManager.player2;
                    break;
                default:
                    break;
            }

            //assign config values
            this.spikePower = spikePwr;
            this.spikeSwingSpeed = swingSpd;
            this.spikeResetSpeed = resetSpd;
            this.stunTime = stunTm;
            this.setVelocity.x = setX;
            this.setVelocity.y = setY;
            this.spikeVelocity.x = spikeX;
            this.spikeVelocity.y = spikeY;

            //assign trail variables
            Color trailColor = stateManager.DefaultColor;
            // The trail uses the player's colour at half opacity for both ends.
            trailColor.a = 0.5f;
            trail.startColor = trailColor;
            trail.endColor = trail.startColor;
            trail.enabled = false;
        }

        private void FixedUpdate()
        {
            // Input is ignored while paused. Spike is checked before Set, so pressing both in one
            // tick lets only Spike through, since its new state is not in Set's list, except from
            // FASTFALLING, which Spike leaves unchanged.
            if (!PauseManager.IsPaused)
            {
                if (thisPlayer.GetButtonDown("Spike"))
                {
                    //spike condition check
                    switch (stateManager.CurrentState)
                    {
                        case PlayerStates.IDLE:
                        case PlayerStates.RUNNING:
                        case PlayerStates.JUMPING:
                        case PlayerStates.FALLING:
                        case PlayerStates.FASTFALLING:
                            Spike();
                            break;
                        default:
                            break;
                    }
                }

                if (thisPlayer.GetButtonDown("Set"))
                {
                    //set condition check
                    switch (stateManager.CurrentState)
                    {
                        case PlayerStates.IDLE:
                        case PlayerStates.CROUCHING:
                        case PlayerStates.RUNNING:
                        case PlayerStates.JUMPING:
                        case PlayerStates.FALLING:
                        case PlayerStates.FASTFALLING:
                            Set();
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        public void Set()
        {
            // With spikeSwingSpeed 0.2 and spikeActivateTime 0.25, the hitbox turns on 0.05 s into
            // the swing.
            Invoke("ActivateSpike", spikeSwingSpeed * spikeActivateTime);
            // The hand snaps to -180 times facingDir and then sweeps to -45 times facingDir over
            // twice the swing time, which mirrors the arc for the other facing.
            transform.localRotation = Quaternion.Euler(0, 0, -180 * parentRaycastCont.collisionsInfo.facingDir);
            stateManager.SetCurrentState(PlayerStates.SETTING);
            transform.DOLocalRotate(new Vector3(0, 0, -45 * parentRaycastCont.collisionsInfo.facingDir), spikeSwingSpeed * 2.0f).OnComplete(() => ReturnPos(true));
            AudioManager.instance.PlaySFX("SpikeSwing");
        }

        public void Spike()
        {
            // Restarts the hand animator on its Idle state before the roll.
            animCtrl.GetComponent<Animator>().Play("Idle");

            // FASTFALLING passes the input check but matches no case here, so the swing runs with
            // the state unchanged.
            switch (stateManager.CurrentState)
            {
                case PlayerStates.IDLE:
                case PlayerStates.RUNNING:
                    stateManager.SetCurrentState(PlayerStates.SPIKING);
                    break;
                case PlayerStates.JUMPING:
                case PlayerStates.FALLING:
                    stateManager.SetCurrentState(PlayerStates.AIRSPIKING);
                    break;
                default:
                    break;
            }

            Invoke("ActivateSpike", 0);

            //roll hand
            transform.DOLocalRotate(Vector3.forward * -90 * parentRaycastCont.collisionsInfo.facingDir, spikeSwingSpeed).OnComplete(() => ReturnPos(true));
            AudioManager.instance.PlaySFX("SpikeSwing");
        }

        public void ForceEndSpike()
        {
            // Only disables the hitbox; the rotation tween keeps running, so ReturnPos and
            // EndSpike still follow.
            DeactivateSpike();
        }

        public void ChangePos(Vector3 newLocalPos)
        {
            transform.localPosition = newLocalPos;
        }

        private void ReturnPos(bool disableHand)
        {
            if (disableHand)
                DeactivateSpike();

            // EndSpike runs only once the hand is back at zero rotation, spikeResetSpeed seconds
            // later.
            transform.DOLocalRotate(new Vector3(0, 0, 0), spikeResetSpeed).OnComplete(() => EndSpike());
        }

        private void EndSpike()
        {
            handSwingUp = false;
            trail.enabled = false;
            // On the ground, crouch input wins over movement, any nonzero horizontal speed gives
            // RUNNING and otherwise IDLE; in the air the spike ends in FALLING.
            if (parentRaycastCont.collisionsInfo.below && stateManager.isGrounded)
            {
                if (thisPlayer.GetButton("Crouch"))
                    stateManager.SetCurrentState(PlayerStates.CROUCHING);
                else if (physCtrl.CurrentVelocity.x != 0)
                    stateManager.SetCurrentState(PlayerStates.RUNNING);
                else
                    stateManager.SetCurrentState(PlayerStates.IDLE);
            }
            else
            {
                stateManager.SetCurrentState(PlayerStates.FALLING);
            }
        }

        private void ActivateSpike()
        {
            coll2D.enabled = true;
            trail.enabled = true;
        }

        private void DeactivateSpike()
        {
            handSwingUp = true;
            coll2D.enabled = false;
        }
    }
}
