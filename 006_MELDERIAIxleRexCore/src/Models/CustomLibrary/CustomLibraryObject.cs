/*
 * Models one entry of a user-defined layer library as a name path (ObjectName, then SubObject01 to
 * SubObject05) under a MainGroup. The private constructor stores the values and runs
 * InitializeCustomObject. That method walks the filled levels, points the CustomName delegates at
 * the level to edit and stores the names above it in RootName. All the static factories go through
 * that constructor. IsMatch and IsDescendantOf compare the path with layer names and with other
 * entries. The mapping and RootName are fixed once built; changing the level properties later does
 * not recompute them.
 */
using Newtonsoft.Json;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Data.DataModels.Nlcs;
using MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs;
using MELDERIA.IxleRex.Interfaces.Models;
using System.Text.RegularExpressions;

namespace MELDERIA.IxleRex.Core.Models.CustomLibrary
{
    public class CustomLibraryObject : ICustomLibraryObject
    {
        #region Private fields

        /// <summary>
        /// Delegates that make CustomName read and write one of ObjectName or SubObject01 to
        /// SubObject05. They capture this instance, so they see each property's current value.
        /// </summary>
        private Func<string> _getCustomName;
        private Action<string> _setCustomName;

        #endregion

        #region Constructors

        /// <summary>
        /// ObjectName, the SubObject levels and Edit are stored uppercased, and null stays null.
        /// isChild only affects which level InitializeCustomObject maps.
        /// </summary>
        private CustomLibraryObject(int id, NlcsAttributes attributes_Existing, NlcsAttributes attributes_New, NlcsAttributes attributes_Temporary, NlcsAttributes attributes_Removed, int parentId, string description, string mainGroup, string objectName, string subObject01, string subObject02, string subObject03, string subObject04, string subObject05, string element, string edit, string hatching, string symbol, string previewImageUrl, bool hasChildren, NlcsRecordType type, bool isChild)
        {
            Id = id;
            Attributes_Existing = attributes_Existing;
            Attributes_New = attributes_New;
            Attributes_Temporary = attributes_Temporary;
            Attributes_Removed = attributes_Removed;
            ParentId = parentId;
            Description = description;
            MainGroup = mainGroup;
            ObjectName = objectName?.ToUpper();
            SubObject01 = subObject01?.ToUpper();
            SubObject02 = subObject02?.ToUpper();
            SubObject03 = subObject03?.ToUpper();
            SubObject04 = subObject04?.ToUpper();
            SubObject05 = subObject05?.ToUpper();
            Element = element;
            Edit = edit?.ToUpper();
            Hatching = hatching;
            Symbol = symbol;
            PreviewImageUrl = previewImageUrl;
            HasChildren = hasChildren;
            Type = type;
            // Must run after the level properties are assigned, because it reads them to choose
            // the CustomName level and RootName.
            InitializeCustomObject(isChild);

            #region set default name

            // InitializeCustomObject leaves the delegates null when the level index reaches 6,
            // which happens for a child whose five SubObject levels are all filled. CustomName
            // then falls back to ObjectName.
            if (_getCustomName == null)
            {
                _getCustomName = () => ObjectName;
                _setCustomName = (value) => ObjectName = value;
            }

            #endregion

        }

        /// <summary>
        /// Deserialization entry point: Json.NET matches these parameter names to JSON properties,
        /// and the result is always a non-child entry.
        /// </summary>
        [JsonConstructor]
        public CustomLibraryObject(int id, NlcsAttributes attributes_Existing, NlcsAttributes attributes_New, NlcsAttributes attributes_Temporary, NlcsAttributes attributes_Removed, int parentId, string description, string mainGroup, string objectName, string subObject01, string subObject02, string subObject03, string subObject04, string subObject05, string element, string edit, string hatching, string symbol, string previewImageUrl, bool hasChildren, NlcsRecordType type)
            : this(id, attributes_Existing, attributes_New, attributes_Temporary, attributes_Removed, parentId, description, mainGroup, objectName, subObject01, subObject02, subObject03, subObject04, subObject05, element, edit, hatching, symbol, previewImageUrl, hasChildren, type, false)
        {
        }

