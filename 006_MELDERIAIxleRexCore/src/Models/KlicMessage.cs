using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.Core.Enumerations;

namespace MELDERIA.IxleRex.Core.Models
{
    /// <summary>
    /// Defines a KlicMessage.
    /// </summary>
    public class KlicMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="KlicMessage"/> class.
        /// </summary>
        /// <param name="border">The project border.</param>
        /// <param name="name">The project name.</param>
        /// <param name="type">The project type.</param>
        /// <param name="klicNumber">The KLIC number.</param>
        public KlicMessage(IPolyline border, string name, string type, string klicNumber)
        {
            Border = border;
            Name = name;
            KlicNumber = klicNumber;

            // Parsing is case sensitive and also accepts numeric strings, so "3" becomes the value
            // 3 even if no member is defined for it.
            if (Enum.TryParse(type, out KlicMessageType typeMessage))
            {
                Type = typeMessage;
                return;
            }

            // Unknown, null or empty type strings all end up as Unknown instead of throwing.
            Type = KlicMessageType.Unknown;
        }

        /// <summary>
        /// Gets the project border.
        /// </summary>
        public IPolyline Border { get; }

        /// <summary>
        /// Gets the project name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the type of the project.
        /// </summary>
        public KlicMessageType Type { get; }

        /// <summary>
        /// Gets the klic number.
        /// </summary>
        public string KlicNumber { get;  }
    }
}
