using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;

namespace LorreNex.FinalSpike
{
    // This script manages a bunch of things, including ball movement and scoring
    public class BallScript : Controller2D
    {
        // Keeps track of the number of hits the ball has received before it hits the ground
        private int currentNumHits;
        // Most recently served side
        public static int LastServedSide;

        // To keep track of when we're currently checking for collisions with the ball
        private bool isCheckingCollisions;
        // Keeps track of when the ball has enter's the player's screen view
        private bool inPlay;
        // Keeps track of whether or not the ball scored
        private bool hasScored;

        // A score type for the ball
        private bool ballFault;
        private bool ballOut;

        // A type to check if the ball has been charged by a player sliding through it
        private bool ballCharged;

        // Keeps track of the last ball contact time
        private float lastBallContactTime;
        // Base trail renderer width
        private float defaultTrailRenWidth;
        // Reference to the accessible stun value to be dealt with by any other script
        public static float CurrentStunValue;
        // Keeps track of the last body bump fatigue dealt to player slidings
        public static float BodyBumpFatigue = 1f;
        // Reference to the ball's last spike velocity to revert back to when it hits a net
        Vector2 lastSpikeVelocity;

        // Ball's shadow
        GameObject shadowPrefab;
        GameObject shadow;
        // Object to keep track of the ball's on fire states
        GameObject ballFlames;
        // The ball's charged aura
        GameObject ballAura;

        // Keeps track of the transforms of whatever was contacted so that the ball only contacts whatever it has contacted once
        List<Transform> contactedTransforms;

        // 2 states for the ball
        BallStates currentState;
        BallStates previousState;

        // Reference to the heading guide
        LineRenderer lineRen;
        // Another refernece the trail renderer
        TrailRenderer trailRen;
        // Reference to the ball's animator
        Animator animator;

        public int LastHitID { get { return lastHitID; } }
        public bool InPlay { get { return inPlay; } }
        public bool HasScored { get { return hasScored; } }
        public bool BallFault { get { return ballFault; } }
        public bool BallOut { get { return ballOut; } }
        public bool BallCharged { get { return ballCharged; } }
        public BallStates CurrentState { get { return currentState; } }
        public BallStates PreviousState { get { return previousState; } }

        /// <summary>
        /// -1 marks that no player has hit the ball yet, and scoring reads it as a fault.
        /// </summary>
        int lastHitID = -1;
        float ballBodyHitVelY = 45;

        protected override void Awake()
        {
            base.Awake();
            DOTween.Init();

            animator = GetComponent<Animator>();

            GetComponent<SpriteRenderer>().color = FindObjectOfType<LevelManager>().ballColor;

            // Gets the shadow type thingie
            shadowPrefab = Resources.Load("Prefabs/Game Objects/BallShadow") as GameObject;
            // The shadow is spawned as its own object at y = -8.5, which stays fixed. Only its x
            // position follows the ball.
            shadow = Instantiate(shadowPrefab, new Vector3(transform.position.x, -8.5f, 0), Quaternion.identity);

            lineRen = GetComponent<LineRenderer>();
            trailRen = GetComponent<TrailRenderer>();
            defaultTrailRenWidth = trailRen.startWidth;
            // The trail stays hidden until a player or spiker first touches the ball.
            trailRen.enabled = false;
            trailRen.endColor = Color.clear;

            // Initialize the list
            contactedTransforms = new List<Transform>();

            // set waiting state
            SetCurrentState(BallStates.WAITING);
        }

        protected virtual void FixedUpdate()
        {
            if(physCtrl.CurrentVelocity.y < 0)
                switch(currentState)
                {
                    case BallStates.HITUP:
                        SetCurrentState(BallStates.FALLING);
                        break;
                }

            // If enough time has passed since any contact and there are/is transform(s) in the list... clear the list
            if (Time.timeSinceLevelLoad >= (lastBallContactTime + Time.deltaTime*6) &&
                contactedTransforms.Count > 0 &&
                !isCheckingCollisions)
            {
                contactedTransforms.Clear();
            }

            // Moves the shadow to the same x value as the ball
            if(shadow != null)
            {
                shadow.transform.position = new Vector3(transform.position.x, shadow.transform.position.y, transform.position.z);

                // As the ball goes up, the shadow gets paler
                shadow.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, Mathf.Clamp(Mathf.Abs(shadow.transform.position.y / transform.position.y), .75f, 1));
            }

            // The ball counts as in play only after entering the middle 90% of the view. Before
            // that, Move skips collision scanning.
            if(Camera.main.WorldToViewportPoint(transform.position).x > .05f)
                if(Camera.main.WorldToViewportPoint(transform.position).x < .95f)
                    inPlay = true;

