/*
 * Settable record of an insert: library, id, name, option, phase, a numeric scale, six sub-object
 * fields, display and full names, and a preview image URL.
 */
using MELDERIA.IxleRex.Nlcs.Data.Models;

namespace MELDERIA.IxleRex.Data.DataModels.Nlcs
{
    public class NlcsInsert : INlcsInsert
    {
        public string Bib { get; set; }

        public int Id { get; set; }

        public string Name { get; set; }

        public string Option { get; set; }

        public string Phase { get; set; }

        public double Scale { get; set; }

        public string SubObject01 { get; set; }

        public string SubObject02 { get; set; }

        public string SubObject03 { get; set; }

        public string SubObject04 { get; set; }

        public string SubObject05 { get; set; }

        public string SubObject06 { get; set; }

        public string DisplayName { get; set; }

        public string FullName { get; set; }

        public string PreviewImageUrl { get; set; }

        /// <summary>
        /// The parameterless constructor leaves every string null and the numbers at zero, so
        /// callers fill the record by assigning properties.
        /// </summary>
        public NlcsInsert() : base() { }
    }
}
