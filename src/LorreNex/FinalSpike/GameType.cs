namespace LorreNex.FinalSpike
{
    public enum GameType
    {
        NONE, NULL, VS_SINGLES, PRACTICE
    }
}
