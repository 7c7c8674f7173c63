/*
 * Describes one NLCS object: four attribute sets for its existing, new, temporary and removed
 * states, its id and parent id, classification strings (status, discipline, main group, object
 * name, five sub-objects), edit, scale, hatching, symbol and layer name, and display names with
 * preview image URLs for the normal and removed views. The constructor fills all of these; most
 * can be reassigned, but the full and display names and both preview URLs are read-only after
 * construction.
 */
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.Data.DataModels.Nlcs
{
    public class NlcsObject : INlcsObject
    {
        /// <summary>
        /// Arguments follow the property order, attribute sets first; Element has no argument, so
        /// it stays null until assigned.
        /// </summary>
        public NlcsObject(NlcsAttributes attributes_Existing, NlcsAttributes attributes_New, NlcsAttributes attributes_Temporary, NlcsAttributes attributes_Removed, int id, int parentId, string description, string status, string discipline, string mainGroup, string objectName, string subObject01, string subObject02, string subObject03, string subObject04, string subObject05, string edit, string scale, string hatching, string symbol, string layerName, string fullName, string displayName, string previewImageUrl, string previewImageUrl_Removed)
        {
            Attributes_Existing = attributes_Existing;
            Attributes_New = attributes_New;
            Attributes_Temporary = attributes_Temporary;
            Attributes_Removed = attributes_Removed;
            Id = id;
            ParentId = parentId;
            Description = description;
            Status = status;
            Discipline = discipline;
            MainGroup = mainGroup;
            ObjectName = objectName;
            SubObject01 = subObject01;
            SubObject02 = subObject02;
            SubObject03 = subObject03;
            SubObject04 = subObject04;
            SubObject05 = subObject05;
            Edit = edit;
            Scale = scale;
            Hatching = hatching;
            Symbol = symbol;
            LayerName = layerName;
            FullName = fullName;
            DisplayName = displayName;
            PreviewImageUrl = previewImageUrl;
            PreviewImageUrl_Removed = previewImageUrl_Removed;
        }

        public INlcsAttributes Attributes_Existing { get; set; }

        public INlcsAttributes Attributes_New { get; set; }

        public INlcsAttributes Attributes_Temporary { get; set; }

        /// <summary>
        /// The four attribute properties are typed as INlcsAttributes, so their setters accept any
        /// implementation, while the constructor asks for NlcsAttributes.
        /// </summary>
        public INlcsAttributes Attributes_Removed { get; set; }

        public int Id { get; set; }

        public int ParentId { get; set; }

        public string Description { get; set; }

        public string Status { get; set; }

        public string Discipline { get; set; }

        public string MainGroup { get; set; }

        public string ObjectName { get; set; }

        public string SubObject01 { get; set; }

        public string SubObject02 { get; set; }

        public string SubObject03 { get; set; }

        public string SubObject04 { get; set; }

        public string SubObject05 { get; set; }

        public string Element { get; set; }

        public string Edit { get; set; }

        /// <summary>
        /// Scale is a string here, whereas NlcsInsert keeps its scale as a double.
        /// </summary>
        public string Scale { get; set; }

        public string Hatching { get; set; }

        public string Symbol { get; set; }

        public string LayerName { get; set; }

        public string FullName { get; }

        public string DisplayName { get; }

        public string PreviewImageUrl { get; }

        public string PreviewImageUrl_Removed { get; }
    }
}
