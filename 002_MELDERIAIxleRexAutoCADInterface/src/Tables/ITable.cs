/*
 * Generated table that is also a block reference, built from typed column descriptions. Its style
 * is applied through SetStyle with the database. Generate takes the row data, GenerateSubgroup
 * adds a group of rows under a header, and SetTitle sets a title whose alignment defaults to
 * MiddleCenter.
 */
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.AutoCADInterface.Tables
{
    public interface ITable<T> : IBlockReference
    {
        IEnumerable<ITableColumn<T>> Columns { get; }
        ITableStyle Style { get; }
        double RowHeight { get; }
        double TableWidth { get; }
        bool FlipColumnsAndRows { get; }

        void Generate(IEnumerable<T> data);

        void GenerateSubgroup(string header, IEnumerable<T> data, TableCellAlignment headerAlignment = TableCellAlignment.MiddleCenter);

        void SetStyle(IDatabase database, ITableStyle tableStyle);

        void SetTitle(string title, TableCellAlignment cellAlignment = TableCellAlignment.MiddleCenter);
    }
}
