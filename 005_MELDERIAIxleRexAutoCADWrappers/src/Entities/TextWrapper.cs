/*
 * Wraps either an MText or a DBText behind one IText interface. Style name, height and text
 * content are captured at construction, and a flag records which kind was wrapped.
 * CreateObjectItem builds a report item from these snapshots and the live colour, layer, linetype
 * and line weight. UpdateStyle unwraps the matching AutoCAD type through the transaction to change
 * style, height and the annotative flag.
 */
using Autodesk.AutoCAD.DatabaseServices;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.Data.DataModels.Checker;
using MELDERIA.IxleRex.Interfaces.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;

namespace MELDERIA.IxleRex.AutoCADWrappers.Entities
{
    public class TextWrapper : EntityWrapper, IText
    {
        private readonly double _textHeight;
        private readonly Entity _text;
        private readonly string _textValue;

        public TextWrapper(MText text) : base(text)
        {
            TextStyle = text.TextStyleName;
            _textHeight = text.TextHeight;
            _text = text;
            _textValue = text.Text;
            // _isMText picks the concrete type that UpdateStyle unwraps to, and the two branches
            // there must match these constructors.
            _isMText = true;
        }

        public TextWrapper(DBText text)
            : base(text)
        {
            TextStyle = text.TextStyleName;
            _textHeight = text.Height;
            _text = text;
            _textValue = text.TextString;
            _isMText = false;
        }

        public string TextStyle { get; }
        private readonly bool _isMText;
        public override IObjectItem CreateObjectItem(string source, bool isExternal)
        {
            // The label combines the DXF class name and the captured text, e.g. "MTEXT [Pump 1]".
            // Line weight is stored in hundredths of a millimetre, so LineWeight025 (25) becomes
            // 0.25. The ByLayer and ByBlock values are negative and come out as small negative
            // numbers.
            var objectItem = new ObjectItem(NLCSEntityType.Text, Handle, AutoCADWrappers.Extensions.Conversions.ConvertToEntityColor(_text.ColorIndex, _text.Color, _text.Transparency),
                $"{_text.ObjectId.ObjectClass.DxfName} [{_textValue}]", _text.Layer, _text.Linetype,
                ((int)_text.LineWeight)/100.0, source, isExternal, _textHeight, TextStyle);
            return objectItem;
        }

        /// <summary>
        /// A textHeightValue of zero or less keeps the current height. The style and annotative
        /// state are always set.
        /// </summary>
        public void UpdateStyle(IDatabase database, ITransaction transaction, long styleHandle, double textHeightValue, bool annotative)
        {
            if (_isMText)
            {
                // The using declaration disposes the unwrapped object when the branch ends.
                using var mText = this.Unwrap<MText>(transaction);
                mText.TextStyleId = (ObjectId)database.ConvertToObjectId(styleHandle);
                if (textHeightValue > 0)
                {
                    mText.TextHeight = textHeightValue;
                }
                mText.Annotative = annotative ? AnnotativeStates.True : AnnotativeStates.False;
            }
            else
            {
                using var dbtext = this.Unwrap<DBText>(transaction);
                dbtext.TextStyleId = (ObjectId)database.ConvertToObjectId(styleHandle);
                if (textHeightValue > 0)
                {
                    dbtext.Height = textHeightValue;
                }
                dbtext.Annotative = annotative ? AnnotativeStates.True : AnnotativeStates.False;
            }
        }
    }
}
