/*
 * Describes one style to be checked by font name, style name and NlcsStyleType. All three values
 * are fixed by the constructor and have no setters.
 */
using MELDERIA.IxleRex.Interfaces.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;

namespace MELDERIA.IxleRex.Data.DataModels.Checker
{
    public class StyleItem : IStyleItem
    {
        public StyleItem(string fontName, string name, NlcsStyleType type)
        {
            FontName = fontName;
            Name = name;
            Type = type;
        }

        public string FontName { get; }

        public string Name { get; }

        public NlcsStyleType Type { get; }
    }
}
