/*
 * Describes an NLCS object definition: id and parent id, naming parts from status and discipline
 * through five sub-objects to element, hatching and symbol, and four attribute sets.
 */
using MELDERIA.IxleRex.Interfaces.Enumerations;

namespace MELDERIA.IxleRex.Interfaces.Models
{
    public interface INlcsObject
    {
        /// <summary>
        /// Each of the four attribute sets holds its own colors, line type and line weight, one set
        /// per state: existing, new, temporary and removed.
        /// </summary>
        INlcsAttributes Attributes_Existing { get; set; }
        INlcsAttributes Attributes_New { get; set; }
        INlcsAttributes Attributes_Temporary { get; set; }
        INlcsAttributes Attributes_Removed { get; set; }
        int Id { get; set; }
        int ParentId { get; set; }
        string Description { get; set; }
        string Status { get; set; }
        string Discipline { get; set; }
        string MainGroup { get; set; }
        string ObjectName { get; set; }
        string SubObject01 { get; set; }
        string SubObject02 { get; set; }
        string SubObject03 { get; set; }
        string SubObject04 { get; set; }
        string SubObject05 { get; set; }
        string Edit { get; set; }
        /// <summary>
        /// Scale is a string here, unlike the double Scale in INlcsInsert.
        /// </summary>
        string Scale { get; set; }
        string Element { get; set; }
        string Hatching { get; set; }
        string Symbol { get; set; }

        string LayerName { get; set; }
        /// <summary>
        /// FullName, DisplayName and both preview URLs are read-only, while LayerName can be set
        /// directly.
        /// </summary>
        string FullName { get; }
        string DisplayName { get; }
        string PreviewImageUrl { get; }
        string PreviewImageUrl_Removed { get; }
    }
}
