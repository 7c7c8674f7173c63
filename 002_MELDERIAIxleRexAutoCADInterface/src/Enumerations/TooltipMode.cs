/*
 * Tooltip behaviour chosen through IEditor.ToggleTooltipMode: off, default or custom.
 */
namespace MELDERIA.IxleRex.AutoCADInterface.Enumerations
{
    public enum TooltipMode
    {
        Off,
        Default,
        Custom
    }
}