            if(currentState != BallStates.WAITING && currentState != BallStates.SCORED)
                if(ballCharged)
                {
                    // A charged ball falls at 0.55 times the default gravity. The multiplier is
                    // reset and the aura removed as soon as the charge ends.
                    if(physCtrl.CurrentGravityMultiplier == physCtrl.DefaultGravityMultiplier)
                        physCtrl.SetGravityMultiplier(.55f);
                }
                else
                {
                    if(physCtrl.CurrentGravityMultiplier != physCtrl.DefaultGravityMultiplier)
                        physCtrl.SetGravityMultiplier(physCtrl.DefaultGravityMultiplier);

                    if(ballAura != null)
                        Destroy(ballAura);
                }

            if(lineRen.enabled)
                switch(currentState)
                {
                    case BallStates.SPIKED:
                    case BallStates.FSPIKED:
                        lineRen.SetPosition(0, transform.position);
                        break;
                }

            // This runs every frame after scoring. Destroying a null reference is a no-op in
            // Unity.
            if(hasScored)
            {
                // Destroy all the special effects having to do with this ball
                Destroy(ballFlames);
                Destroy(ballAura);
                Destroy(shadow);
            }

            if(!hasScored && !ballFault)
            {
                // The collider is off whenever the ball is outside the horizontal view, so
                // contacts off screen are ignored until a score or a fault takes over.
                if(Camera.main.WorldToViewportPoint(transform.position).x < 0f ||
                    Camera.main.WorldToViewportPoint(transform.position).x > 1f)
                    GetComponent<Collider2D>().enabled = false;
                else
                    GetComponent<Collider2D>().enabled = true;
            }

            // Rising above 2.25 viewport heights after entering play ends the rally as out of
            // bounds, once per ball.
            if(inPlay && !ballOut)
                if(Camera.main.WorldToViewportPoint(transform.position).y >= 2.25f)
                    BallOutOfBounds();

