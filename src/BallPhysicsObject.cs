/*
 * The ball keeps its velocity and moves through Controller2D each physics step, with no gravity
 * until currentGravityMultiplier is raised from zero.
 */
using UnityEngine;

public class BallPhysicsObject : PhysicsObject_Raycast
{
    protected override void Awake()
    {
        cont2D = GetComponent<Controller2D>();
        raycastCont = GetComponent<RaycastController>();

        defaultGravityMultiplier = 0.45f;
        currentGravityMultiplier = 0f;
    }

    protected override void FixedUpdate()
    {
        currentVelocity.y += gravity * currentGravityMultiplier * Time.deltaTime;
        cont2D.Move(currentVelocity * Time.deltaTime, false);
    }
}
