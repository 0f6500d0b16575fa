/*
 * Lists the match phases; PauseManager allows pausing only in PLAY.
 */
namespace LorreNex.FinalSpike
{
    public enum GameStates
    {
        NONE, PREGAME, PLAY, GAMEEND
    }
}
