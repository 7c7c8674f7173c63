using System;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface IMessageOption
    {
        /// <summary>
        /// Action to execute when the option gets selected.
        /// </summary>
        Action Action { get; }
        
        /// <summary>
        /// Is this the default option in case the user closes the response window.
        /// </summary>
        bool IsDefault { get; }

        /// <summary>
        /// Is this option typically displayed in a more prominent way than others.
        /// </summary>
        bool IsPrimary { get; }

        /// <summary>
        /// The enum value that identifies this option to the caller once it is returned.
        /// </summary>
        Enum Option { get; }
    }
}
