/*
 * Represents one user-defined library insert, a symbol or hatching, and builds new inserts from
 * existing records. CreateChild makes an empty entry under a parent object. Duplicate copies an
 * existing insert and works out its file path. Paste combines the two, taking placement from the
 * new parent and content from the original. The flags IsScalable, IsIntersection and
 * IsMillimeterTemplate hold the state behind Option, which writes them as the codes SO, D and MM
 * and reads them back by substring.
 */
using MELDERIA.IxleRex.Core.Constants;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Nlcs.Data.Models;
using Newtonsoft.Json;
using System.IO;

namespace MELDERIA.IxleRex.Core.Models.CustomLibrary
{
    public class CustomInsert : ICustomInsert, INlcsInsert
    {
        /// <summary>
        /// Used by Json.NET when reading saved inserts; it passes every value unchanged to the
        /// private constructor.
        /// </summary>
        [JsonConstructor]
        public CustomInsert(int parentId, string bib, int id, string name, string phase, string subObject01, string subObject02, string subObject03, string subObject04, string subObject05, string subObject06, string displayName, string fullName, string previewImageUrl, bool isScalable, bool isIntersection, bool isMillimeterTemplate, string filePath)
            : this(parentId, bib, id, name, phase, subObject01, subObject02, subObject03, subObject04, subObject05, subObject06, displayName, fullName, previewImageUrl, isScalable, isIntersection, isMillimeterTemplate, true, filePath) { }

        private CustomInsert(int parentId, string bib, int id, string name, string phase, string subObject01, string subObject02, string subObject03, string subObject04, string subObject05, string subObject06, string displayName, string fullName, string previewImageUrl, bool isScalable, bool isIntersection, bool isMillimeterTemplate, bool isClone, string filePath)
        {
            ParentId = parentId;
            Bib = bib;
            Id = id;
            Name = name;
            Phase = phase;
            SubObject01 = subObject01;
            SubObject02 = subObject02;
            SubObject03 = subObject03;
            SubObject04 = subObject04;
            SubObject05 = subObject05;
            SubObject06 = subObject06;
            DisplayName = displayName;
            FullName = fullName;
            PreviewImageUrl = previewImageUrl;
            IsScalable = isScalable;
            IsIntersection = isIntersection;
            IsMillimeterTemplate = isMillimeterTemplate;
            FilePath = filePath;
        }

        /// <summary>
        /// Only the constructors set this, so Paste moves an insert to another parent by building a
        /// new record.
        /// </summary>
        public int ParentId { get; }

        public string Bib { get; set; }

        public int Id { get; set; }

        public string Name { get; set; }

        public string Phase { get; set; }

        public string SubObject01 { get; set; }

        public string SubObject02 { get; set; }

        public string SubObject03 { get; set; }

        public string SubObject04 { get; set; }

        public string SubObject05 { get; set; }

        public string SubObject06 { get; set; }

        /// <summary>
        /// DisplayName, FullName and PreviewImageUrl change only through UpdateName,
        /// SetPreviewImage or the factory methods in this class.
        /// </summary>
        public string DisplayName { get; private set; }

        public string FullName { get; private set; }

        public string PreviewImageUrl { get; private set; }

        public bool IsScalable { get; set; }

        public bool IsIntersection { get; set; }

        public bool IsMillimeterTemplate { get; set; }

        public string FilePath { get; set; }

        /// <summary>
        /// Left out of JSON, so it is 0 after loading, and no factory here copies it.
        /// </summary>
        [JsonIgnore]
        public double Scale { get; set; }

        /// <summary>
        /// Reading joins the codes of the set flags in fixed order, e.g. scalable plus millimetre
        /// template gives "SOMM". Writing null or empty is ignored and leaves the flags as they
        /// were, so it cannot clear them. Any other value resets all three flags from its
        /// substrings.
        /// </summary>
        public string Option
        {
            get { return GetOption(); }
            set { if (!string.IsNullOrEmpty(value)) SetOption(value); }
        }

        /// <summary>
        /// Builds an empty child under parent; the library code gets "S" for symbols and
        /// "A" for hatchings, e.g. main group "X" gives "SX" or "AX".
        /// </summary>
        public static CustomInsert CreateChild(int id, INlcsObject parent, NlcsRecordType type)
        {
            // Types other than Symbol and Hatching keep the main group without a prefix.
            string bib = parent.MainGroup;

            if (type == NlcsRecordType.Symbol)
            {
                bib = "S" + bib;
            }
            else if (type == NlcsRecordType.Hatching)
            {
                bib = "A" + bib;
            }

            // ParentId comes from the parent and the name from the parent's deepest filled
            // sub-object. Every other text is empty and all flags are false.
            var child = new CustomInsert(parent.Id, bib, id, GetObjectName(parent), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                                        string.Empty,string.Empty,string.Empty, false, false, false, false, string.Empty);
            
            return child;
        }

