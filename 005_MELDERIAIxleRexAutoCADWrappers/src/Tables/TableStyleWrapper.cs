/*
 * Pairs a native TableStyle with its title, header and data text styles and a name. The cell
 * margins are read live from the native style. StyleHandle is set separately, and it is the value
 * TableWrapper.SetStyle resolves to assign this style to a table.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Tables;
using MELDERIA.IxleRex.AutoCADWrappers.Documents;
using MELDERIA.IxleRex.AutoCADWrappers.Extensions;

namespace MELDERIA.IxleRex.AutoCADWrappers.Tables
{
    public class TableStyleWrapper : DBObjectWrapper, ITableStyle
    {
        private readonly TableStyle _tableStyle;
        public TableStyleWrapper(TableStyle tableStyle, ITableTextStyle textStyleTitle, ITableTextStyle textStyleHeader, ITableTextStyle textStyleData, string name) : base(tableStyle)
        {
            _tableStyle = tableStyle;
            TextStyleTitle = textStyleTitle;
            TextStyleHeader = textStyleHeader;
            TextStyleData = textStyleData;
            Name = name;
        }

        public string Name { get; }

        public ITableTextStyle TextStyleTitle { get; }

        public ITableTextStyle TextStyleHeader { get; }

        public ITableTextStyle TextStyleData { get; }

        public double CellMarginHorizontal => _tableStyle.HorizontalCellMargin;

        public double CellMarginVertical => _tableStyle.VerticalCellMargin;

        /// <summary>
        /// Stays 0 until a caller sets it, and SetStyle converts it to an ObjectId.
        /// </summary>
        public long StyleHandle { get; set; }
    }
}
