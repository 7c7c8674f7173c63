using System.Collections.Generic;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    /// <summary>
    /// Shows messages by resource key, so the text can be translated.
    /// </summary>
    public interface IMessageHandler
    {
        /// <summary>
        /// Shows a message and returns the selected option.
        /// </summary>
        IMessageOption ShowMessage(IEnumerable<IMessageOption> options, string messageKey);

        /// <summary>
        /// Shows a message with parameters (e.g. to insert a specific drawing name in the message) and returns the selected option.
        /// </summary>
        IMessageOption ShowMessage(IEnumerable<IMessageOption> options, string messageKey, params string[] parameters);
    }
}
