/*
 * Lists the title screen's menu states; NONE, with value zero, is the default.
 */
namespace LorreNex.FinalSpike
{
    public enum TitleScreenStates
    {
        NONE, MAIN, GAMETYPE, OPTIONS, OPT_MATCHSETTINGS, OPT_SOUNDSETTINGS, CONTROLS, CREDITS
    }
}