        #endregion

        #region Public properties

        public int Id { get; set; }

        public NlcsRecordType Type { get; set; }

        public INlcsAttributes Attributes_Existing { get; set; }

        public INlcsAttributes Attributes_New { get; set; }

        public INlcsAttributes Attributes_Temporary { get; set; }

        public INlcsAttributes Attributes_Removed { get; set; }

        public int ParentId { get; set; }

        public string Description { get; set; }

        public string MainGroup { get; set; }

        public string ObjectName { get; set; }

        public string SubObject01 { get; set; }

        public string SubObject02 { get; set; }

        public string SubObject03 { get; set; }

        public string SubObject04 { get; set; }

        public string SubObject05 { get; set; }

        public string Edit { get; set; }

        public string Element { get; set; }

        public string Hatching { get; set; }

        public string Symbol { get; set; }

        public string PreviewImageUrl { get; set; }

        /// <summary>
        /// Set only during construction. It holds the names above the CustomName level, joined by
        /// underscores. For non-child entries it starts with an underscore; for example, it is "_A"
        /// when ObjectName is A and SubObject01 is B.
        /// </summary>
        public string RootName { get; private set; }

        /// <summary>
        /// Routes through the delegates; written values are uppercased, and null stays null.
        /// </summary>
        public string CustomName { get => _getCustomName(); set => _setCustomName(value?.ToUpper()); }

        public bool HasChildren { get; set; }

        public bool EnableForSymbols { get; set; }

        public bool EnableForHatchings { get; set; }

        [JsonIgnore]
        public string Status { get; set; }

        [JsonIgnore]
        public string Discipline { get; set; }

        [JsonIgnore]
        public string Scale { get; set; }

        [JsonIgnore]
        public string FullName { get; }

        [JsonIgnore]
        public string LayerName { get; set; }

        [JsonIgnore]
        public string DisplayName { get; }

