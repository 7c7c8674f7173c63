/*
 * Fills a native AutoCAD table from a sequence of items, with one column definition per field. Row
 * 0 is left for SetTitle. Generate either adds a header row and one row per item, or, when
 * flipped, puts the headers down column 0 and adds one column per item. GenerateSubgroup appends a
 * labelled section in the same way. SetStyle must come first whenever a header has no color of its
 * own.
 */
using Autodesk.AutoCAD.DatabaseServices;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADInterface.Tables;
using MELDERIA.IxleRex.AutoCADWrappers.Entities;
using MELDERIA.IxleRex.AutoCADWrappers.Enumerations;
using MELDERIA.IxleRex.AutoCADWrappers.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELDERIA.IxleRex.AutoCADWrappers.Tables
{
    public class TableWrapper<T> : BlockReferenceWrapper, ITable<T>
    {
        private readonly Autodesk.AutoCAD.DatabaseServices.Table _table;
        private readonly IDatabase _database;
        private readonly double _tableWidth;

        /// <summary>
        /// Top and bottom margins scale with this value: a row height of 4 gives a text height of 2
        /// and margins of 2 × 0.05 = 0.1, while left and right margins stay 0.05.
        /// </summary>
        private double TextHeight => RowHeight * 0.5;
        private readonly double _cellMargin = 0.05;
        /// <summary>
        /// Index of the last inserted row. It starts at 0, so the first InsertRow adds row 1, below
        /// the title row.
        /// </summary>
        private int _nextIndex;

        public TableWrapper(Autodesk.AutoCAD.DatabaseServices.Table table, IDatabase database, IEnumerable<ITableColumn<T>> columns, double rowHeight, double tableWidth, bool flipColumnsAndRows) : base(table, database)
        {
            _table = table;
            _database = database;
            Columns = columns;
            RowHeight = rowHeight;
            _tableWidth = tableWidth;
            FlipColumnsAndRows = flipColumnsAndRows;
        }

        public IEnumerable<ITableColumn<T>> Columns {get;}

        public ITableStyle Style { get; private set; }

        public double RowHeight { get; }

        /// <summary>
        /// Unflipped, the width is the sum of the column widths, for example 10 + 20 + 15 = 45.
        /// Flipped, it is the width passed to the constructor.
        /// </summary>
        public double TableWidth
        {
            get
            {
                if (FlipColumnsAndRows)
                    return _tableWidth;

                return Columns.Sum(c => c.Width);
            }
        }

        public bool FlipColumnsAndRows { get; }

        public void Generate(IEnumerable<T> data)
        {
            if (FlipColumnsAndRows)
            {
                GenerateFlippedTable(data);
                return;
            }

            GenerateTable(data);
        }

        public void GenerateSubgroup(string header, IEnumerable<T> data, TableCellAlignment headerAlignment = TableCellAlignment.MiddleLeft)
        {
            InsertRow();
            // Column 0 is widened to the whole table for the label, but the GenerateTable call
            // that follows sets it back to the first column's width.
            _table.Columns[0].Width = TableWidth;
            var cell = _table.Cells[_nextIndex, 0];
            cell.Value = header;
            cell.Style = TableCellStyle.Header.ToString();
            cell.Alignment = (CellAlignment)headerAlignment;

            GenerateTable(data);
        }

        public void SetTitle(string title, TableCellAlignment cellAlignment = TableCellAlignment.MiddleLeft)
        {
            // As in GenerateSubgroup, a later GenerateTable call resets column 0 to the first
            // column's width.
            _table.Columns[0].Width = TableWidth;
            var cell = _table.Cells[0, 0];
            cell.Value = title;
            cell.Style = TableCellStyle.Title.ToString();
            cell.Alignment = (CellAlignment)cellAlignment;
        }

        private void GenerateTable(IEnumerable<T> data)
        {
            var columnIndex = 0;
            InsertRow();
            foreach (var column in Columns)
            {
                // Column 0 is taken to exist already. Each later column is inserted only when the
                // table lacks it, so repeated sections reuse the columns of the first section.
                if (columnIndex > 0 && columnIndex >= _table.Columns.Count)
                    _table.InsertColumns(columnIndex, column.Width, 1);

                _table.Columns[columnIndex].Width = column.Width;
                // A header without its own color falls back to Style, which is null until SetStyle
                // has been called.
                AddCellValue(_nextIndex, columnIndex, column.Header.Value, column.Header.Color ?? Style.TextStyleHeader.Color, column.Header.CellAlignment, TableCellStyle.Header);
                columnIndex++;
            }

            foreach (var entry in data)
            {
                InsertRow();
                columnIndex = 0;
                foreach (var column in Columns)
                {
                    AddCellValue(_nextIndex, columnIndex, entry, column, TableCellStyle.Data);
                    columnIndex++;
                }
            }
        }

        public void SetStyle(IDatabase database, ITableStyle tableStyle)
        {
            _table.TableStyle = (ObjectId)database.ConvertToObjectId(tableStyle.StyleHandle);
            Style = tableStyle;
        }

        private void InsertRow()
        {
            // Incrementing first keeps _nextIndex on the row just inserted, which is the row the
            // callers then fill.
            _nextIndex++;
            _table.InsertRows(_nextIndex, RowHeight, 1);
        }

        private void GenerateFlippedTable(IEnumerable<T> data)
        {
            // Column 0 holds the headers, and each item gets an equal share of the width: a width
            // of 100 with 4 items gives 100 / 5 = 20. data is enumerated here and again in the
            // loop below.
            var columnWidth = TableWidth / (data.Count() + 1);

            _table.Columns[0].Width = columnWidth;
            var rowIndex = 1;
            foreach (var column in Columns)
            {
                _table.InsertRows(rowIndex, RowHeight, 1);
                // Headers here use only their own color and do not fall back to the style.
                AddCellValue(rowIndex, 0, column.Header.Value, column.Header.Color, column.Header.CellAlignment, TableCellStyle.Header);
                rowIndex++;
            }

            var index = 1;
            foreach (var entry in data)
            {
                _table.InsertColumns(index, columnWidth, 1);

                rowIndex = 1;
                foreach (var column in Columns)
                {
                    AddCellValue(rowIndex, index, entry, column, TableCellStyle.Data);
                    rowIndex++;
                }

                index++;
            }
        }

        private void AddCellValue(int rowIndex, int columnIndex, T entry, ITableColumn<T> column, TableCellStyle cellStyle)
        {
            AddCellValue(rowIndex, columnIndex, column.GetCellValue(entry), column.GetCellColor?.Invoke(entry), column.ContentAlignment, cellStyle);
        }

        private void AddCellValue(int rowIndex, int columnIndex, object value, Interfaces.Models.IEntityColor color, TableCellAlignment alignment, TableCellStyle cellStyle)
        {
            try
            {
                var cell = _table.Cells[rowIndex, columnIndex];
                // A boxed long is taken as a block table record handle and shown as that block
                // with auto-scaling off, so a column that returns a long never shows a number.
                if (value is long)
                {
                    var handle = (long)value;
                    cell.BlockTableRecordId = (ObjectId)_database.ConvertToObjectId(handle);
                    cell.Contents[0].IsAutoScale = false;
                }
                else
                {
                    cell.Value = value ?? String.Empty;
                }

                cell.Style = cellStyle.ToString();
                // The cast maps by numeric value, so each TableCellAlignment member becomes the
                // CellAlignment member with the same value.
                cell.Alignment = (CellAlignment)alignment;
                if (color != null)
                    cell.ContentColor = color.ConvertToAutoCADColor();

                cell.Borders.Left.Margin = _cellMargin;
                cell.Borders.Right.Margin = _cellMargin;
                cell.Borders.Top.Margin = TextHeight * _cellMargin;
                cell.Borders.Bottom.Margin = TextHeight * _cellMargin;
            }
            catch (Exception)
            {
            }
        }
    }
}
