namespace LorreNex.FinalSpike
{
    public enum GameType
    {
        // No game type chosen yet; the select screen reads this state as NULL, the rest as NONE.
        NONE, NULL = NONE, VS_SINGLES, PRACTICE
    }
}
