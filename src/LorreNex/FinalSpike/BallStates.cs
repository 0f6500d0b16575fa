/*
 * Lists the ball's states, numbered from zero in the order declared.
 */
namespace LorreNex.FinalSpike
{
    public enum BallStates
    {
        WAITING, HITUP, FALLING, SPIKED, FSPIKED, PSET, DEFLECTED, SCORED, OUTOFBOUNDS
    }
}