        [JsonIgnore]
        public string PreviewImageUrl_Removed { get; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Copies every value from parent, with parent.Id as ParentId, and builds the result as a
        /// child, so CustomName maps one level below the parent's deepest filled level. The casts
        /// require the parent's attributes to be NlcsAttributes or null; otherwise they throw
        /// InvalidCastException.
        /// </summary>
        public static CustomLibraryObject CreateNewChildObject(int id, INlcsObject parent, NlcsRecordType type)
        {
            return new CustomLibraryObject(
                id,
                (NlcsAttributes)parent.Attributes_Existing,
                (NlcsAttributes)parent.Attributes_New,
                (NlcsAttributes)parent.Attributes_Temporary,
                (NlcsAttributes)parent.Attributes_Removed,
                parent.Id,
                parent.Description,
                parent.MainGroup,
                parent.ObjectName,
                parent.SubObject01,
                parent.SubObject02,
                parent.SubObject03,
                parent.SubObject04,
                parent.SubObject05,
                parent.Element,
                parent.Edit,
                parent.Hatching,
                parent.Symbol,
                parent.PreviewImageUrl,
                false,
                type,
                true);
        }

        /// <summary>
        /// Builds a blank entry with ParentId 0 under mainGroup. ObjectName is empty and isChild is
        /// true, so RootName is empty and CustomName maps to SubObject01.
        /// </summary>
        public static CustomLibraryObject CreateNewChildObject(int id, string mainGroup, NlcsRecordType type)
        {
            // Use default values
            return new CustomLibraryObject(
                id,
                NlcsAttributes.CreateDefault(),
                NlcsAttributes.CreateDefault(),
                NlcsAttributes.CreateDefault(),
                NlcsAttributes.CreateDefault(),
                0,
                string.Empty,
                mainGroup,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                "G",
                string.Empty,
                string.Empty,
                string.Empty,
                "https://assets.example/ixlerex/Images/LineTypes/CONTINUOUS.jpg",
                false,
                type,
                true);
        }

        /// <summary>
        /// Builds a non-child copy with the new id. HasChildren is reset to false, and the
        /// EnableFor flags are not copied, so they start false. The object initializer runs after
        /// the constructor, so the SubObject properties keep original's values as given, not
        /// uppercased. RootName and the mapping were already computed from the uppercased values.
        /// </summary>
        public static CustomLibraryObject Duplicate(INlcsObject original, int id, NlcsRecordType type)
        {
            return new CustomLibraryObject(
                id,
                (NlcsAttributes)original.Attributes_Existing,
                (NlcsAttributes)original.Attributes_New,
                (NlcsAttributes)original.Attributes_Temporary,
                (NlcsAttributes)original.Attributes_Removed,
                original.ParentId,
                original.Description,
                original.MainGroup,
                original.ObjectName,
                original.SubObject01,
                original.SubObject02,
                original.SubObject03,
                original.SubObject04,
                original.SubObject05,
                original.Element,
                original.Edit,
                original.Hatching,
                original.Symbol,
                original.PreviewImageUrl,
                false,
                type,
                false)
            {
                SubObject01 = original.SubObject01,
                SubObject02 = original.SubObject02,
                SubObject03 = original.SubObject03,
                SubObject04 = original.SubObject04,
                SubObject05 = original.SubObject05
            };
        }

        /// <summary>
        /// original is only an INlcsObject, so it is first duplicated with the throw-away id -1.
        /// That yields an object whose CustomName reads the original's deepest filled level. Its
        /// editable values then go onto a fresh blank entry under mainGroup.
        /// </summary>
        public static CustomLibraryObject Paste(INlcsObject original, string mainGroup, int id, NlcsRecordType type)
        {
            var original_Copy = Duplicate(original, -1, type);
            var newObject = CreateNewChildObject(id, mainGroup, type);
            CopyEditableValues(newObject, original_Copy);

            return newObject;
        }

        /// <summary>
        /// Works like the other Paste, but the new entry is a child of newParent. Example: original
        /// A with SubObject01 B has CustomName B; pasted under a parent with ObjectName P, the new
        /// child gets RootName P and SubObject01 B.
        /// </summary>
        public static CustomLibraryObject Paste(INlcsObject original, INlcsObject newParent, int id, NlcsRecordType type)
        {
            var original_Copy = Duplicate(original, -1, type);
            var newObject = CreateNewChildObject(id, newParent, type);
            CopyEditableValues(newObject, original_Copy);

            return newObject;
        }

        public void SetPreviewImage(string previewImage)
        {
            PreviewImageUrl = previewImage;
        }

        /// <summary>
        /// An entry counts as its own descendant. It must match compare on MainGroup and
        /// ObjectName, and on each SubObject level that compare fills, using ordinal,
        /// case-sensitive equality. A compare with SubObject05 filled always gives false. Example:
        /// compare A/B matches A/B/C but not A/X.
        /// </summary>
        public bool IsDescendantOf(INlcsObject compare)
        {
            if (!string.IsNullOrEmpty(compare.SubObject05))
                return false;

            var m = MainGroup == compare.MainGroup &&
                    ObjectName == compare.ObjectName;

            if (m && !string.IsNullOrEmpty(compare.SubObject01))
                m = m && SubObject01 == compare.SubObject01;

            if (m && !string.IsNullOrEmpty(compare.SubObject02))
                m = m && SubObject02 == compare.SubObject02;

            if (m && !string.IsNullOrEmpty(compare.SubObject03))
                m = m && SubObject03 == compare.SubObject03;

            if (m && !string.IsNullOrEmpty(compare.SubObject04))
                m = m && SubObject04 == compare.SubObject04;

            return m;
        }

        public bool IsMatch(string layerName)
        {
            // A non-child RootName starts with an underscore, so one leading underscore is dropped
            // before the prefix is built.
            var rootName = RootName.StartsWith("_") ? RootName.Substring(1) : RootName;
            var rootPrefix = string.IsNullOrEmpty(rootName) ? string.Empty : rootName + "_";
            // Example: MainGroup GR, RootName "_A" and CustomName B give
            // ^\w-\w{2}-GR-A_B-\w{1,2}$, which matches "X-YZ-GR-A_B-Q". With an empty RootName,
            // only CustomName sits between the group and the last dash. The match is
            // case-sensitive.
            var matchPattern = $@"^\w-\w{{2}}-{MainGroup}-{rootPrefix}{CustomName}-\w{{1,2}}$";
            return Regex.IsMatch(layerName, matchPattern);
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Copies only CustomName, Edit and the two EnableFor flags. The target's CustomName setter
        /// uppercases the value and writes it to the target's own mapped level.
        /// </summary>
        private static void CopyEditableValues(ICustomLibraryObject target, ICustomLibraryObject source)
        {
            target.CustomName = source.CustomName;

            target.Edit = source.Edit;

            target.EnableForSymbols = source.EnableForSymbols;
            target.EnableForHatchings = source.EnableForHatchings;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Numbers 0 to 5 select ObjectName or SubObject01 to SubObject05; any other number leaves
        /// the delegates unchanged.
        /// </summary>
        private void MapCustomNameTo(int subObjectNumber)
        {
            switch (subObjectNumber)
            {
                case 0:
                    _getCustomName = () => ObjectName;
                    _setCustomName = (name) => ObjectName = name;
                    break;
                case 1:
                    _getCustomName = () => SubObject01;
                    _setCustomName = (name) => SubObject01 = name;
                    break;
                case 2:
                    _getCustomName = () => SubObject02;
                    _setCustomName = (name) => SubObject02 = name;
                    break;
                case 3:
                    _getCustomName = () => SubObject03;
                    _setCustomName = (name) => SubObject03 = name;
                    break;
                case 4:
                    _getCustomName = () => SubObject04;
                    _setCustomName = (name) => SubObject04 = name;
                    break;
                case 5:
                    _getCustomName = () => SubObject05;
                    _setCustomName = (name) => SubObject05 = name;
                    break;
            }
        }

        /// <summary>
        /// Counts consecutive filled levels and stops at the first empty SubObject, so a filled
        /// SubObject03 after an empty SubObject02 is ignored. A non-child maps CustomName to its
        /// deepest filled level and sets RootName to the names above it. A child starts one higher:
        /// it maps the empty level below and takes the whole path as RootName. Example: with A and
        /// B filled, a non-child gets index 1 and RootName "_A"; a child gets index 2 and RootName
        /// "A_B".
        /// </summary>
        private void InitializeCustomObject(bool isChild = false)
        {
            var index = isChild ? 1 : 0;
            var childName = ObjectName;
            var parentName = string.Empty;

            if (!string.IsNullOrEmpty(SubObject01))
            {
                childName += "_" + SubObject01;
                parentName += "_" + ObjectName;
                index++;

                if (!string.IsNullOrEmpty(SubObject02))
                {
                    childName += "_" + SubObject02;
                    parentName += "_" + SubObject01;
                    index++;

                    if (!string.IsNullOrEmpty(SubObject03))
                    {
                        childName += "_" + SubObject03;
                        parentName += "_" + SubObject02;
                        index++;

                        if (!string.IsNullOrEmpty(SubObject04))
                        {
                            childName += "_" + SubObject04;
                            parentName += "_" + SubObject03;
                            index++;

                            if (!string.IsNullOrEmpty(SubObject05))
                            {
                                childName += "_" + SubObject05;
                                parentName += "_" + SubObject04;
                                index++;
                            }
                        }
                    }
                }
            }

            MapCustomNameTo(index);
            RootName = isChild ? childName : parentName;
        }

        private string GetLayerName()
        {
            // Builds a wildcard layer pattern; MainGroup GR, RootName A and CustomName B give
            // "*-**-GR-A_B-G*".
            return $"*-**-{MainGroup}-{RootName}_{CustomName}-G*";
        }

        #endregion
    }
}
