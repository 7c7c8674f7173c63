/*
 * Edits the text settings of one row type in a native TableStyle. Each setter caches its value and
 * writes it straight to the style for that row type. Getters return only the cached value, so they
 * give null or 0 until they are set, whatever the style already holds.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADInterface.Tables;
using MELDERIA.IxleRex.AutoCADWrappers.Extensions;
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.AutoCADWrappers.Tables
{
    public class TableTextStyleWrapper : ITableTextStyle
    {
        private readonly IDatabase _database;
        private readonly TableStyle _tableStyle;
        /// <summary>
        /// Stored as an int because the TableStyle setters used here take the row type as an int.
        /// </summary>
        private readonly int _rowType;

        private IEntityColor _color;
        private long _textStyleHandle;
        private double _height;

        public TableTextStyleWrapper(IDatabase database, TableStyle tableStyle, TableRowType rowType)
        {
            _database = database;
            _tableStyle = tableStyle;
            _rowType = (int)rowType;
        }

        public IEntityColor Color
        {
            get => _color;
            set
            {
                _color = value;
                var color = _color.ConvertToAutoCADColor();
                _tableStyle.SetColor(color, _rowType);
            }
        }

        public long TextStyleHandle
        {
            get => _textStyleHandle;
            set
            {
                _textStyleHandle = value;
                // The handle has to become an ObjectId in this database before the style can refer
                // to the text style record.
                var textStyleId = _database.ConvertToObjectId(_textStyleHandle);
                _tableStyle.SetTextStyle((ObjectId)textStyleId, _rowType);
            }
        }

        public double Height
        {
            get => _height;
            set
            {
                _height = value;
                _tableStyle.SetTextHeight(_height, _rowType);
            }
        }
    }
}
