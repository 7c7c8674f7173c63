/*
 * Describes an NLCS insert record: library, id, name, option, phase, scale and six sub-object name
 * parts.
 */
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;

namespace MELDERIA.IxleRex.Nlcs.Data.Models
{
    public interface INlcsInsert
    {
        string Bib { get; set; }
        int Id { get; set; }
        string Name { get; set; }
        string Option { get; set; }
        string Phase { get; set; }
        double Scale { get; set; }
        string SubObject01 { get; set; }
        string SubObject02 { get; set; }
        string SubObject03 { get; set; }
        string SubObject04 { get; set; }
        string SubObject05 { get; set; }
        string SubObject06 { get; set; }
        /// <summary>
        /// DisplayName, FullName and PreviewImageUrl have no setter, so only the implementing class
        /// supplies them.
        /// </summary>
        string DisplayName { get; }
        string FullName { get; }
        string PreviewImageUrl { get; }
    }
}
