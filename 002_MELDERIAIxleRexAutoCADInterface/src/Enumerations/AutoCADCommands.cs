namespace MELDERIA.IxleRex.AutoCADInterface.Enumerations
{
    /// <summary>
    /// Holds all used commands in IxleRex
    /// </summary>
    public enum AutoCADCommands
    {
        //DRAWING
        BHatch,
        /// <summary>
        /// Sends hatches behind the other entities.
        /// </summary>
        HatchToBack,
        /// <summary>
        /// Opens the dialog for editing block attributes.
        /// </summary>
        DDATTE,

        //CREATE
        TEXT,
        DIM,
        MLEADER,

        //MODIFY
        Properties, 

        //OTHER
        BSave,
        BClose,
        QSave, 
        Close,
        ColorCyan,
        Undo,
        All
    }
}