            // While waiting, a spiker found within one unit below the ball launches it as a full
            // spike.
            if(currentState == BallStates.WAITING)
            {
                RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, 1.0f, raycastCont.collMask);
                if(hit)
                {
                    if(hit.transform.GetComponent<PlayerSpike>())
                        ApplySpikerVelocity(hit, false);
                }
            }
        }

        // Overriden move function to cooperate with Raycasting
        public override void Move(Vector2 _deltaMov, bool onPlatform = false)
        {
            // Start by updating everything
            raycastCont.UpdateRaycastOrigins();
            raycastCont.collisionsInfo.Reset();
            raycastCont.collisionsInfo.oldDeltaMovement = _deltaMov;

            if(_deltaMov.x != 0)
                raycastCont.collisionsInfo.facingDir = (int)Mathf.Sign(_deltaMov.x);
            
            // We do this to ensure that delta movement recieving = checking x and y raycast collisions
            if(!hasScored)
            {
                if(inPlay)
                    CollisionScan(ref _deltaMov);

                transform.Translate(_deltaMov);
            }
        }

        // The function to check collisions in 4 directions at once
        protected virtual void CollisionScan(ref Vector2 _deltaMov)
        {
            // This flag stays true during the scan so FixedUpdate does not empty
            // contactedTransforms while it is being used.
            isCheckingCollisions = true;

            float rayLength = 0;

            // Start by updating raycast origins (again)
            raycastCont.UpdateRaycastOrigins();
            
            // Vertical raycast collisions
            float dirY = -1;
            // The downward pass always casts from the bottom edge, because dirY is -1 here. The
            // ray reaches twice the skin width past this frame's vertical movement.
            rayLength = Mathf.Abs(_deltaMov.y) + raycastCont.SkinWidth * 2;

            // Check for downward collisons
            for (int i = 0; i < raycastCont.VRayCount; i++)
            {
                // The downward version of the raycast origin
                Vector2 rayOrigin = dirY == -1 ? raycastCont.raycastOrigins.bottomLeft : raycastCont.raycastOrigins.topLeft;
                // Each ray origin is shifted by this frame's horizontal movement, so the vertical
                // casts test where the ball will be after moving.
                rayOrigin += Vector2.right * (raycastCont.VRaySpacing * i + _deltaMov.x);

                RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.up * dirY, rayLength, raycastCont.collMask);
                Debug.DrawRay(rayOrigin, Vector2.up * rayLength, Color.red);

                // If we had a hit
                if(hit)
                {
                    // If the list doesn't contain the transform, we add it and move the ball (also remember to modify _deltaMov
                    if(!contactedTransforms.Contains(hit.transform))
                    {
                        contactedTransforms.Add(hit.transform);

                        // The vertical movement is clipped to the surface, minus the skin width.
                        // Shortening the ray means later rays only register hits that are closer.
                        _deltaMov.y = (hit.distance - raycastCont.SkinWidth) * dirY;
                        // Update ray length since we concluded a collision
                        rayLength = hit.distance;

                        // Update collisionsInfo
                        raycastCont.collisionsInfo.below = true;

                        ProcessCollisions(hit);
                    }
                    else
                    {
                        isCheckingCollisions = false;
                        return;
                    }
                }
            }

            // Check for upward collisons
            dirY = 1;
            for (int i = 0; i < raycastCont.VRayCount; i++)
            {
                // The upward version of the raycast origin
                Vector2 rayOrigin = dirY == -1 ? raycastCont.raycastOrigins.bottomLeft : raycastCont.raycastOrigins.topLeft;
                rayOrigin += Vector2.right * (raycastCont.VRaySpacing * i + _deltaMov.x);

                RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.up * dirY, rayLength, raycastCont.collMask);
                Debug.DrawRay(rayOrigin, Vector2.up * rayLength, Color.red);

                // If we had a hit
                if(hit)
                {
                    // If the list doesn't contain the transform, we add it and move the ball (also remember to modify _deltaMov)
                    if(!contactedTransforms.Contains(hit.transform))
                    {
                        contactedTransforms.Add(hit.transform);

                        _deltaMov.y = (hit.distance - raycastCont.SkinWidth) * dirY;
                        // Update ray length since we concluded a collision
                        rayLength = hit.distance;

                        // Update collisionsInfo
                        raycastCont.collisionsInfo.above = true;
                        
                        ProcessCollisions(hit);
                    }
                    else
                    {
                        isCheckingCollisions = false;
                        return;
                    }
                }
            }

            // Horizontal raycast collisions
            float dirX = Mathf.Sign(GetComponent<BallPhysicsObject>().CurrentVelocity.x);
            rayLength = Mathf.Abs(_deltaMov.x * dirX) + raycastCont.SkinWidth * 2;

            // A tiny or zero horizontal step still probes one skin width ahead, so contacts that
            // are touching are still found.
            if(Mathf.Abs(_deltaMov.x) < raycastCont.SkinWidth)
                rayLength = raycastCont.SkinWidth;

            for (int i = 0; i < raycastCont.HRayCount; i++)
            {
                // Any value other than -1 casts from the right edge.
                Vector2 rayOrigin = dirX == -1 ? raycastCont.raycastOrigins.bottomLeft : raycastCont.raycastOrigins.bottomRight;
                rayOrigin += Vector2.up * (raycastCont.HRaySpacing * i);

                RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * dirX, rayLength, raycastCont.collMask);
                Debug.DrawRay(rayOrigin, Vector2.right * rayLength, Color.yellow);

                // If we had a hit
                if(hit)
                {
                    // If the list doesn't contain the transform, we add it and move the ball (also remember to modify _deltaMov)
                    if(!contactedTransforms.Contains(hit.transform))
                    {
                        contactedTransforms.Add(hit.transform);

                        _deltaMov.x = (hit.distance - raycastCont.SkinWidth) * dirX;
                        // Update ray length since we concluded a collision
                        rayLength = hit.distance;

                        // Update collisionsInfo
                        raycastCont.collisionsInfo.left = (dirX == -1);
                        raycastCont.collisionsInfo.right = (dirX == 1);

                        ProcessCollisions(hit);
                    }
                    else
                    {
                        isCheckingCollisions = false;
                        return;
                    }
                }
            }

            isCheckingCollisions = false;
        }

        // Gives the ball new velocity based on what it hit
        protected void ProcessCollisions(RaycastHit2D currentHit)
        {
            // Every caller adds the hit transform to the list before calling, so this check passes
            // whenever the scan is the caller. The contact time stamped here is what holds back
            // the list clearing in FixedUpdate.
            if(contactedTransforms.Contains(currentHit.transform))
            {
                lastBallContactTime = Time.timeSinceLevelLoad;
                if(lineRen.enabled)
                    ClearPredictInfo();

                if(currentHit.collider.GetComponent<PlayerInput_State>())
                {
                    trailRen.enabled = true;

                    switch(currentState)
                    {
                        default:
                            // A player counts as sliding if either the current or the previous
                            // state is SLIDING. This lets a slide that has just ended still charge
                            // the ball.
                            if(currentHit.collider.GetComponent<PlayerInput_State>().CurrentState != PlayerStates.SLIDING &&
                                currentHit.collider.GetComponent<PlayerInput_State>().PreviousState != PlayerStates.SLIDING)
                                ApplyHeadbumpVelocity(currentHit);
                            else
                            {
                                if(!ballCharged)
                                    ChargeBall(currentHit);
                                else
                                    ApplyHeadbumpVelocity(currentHit);
                            }
                            break;
                        case BallStates.FSPIKED:
                        case BallStates.PSET:
                        case BallStates.DEFLECTED:
                            // In these fast states, touching a player stuns them unless they are
                            // sliding, or jumping straight out of a slide. Those players charge
                            // the ball, or bump it if it is already charged.
                            switch(currentHit.collider.GetComponent<PlayerInput_State>().CurrentState)
                            {
                                default:
                                    Stun(currentHit);
                                    break;
                                case PlayerStates.SLIDING:
                                    if(!ballCharged)
                                        ChargeBall(currentHit);
                                    else
                                        ApplyHeadbumpVelocity(currentHit);
                                    break;
                                case PlayerStates.JUMPING:
                                    if(currentHit.collider.GetComponent<PlayerInput_State>().PreviousState == PlayerStates.SLIDING)
                                    {
                                        if(!ballCharged)
                                            ChargeBall(currentHit);
                                        else
                                            ApplyHeadbumpVelocity(currentHit);
                                    }
                                    else
                                        Stun(currentHit);
                                    break;
                            }
                            
                            break;
                    }
                }
                else if(currentHit.collider.GetComponent<PlayerSpike>() &&
                        currentHit.collider.GetComponent<PlayerSpike>().enabled)
                {
                    trailRen.enabled = true;

                    if(currentState != BallStates.WAITING)
                        ApplySpikerVelocity(currentHit, currentHit.collider.GetComponentInParent<PlayerInput_State>().ThisPlayer.GetButton("Set"));
                }

                // A player hit from below while the ball is rising stops the climb with a small
                // downward velocity.
                if(currentHit.collider.GetComponent<PlayerInput_State>())
                    if(currentHit.normal.y < 0)
                        if(physCtrl.CurrentVelocity.y > 0)
                            physCtrl.SetYVel(-1);

                // Net hit!
                if(currentHit.transform.tag == "Net" || currentHit.transform.gameObject.layer == 11)
                {
                    trailRen.enabled = false;
                    physCtrl.SetVelocity(-Mathf.Sign(physCtrl.CurrentVelocity.x) * 4, 30);
                    AudioManager.instance.PlaySFX("BallNetWallHit");
                    SetCurrentState(BallStates.HITUP);
                }
                // If we hit what is tagged as a ball scorer...
                else if(currentHit.transform.gameObject.layer == 12)
                    if(Camera.main.WorldToViewportPoint(transform.position).x > 0)
                        if(Camera.main.WorldToViewportPoint(transform.position).x < 1)
                            ScoreBall(currentHit);
                        else
                            BallOutOfBounds(currentHit);
                    else
                        BallOutOfBounds(currentHit);
            }
        }

        // Stuns whoever it is that it collides with
        protected virtual void Stun(RaycastHit2D currentHit)
        {
            trailRen.startWidth = defaultTrailRenWidth;

            // It the hit is detected while ballCharged (second layer aura, overtook)
            gameObject.layer = 10;
            raycastCont.UpdateRaycastCollisionMask();
            ballCharged = false;

            currentHit.transform.GetComponent<PlayerInput_State>().SetCurrentState(PlayerStates.STUNNED);
            AudioManager.instance.PlaySFX("BallPlayerHit");
            // The stunned player is pushed 20 units along the ball's horizontal direction and
            // keeps the ball's vertical speed.
            currentHit.transform.GetComponent<PlayerPhysicsObject>().SetVelocity(20 * Mathf.Sign(physCtrl.CurrentVelocity.x), physCtrl.CurrentVelocity.y);
            SetCurrentState(BallStates.HITUP);
        
            // The ball only rebounds (at 1.25 times the body bump height) when the contact came
            // from below or from the side. A hit from above leaves its velocity as it is.
            if(raycastCont.collisionsInfo.below || raycastCont.collisionsInfo.left || raycastCont.collisionsInfo.right)
                physCtrl.SetVelocity(new Vector2(4 * -currentHit.transform.GetComponent<RaycastController>().collisionsInfo.facingDir, ballBodyHitVelY * 1.25f));
        }

        // Charges up the ball when one player slides through it.
        protected virtual void ChargeBall(RaycastHit2D currentHit)
        {
            trailRen.startColor = currentHit.transform.GetComponentInChildren<SpriteRenderer>().color;

            // Charging pops the ball to the standard body bump height and drifts it 2 units in the
            // player's facing direction.
            physCtrl.SetVelocity(new Vector2(2 * currentHit.transform.GetComponent<RaycastController>().collisionsInfo.facingDir, ballBodyHitVelY));
            GetComponent<AfterimageScript>().enabled = true;
            AudioManager.instance.PlaySFX("FSpikeReady");

            // Enable the ball's charged version with an aura
            ballAura = new GameObject();
            ballAura.transform.SetParent(transform, false);
            ballAura.transform.localPosition = Vector3.zero;
            ballAura.transform.localScale = Vector3.one * 1.25f;
            ballAura.AddComponent<SpriteRenderer>();

            ballAura.GetComponent<SpriteRenderer>().sprite = GetComponent<SpriteRenderer>().sprite;
            ballAura.GetComponent<SpriteRenderer>().color = new Color(1, 0 , 0, .95f);
            ballAura.GetComponent<SpriteRenderer>().sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
            ballAura.GetComponent<SpriteRenderer>().sortingOrder = GetComponent<SpriteRenderer>().sortingOrder - 1;

            // The aura pulses between 1.25 and 1.75 scale every 0.1 seconds, with no end, until
            // the aura is destroyed.
            ballAura.transform.DOScale(Vector3.one * 1.75f, .1f).SetLoops(-1, LoopType.Yoyo);    
            ballCharged = true;

            SetCurrentState(BallStates.HITUP);

            // Destroy the flames if the ball had them
            Destroy(ballFlames);

            AudioManager.instance.PlaySFX("BallPlayerHit");
        }

        // Hits the ball up simple as that
        protected virtual void ApplyHeadbumpVelocity(RaycastHit2D currentHit)
        {
            lastBallContactTime = Time.timeSinceLevelLoad;
            PhysicsObject_Raycast colliderPhysObj = currentHit.transform.GetComponent<PhysicsObject_Raycast>();
            
            trailRen.startColor = currentHit.transform.GetComponentInChildren<SpriteRenderer>().color;

            // A bump from a new player moves the ball back to layer 10. Repeat touches from the
            // same player keep the current layer.
            if(lastHitID != currentHit.transform.GetComponent<PlayerInput_State>().playerID)
            {
                gameObject.layer = 10;
                raycastCont.UpdateRaycastCollisionMask();
            }
                
            if(raycastCont.collisionsInfo.below)
                currentHit.transform.Find("Spiker").GetComponent<Animator>().Play("Set");

            // The ball is lifted one unit, so the next scan does not start inside the player's
            // collider.
            transform.position = new Vector3(transform.position.x, transform.position.y + 1, transform.position.z);

            // Outside WAITING, the bump and the fatigue only apply to hits from below or from the
            // side. The serve bump always applies and adds no fatigue.
            if(currentState != BallStates.WAITING)
            {
                if(raycastCont.collisionsInfo.below || raycastCont.collisionsInfo.left || raycastCont.collisionsInfo.right)
                {
                    // The horizontal speed is the player's facing sign plus half the player's own
                    // x velocity. For example, facing right at 6 gives 1 + 3 = 4.
                    physCtrl.SetVelocity(1 * Mathf.Sign(currentHit.transform.GetComponent<RaycastController>().collisionsInfo.facingDir) + colliderPhysObj.CurrentVelocity.x/2, ballBodyHitVelY);
                    currentHit.transform.GetComponent<PlayerInput_State>().AddFatigue(BodyBumpFatigue/2);
                }
            }
            else
                physCtrl.SetVelocity(1 * Mathf.Sign(currentHit.transform.GetComponent<RaycastController>().collisionsInfo.facingDir) + colliderPhysObj.CurrentVelocity.x/2, ballBodyHitVelY);

            if(GetComponent<AfterimageScript>().enabled)
                GetComponent<AfterimageScript>().enabled = false;

            AudioManager.instance.PlaySFX("BallPlayerHit");
            lastHitID = currentHit.transform.GetComponent<PlayerInput_State>().playerID;
            SetCurrentState(BallStates.HITUP);
        }
        
        // Directs the ball like a spike
        protected virtual void ApplySpikerVelocity(RaycastHit2D currentHit, bool halfSpike)
        {
            trailRen.startColor = currentHit.transform.GetComponent<SpriteRenderer>().color;

            // Get the set reference first
            PlayerSpike col = currentHit.transform.GetComponent<PlayerSpike>();
            // The spiker's collider is switched off so that the same hit cannot fire again while
            // the ball is still overlapping it.
            col.GetComponent<Collider2D>().enabled = false;

            // Then get the set's player reference
            PlayerInput_State colPlayer = currentHit.transform.GetComponentInParent<PlayerInput_State>();
            
            // Set time stamp

            lastBallContactTime = Time.timeSinceLevelLoad;

            // Destroy the ball's flames if it has it
            if(ballFlames != null)
                Destroy(ballFlames);

            // Update last hit ID
            lastHitID = col.PlayerID;

            // More local references
            Vector2 newVelocity = Vector2.zero;
            int movementDirection = col.ParentRaycastCont.collisionsInfo.facingDir;
            Debug.Log("X direction of spiker: " + movementDirection);

            switch(colPlayer.CurrentState)
            {
                case PlayerStates.SETTING:
                    lineRen.enabled = false;

                    currentHit.transform.GetComponent<Animator>().Play("Set");

                    switch(CurrentState)
                    {
                        default:
                            // A charged set doubles the horizontal speed and halves the vertical
                            // speed. For example, a setVelocity of (10, 40) facing left becomes
                            // (-20, 20).
                            newVelocity.x = col.setVelocity.x * movementDirection * (ballCharged ? 2 : 1);
                            newVelocity.y = col.setVelocity.y / (ballCharged ? 2 : 1);
                            Debug.Log("New vel: " + newVelocity);

                            // If the ball happend to be charged when hit, super spikes galore
                            if(ballCharged)
                            {
                                if(!GameObject.FindGameObjectWithTag("EffectsCamera").GetComponent<CameraShake>().IsShaking)
                                    GameObject.FindGameObjectWithTag("EffectsCamera").GetComponent<CameraShake>().StartShake(true);

                                AudioManager.instance.PlaySFX("BallSpike");
                                ballCharged = false;

                                if(ballAura != null)
                                    Destroy(ballAura);

                                // The layer the ball takes depends on the spiker's layer (P1's
                                // maps to 16, P2's to 15). The collision mask must be refreshed
                                // afterwards, or the raycasts keep using the old layer's mask.
                                switch(currentHit.transform.gameObject.layer)
                                {
                                    // Sets them at a conflicting layer :3
                                    case (int)PlayerInput_State.PlayerLayers.P1Layer:
                                        gameObject.layer = 16;
                                        break;
                                    case (int)PlayerInput_State.PlayerLayers.P2Layer:
                                        gameObject.layer = 15;
                                        break;
                                }
                                raycastCont.UpdateRaycastCollisionMask();

                                ballFlames = Instantiate(Resources.Load("Prefabs/Game Objects/VolleyballFlames") as GameObject, transform.position, Quaternion.identity);
                                ballFlames.name = "Flames";

                                ballFlames.GetComponent<SpriteRenderer>().color = currentHit.transform.GetComponent<SpriteRenderer>().color;
                                ballFlames.GetComponent<SpriteRenderer>().sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
                                ballFlames.GetComponent<SpriteRenderer>().sortingOrder = GetComponent<SpriteRenderer>().sortingOrder - 1;

                                float rot_z = Mathf.Atan2(newVelocity.y, newVelocity.x) * Mathf.Rad2Deg;
                                ballFlames.transform.rotation = Quaternion.Euler(Vector3.forward * rot_z);

                                CurrentStunValue = col.spikePower;
                                
                                SetCurrentState(BallStates.PSET);
                            }
                            else
                                SetCurrentState(BallStates.HITUP);
                                
                            break;
                        case BallStates.SPIKED:
                        case BallStates.FSPIKED:
                            // Spiking back a spiked ball reverses the stored spike velocity and
                            // divides its vertical part by 1.5. For example, (20, -30) becomes
                            // (-20, 20).
                            newVelocity.x = -lastSpikeVelocity.x;
                            newVelocity.y = -lastSpikeVelocity.y / 1.5f;

                            switch(currentHit.transform.gameObject.layer)
                            {
                                case (int)PlayerInput_State.PlayerLayers.P1Layer:
                                    gameObject.layer = 16;
                                    break;
                                case (int)PlayerInput_State.PlayerLayers.P2Layer:
                                    gameObject.layer = 15;
                                    break;
                            }
                            raycastCont.UpdateRaycastCollisionMask();

                            ballCharged = false;

                            // This reads currentState before the DEFLECTED transition below, so
                            // the multiplier reflects the incoming spike: 1.25 for a normal spike,
                            // 1.5 for a charged one.
                            CurrentStunValue = col.spikePower * ((currentState == BallStates.SPIKED) ? 1.25f : 1.5f);

                            SetCurrentState(BallStates.DEFLECTED);

                            break;
                    }

                    AudioManager.instance.PlaySFX("BallSetHit");

                    GetComponent<AfterimageScript>().enabled = true;
                    MakeSpikeParticles(currentHit);
                    
                    break;
                case PlayerStates.SPIKING:
                case PlayerStates.AIRSPIKING:
                    // We provide the new velocity appropriately then
                    newVelocity.x = col.spikeVelocity.x * movementDirection * (halfSpike? 0.5f : 1); // If half spiked, it paces at 50%
                    newVelocity.y = col.spikeVelocity.y;

                    // This is stored so that a later set against this spike can send it back.
                    lastSpikeVelocity = newVelocity;

                    // This cast runs along the velocity direction with unlimited length, to draw
                    // the heading guide up to the first surface in the mask. FixedUpdate then
                    // keeps its start point on the ball while it is spiked.
                    RaycastHit2D hit = Physics2D.Raycast(transform.position, newVelocity, Mathf.Infinity, raycastCont.collMask);
                    if(hit.collider != null)
                    {
                        // A fade left from the last guide would recolour and then hide this one.
                        lineRen.DOKill();
                        lineRen.enabled = true;
                        lineRen.SetPositions(new Vector3[2] { transform.position, hit.point });
                        lineRen.startColor = col.GetComponent<SpriteRenderer>().color;
                        lineRen.endColor = Color.white;
                    }

                    GetComponent<AfterimageScript>().enabled = true;
                    AudioManager.instance.PlaySFX("BallSpike");

                    switch(currentHit.transform.gameObject.layer)
                    {
                        // Sets them at a conflicting layer :3
                        case (int)PlayerInput_State.PlayerLayers.P1Layer:
                            gameObject.layer = 16;
                            break;
                        case (int)PlayerInput_State.PlayerLayers.P2Layer:
                            gameObject.layer = 15;
                            break;
                    }
                    raycastCont.UpdateRaycastCollisionMask();

                    if(ballCharged)
                    {
                        ballCharged = false;

                        if(ballAura != null)
                            Destroy(ballAura);

                        SetCurrentState(BallStates.FSPIKED);

                        CurrentStunValue = col.spikePower;

                        ballFlames = Instantiate(Resources.Load("Prefabs/Game Objects/VolleyballFlames") as GameObject, transform.position, Quaternion.identity);
                        ballFlames.name = "Flames";
                        ballFlames.GetComponent<SpriteRenderer>().color = currentHit.transform.GetComponent<SpriteRenderer>().color;
                        ballFlames.GetComponent<SpriteRenderer>().sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
                        ballFlames.GetComponent<SpriteRenderer>().sortingOrder = GetComponent<SpriteRenderer>().sortingOrder - 1;

                        float rot_z = Mathf.Atan2(newVelocity.y, newVelocity.x) * Mathf.Rad2Deg;
                        ballFlames.transform.rotation = Quaternion.Euler(Vector3.forward * rot_z);

                        MakeSpikeParticles(currentHit);
                    }
                    else
                    {
                        MakeSpikeParticles(currentHit);

                        SetCurrentState(BallStates.SPIKED);
                    }

                    if(GameObject.FindGameObjectWithTag("EffectsCamera"))
                        if(!GameObject.FindGameObjectWithTag("EffectsCamera").GetComponent<CameraShake>().IsShaking)
                            GameObject.FindGameObjectWithTag("EffectsCamera").GetComponent<CameraShake>().StartShake(true);

                    break;
            }
            
            // The ball's velocity is overwritten here whatever the player's state is. If the
            // player is in none of the listed states, the ball stops dead.
            physCtrl.SetVelocity(newVelocity);
        }

        // Does the ball scoring thing if FINALLY hit the resulting targets
        void ScoreBall(RaycastHit2D currentHit)
        {
            // Make sure it's not slowed down
            if(GetComponentInChildren<SlowdownScript>().isSlowedDown)
                GetComponentInChildren<SlowdownScript>().ForceStopSlowdown();

            physCtrl.SetGravityMultiplier(0f);
            physCtrl.SetVelocity(Vector2.zero);
            lastBallContactTime = Time.timeSinceLevelLoad;

            // This assumes a child named SlowdownRange still exists. A second call after it has
            // been destroyed fails here.
            Destroy(transform.Find("SlowdownRange").gameObject);
            trailRen.endColor = Color.clear;

            // The guard makes scoring happen once: later calls only repeat the freeze and cleanup
            // above.
            if(!hasScored && GameManager.Instance != null)
            {
                hasScored = true;

                // On the ground
                if(currentHit.transform.gameObject.layer == 12)
                    AudioManager.instance.PlaySFX("BallGroundHit_" + ((currentState == BallStates.FSPIKED || currentState == BallStates.SPIKED) ? "Hard" : "Soft"));
                // On the net
                else if(currentHit.transform.tag == "Net")
                    AudioManager.instance.PlaySFX("BallGroundHit_" + ((currentState == BallStates.FSPIKED || currentState == BallStates.SPIKED) ? "Hard" : "Soft"));

                // Check to see if it was a fault... bc it like never touched a Player ever (start from a fresh game)
                if(lastHitID == -1)
                    ballFault = true;

               GetComponent<Collider2D>().enabled = false;
               if(ballAura != null)
                    Destroy(ballAura);

               GameManager.Instance.ScoreBall();
               SetCurrentState(BallStates.SCORED); 

               GetComponent<SpriteRenderer>().DOFade(0, .5f);
            }
        }

        // Simple type of goal for the ball (should be avoided at all costs really >:3)
        void BallOutOfBounds()
        {
            ballOut = true;

            // Make sure it's not slowed down
            if(GetComponentInChildren<SlowdownScript>().isSlowedDown)
                GetComponentInChildren<SlowdownScript>().ForceStopSlowdown();

            physCtrl.SetGravityMultiplier(0f);
            physCtrl.SetVelocity(Vector2.zero);
            lastBallContactTime = Time.timeSinceLevelLoad;

            Destroy(transform.Find("SlowdownRange").gameObject);
            trailRen.endColor = Color.clear;

            if(!hasScored && GameManager.Instance != null)
            {
                hasScored = true;

                GetComponent<Collider2D>().enabled = false;
                if(ballAura != null)
                    Destroy(ballAura);

                GameManager.Instance.BallOutOfBounds();
                SetCurrentState(BallStates.OUTOFBOUNDS); 

                GetComponent<SpriteRenderer>().DOFade(0, .5f);
            }
        }

        // Simple type of goal for the ball (should be avoided at all costs really >:3) THIS TIME WITH BALL HIT (to check for sizzles)
        void BallOutOfBounds(RaycastHit2D currentHit)
        {
            ballOut = true;

            // Make sure it's not slowed down
            if(GetComponentInChildren<SlowdownScript>().isSlowedDown)
                GetComponentInChildren<SlowdownScript>().ForceStopSlowdown();

            physCtrl.SetGravityMultiplier(0f);
            physCtrl.SetVelocity(Vector2.zero);
            lastBallContactTime = Time.timeSinceLevelLoad;

            Destroy(transform.Find("SlowdownRange").gameObject);
            trailRen.endColor = Color.clear;

            if(!hasScored && GameManager.Instance != null)
            {
                hasScored = true;

                // On the ground
                if(currentHit.transform.gameObject.layer == 12)
                    AudioManager.instance.PlaySFX("BallGroundHit_" + ((currentState == BallStates.FSPIKED || currentState == BallStates.SPIKED) ? "Hard" : "Soft"));
                // On the net
                else if(currentHit.transform.tag == "Net")
                    AudioManager.instance.PlaySFX("BallGroundHit_" + ((currentState == BallStates.FSPIKED || currentState == BallStates.SPIKED) ? "Hard" : "Soft"));

                // Check to see if it was a fault... bc it like never touched a Player ever (start from a fresh game)
                if(lastHitID == -1)
                    ballFault = true;

               GetComponent<Collider2D>().enabled = false;
               if(ballAura != null)
                    Destroy(ballAura);

               GameManager.Instance.BallOutOfBounds();
               SetCurrentState(BallStates.OUTOFBOUNDS); 

               GetComponent<SpriteRenderer>().DOFade(0, .5f);
            }
        }

        // A simple function to set sets and check for the lastest staes
        public void SetCurrentState(BallStates newState)
        {
            // Setting the same state again does nothing, so the exit and entry effects below run
            // once per change.
            if(currentState != newState)
            {
                previousState = currentState;
                currentState = newState;

                switch(previousState)
                {
                    // Leaving WAITING restores gravity, turns off the serve line for
                    // LastServedSide, and calls StopGameClock(false) on the GameManager.
                    case BallStates.WAITING:
                        physCtrl.SetGravityMultiplier(physCtrl.DefaultGravityMultiplier);

                        foreach(ServeLineScript sls in FindObjectsOfType<ServeLineScript>())
                            if(sls.ID == LastServedSide)
                                sls.Deactivate();

                        GameManager.Instance.StopGameClock(false);
                        break;
                    case BallStates.FSPIKED:
                    case BallStates.PSET:
                    case BallStates.DEFLECTED:
                        Destroy(ballFlames);
                        trailRen.startWidth = defaultTrailRenWidth;
                        break;
                }

                switch(currentState)
                {
                    case BallStates.WAITING:
                        physCtrl.SetGravityMultiplier(0);
                        physCtrl.SetVelocity(Vector2.zero);
                        break;
                    case BallStates.HITUP:
                        animator.Play("HitUp");

                        gameObject.layer = 10;
                        raycastCont.UpdateRaycastCollisionMask();
                        break;
                    case BallStates.FSPIKED:
                    case BallStates.PSET:
                    case BallStates.DEFLECTED:
                        // The width doubles on entry, and leaving these states resets it to the
                        // default. A move between two of these states resets the width and then
                        // doubles it again.
                        trailRen.startWidth *= 2;
                        break;
                }
            }
        }

        // Cleanly fades away the prediction line
        public void ClearPredictInfo()
        {
            // The guide fades out over half a second and is then disabled. Until the fade
            // finishes, lineRen.enabled is still true.
            lineRen.DOColor(new Color2(lineRen.startColor, lineRen.endColor), new Color2(Color.clear, Color.clear), 0.5f).OnComplete(() => 
            {
                lineRen.enabled = false;   
            });
        }

        // Creates spike-like particles
        void MakeSpikeParticles(RaycastHit2D currentHit)
        {
            GameObject newParticles = Instantiate(Resources.Load("Prefabs/Game Objects/SpikeParticles") as GameObject,
                                                    new Vector3(transform.position.x, transform.position.y, -5.5f),
                                                    Quaternion.identity);
            newParticles.name = "SpikeParticles";

            var colPartsMain = newParticles.GetComponent<ParticleSystem>().main;
            var colPartsColOverLifetime = newParticles.GetComponent<ParticleSystem>().colorOverLifetime;

            colPartsMain.startColor = currentHit.transform.GetComponent<SpriteRenderer>().color; 
            colPartsColOverLifetime.color = new ParticleSystem.MinMaxGradient(currentHit.transform.GetComponent<SpriteRenderer>().color, Color.clear);
            
            // The particle object is destroyed 0.1 seconds after the system's duration.
            Destroy(newParticles, newParticles.GetComponent<ParticleSystem>().main.duration + .1f);
        }

        /// <summary>
        /// The shadow and flames are separate scene objects, so they have to be destroyed with the
        /// ball. The aura is a child and goes with it automatically.
        /// </summary>
        private void OnDestroy()
        {
            Destroy(shadow);
            Destroy(ballFlames);
        }
    }
}