        public static CustomInsert Paste(int id, INlcsInsert original, INlcsObject newParent, NlcsRecordType type)
        {
            // Built only to reuse Duplicate's file-path and flag logic; its parent id 0 and
            // library code are thrown away.
            var paste = Duplicate(id, original, 0, type);
            // The child takes its parent id and library code from the new parent. Phase stays
            // empty because the steps below do not copy it.
            var child = CreateChild(id, newParent, type);

            child.Name = original.Name;
            child.SubObject01 = original.SubObject01;
            child.SubObject02 = original.SubObject02;
            child.SubObject03 = original.SubObject03;
            child.SubObject04 = original.SubObject04;
            child.SubObject05 = original.SubObject05;
            child.SubObject06 = original.SubObject06;

            child.IsScalable = paste.IsScalable;
            child.IsIntersection = paste.IsIntersection;
            child.IsMillimeterTemplate = paste.IsMillimeterTemplate;

            child.DisplayName = original.DisplayName;
            child.FullName = original.FullName;
            child.FilePath = paste.FilePath;
            child.PreviewImageUrl = original.PreviewImageUrl;

            return child;
        }

        public static CustomInsert Duplicate(int id, INlcsInsert original, int parentId, NlcsRecordType type)
        {
            var filePath = "";
            // An existing custom insert keeps its stored path. A standard record gets a path built
            // from the application folders: e.g. a symbol with Bib "SX" and FullName "abc" maps to
            // NlcsSymbolsFolder combined with "SX" and "abc.dwg", and a hatching maps to
            // SupportFolder with "abc.pat". Any other type without a stored path gets an empty
            // path.
            if (original is ICustomInsert customInsert)
            {
                filePath = customInsert.FilePath;
            }
            else if (type == NlcsRecordType.Symbol)
            {
                filePath = Path.Combine(ApplicationFolders.NlcsSymbolsFolder, original.Bib, $"{original.FullName}.dwg");
            }
            else if (type == NlcsRecordType.Hatching)
            {
                filePath = Path.Combine(ApplicationFolders.SupportFolder, $"{original.FullName}.pat");
            }

            // The flags start false here and SetOptions then fills them from the original.
            var duplicate = new CustomInsert(parentId, original.Bib, id, original.Name, original.Phase, original.SubObject01, original.SubObject02, original.SubObject03,
                                     original.SubObject04, original.SubObject05, original.SubObject06,
                                     original.DisplayName, original.FullName, original.PreviewImageUrl, false, false, false, true, filePath);

            duplicate.SetOptions(original);

            return duplicate;
        }

        /// <summary>
        /// Copies every stored field, parent and flags included, under the new id; Scale is not
        /// carried over.
        /// </summary>
        public static CustomInsert Duplicate(int id, ICustomInsert original)
        {
            var duplicate =
                new CustomInsert(original.ParentId, original.Bib, id, original.Name, original.Phase, original.SubObject01, original.SubObject02, original.SubObject03,
                    original.SubObject04, original.SubObject05, original.SubObject06,
                    original.DisplayName, original.FullName, original.PreviewImageUrl, original.IsScalable, original.IsIntersection, original.IsMillimeterTemplate, true, original.FilePath);

            return duplicate;
        }

        public void SetPreviewImage(string previewImage)
        {
            PreviewImageUrl = previewImage;
        }

        /// <summary>
        /// Keeps the display name and full name equal after a rename.
        /// </summary>
        public void UpdateName(string fullName)
        {
            DisplayName = fullName;
            FullName = fullName;
        }

        private string GetOption()
        {
            var option = string.Empty;

            // The order only affects the output text; SetOption finds each code wherever it sits.
            if (IsScalable) option += "SO";
            if (IsIntersection) option += "D";
            if (IsMillimeterTemplate) option += "MM";

            return option;
        }

        /// <summary>
        /// Picks the deepest filled level, checking SubObject05 down to SubObject01, and falls back
        /// to ObjectName; SubObject06 is never checked. E.g. SubObject03 "Wall" with SubObject04
        /// and SubObject05 empty returns "Wall".
        /// </summary>
        private static string GetObjectName(INlcsObject parent)
        {
            if (!string.IsNullOrEmpty(parent.SubObject05))
            {
                return parent.SubObject05;
            }

            if (!string.IsNullOrEmpty(parent.SubObject04))
            {
                return parent.SubObject04;
            }

            if (!string.IsNullOrEmpty(parent.SubObject03))
            {
                return parent.SubObject03;
            }

            if (!string.IsNullOrEmpty(parent.SubObject02))
            {
                return parent.SubObject02;
            }

            if (!string.IsNullOrEmpty(parent.SubObject01))
            {
                return parent.SubObject01;
            }

            return parent.ObjectName;
        }

        private void SetOptions(INlcsInsert original)
        {
            // Custom inserts copy their flags directly. Other records only have the Option text,
            // so it is parsed.
            if (original is ICustomInsert custom)
            {
                IsScalable = custom.IsScalable;
                IsIntersection = custom.IsIntersection;
                IsMillimeterTemplate = custom.IsMillimeterTemplate;
            }
            else
            {
                SetOption(original.Option);
            }
        }

        private void SetOption(string option)
        {
            // A null option, which SetOptions can pass, clears all three flags.
            if (option != null)
            {
                // These are plain substring tests, so e.g. "SOD" sets scalable and intersection
                // and leaves millimetre template false.
                IsScalable = option.Contains("SO");
                IsIntersection = option.Contains("D");
                IsMillimeterTemplate = option.Contains("MM");
            }
            else
            {
                IsScalable = false;
                IsIntersection = false;
                IsMillimeterTemplate = false;
            }
        }
    }
}
