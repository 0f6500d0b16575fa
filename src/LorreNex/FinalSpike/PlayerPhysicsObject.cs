/*
 * Runs a player's vertical physics each fixed step and moves the PlayerInput_State machine between
 * airborne and landed states using the raycast collision flags. FixedUpdate applies landing or
 * falling transitions, zeroes vertical speed on any floor or ceiling contact, then adds gravity
 * and passes the step's displacement to the 2D controller.
 */
using UnityEngine;

namespace LorreNex.FinalSpike
{
    [RequireComponent(typeof(PlayerInput_State))]
    public class PlayerPhysicsObject : PhysicsObject_Raycast
    {
        protected PlayerInput_State stateManager;

        protected override void Awake()
        {
            base.Awake();
            // RequireComponent guarantees a PlayerInput_State on this GameObject, so this lookup
            // finds one.
            stateManager = GetComponent<PlayerInput_State>();
        }

        protected override void FixedUpdate()
        {
            // Contact above or below ends vertical motion, but only contact below with isGrounded
            // set can trigger a landing transition.
            if (raycastCont.collisionsInfo.above || raycastCont.collisionsInfo.below)
            {
                if (raycastCont.collisionsInfo.below)
                {
                    if (stateManager.isGrounded)
                    {
                        switch (stateManager.CurrentState)
                        {
                            case PlayerStates.NONE:
                                break;
                            case PlayerStates.IDLE:
                                break;
                            case PlayerStates.CROUCHING:
                                break;
                            case PlayerStates.RUNNING:
                                break;
                            case PlayerStates.JUMPING:
                                break;
                            // Falling, fast falling and air spiking all land into IDLE; the ground
                            // states and SPIKING keep their state.
                            case PlayerStates.FALLING:
                                stateManager.SetCurrentState(PlayerStates.IDLE);
                                break;
                            case PlayerStates.FASTFALLING:
                                stateManager.SetCurrentState(PlayerStates.IDLE);
                                break;
                            case PlayerStates.SPIKING:
                                break;
                            case PlayerStates.AIRSPIKING:
                                stateManager.SetCurrentState(PlayerStates.IDLE);
                                break;
                            case PlayerStates.SETTING:
                                // A set started while falling lands into IDLE; a set started from
                                // the ground keeps SETTING until PlayerSpike's EndSpike replaces
                                // it.
                                if (stateManager.PreviousState == PlayerStates.FALLING)
                                    stateManager.SetCurrentState(PlayerStates.IDLE);
                                break;
                            case PlayerStates.ATTACKSTUN:
                                break;
                            case PlayerStates.WINORLOSE:
                                break;
                            default:
                                break;
                        }
                    }
                }
                // Ceiling hits also reach this line, so upward speed is cancelled when the
                // player's head touches something.
                currentVelocity.y = 0;
            }
            else
            {
                // With no contact, NONE, IDLE, RUNNING and JUMPING switch to FALLING once vertical
                // speed turns negative, as at a jump's apex; every other state keeps its state in
                // the air.
                switch (stateManager.CurrentState)
                {
                    case PlayerStates.NONE:
                        if (currentVelocity.y < 0)
                            stateManager.SetCurrentState(PlayerStates.FALLING);
                        break;
                    case PlayerStates.IDLE:
                        if (currentVelocity.y < 0)
                            stateManager.SetCurrentState(PlayerStates.FALLING);
                        break;
                    case PlayerStates.CROUCHING:
                        break;
                    case PlayerStates.RUNNING:
                        if (currentVelocity.y < 0)
                            stateManager.SetCurrentState(PlayerStates.FALLING);
                        break;
                    case PlayerStates.JUMPING:
                        if (currentVelocity.y < 0)
                            stateManager.SetCurrentState(PlayerStates.FALLING);
                        break;
                    case PlayerStates.FALLING:
                        break;
                    case PlayerStates.FASTFALLING:
                        break;
                    case PlayerStates.SPIKING:
                        break;
                    case PlayerStates.AIRSPIKING:
                        break;
                    case PlayerStates.SETTING:
                        break;
                    case PlayerStates.ATTACKSTUN:
                        break;
                    case PlayerStates.WINORLOSE:
                        break;
                    default:
                        break;
                }
            }

            // Gravity is added after zeroing, so a grounded body still passes one step of gravity
            // to Move; inside FixedUpdate Time.deltaTime is the fixed step, so with gravity -20,
            // multiplier 1 and a 0.02 s step speed drops by 0.4 per tick.
            currentVelocity.y += gravity * currentGravityMultiplier * Time.deltaTime;
            cont2D.Move(currentVelocity * Time.deltaTime, false);
        }
    }
}
