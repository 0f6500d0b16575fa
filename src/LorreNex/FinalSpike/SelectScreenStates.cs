/*
 * Lists the select screen's states, numbered from zero in the order declared.
 */
namespace LorreNex.FinalSpike
{
    public enum SelectScreenStates
    {
        SETUP, CHARASELECT, CHARASELECTCANCEL, STAGESELECT, STAGESELECT_RANDOMIZING, END
    }
}
