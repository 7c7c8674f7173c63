/*
 * Keeps a draw distance and two drawing flags, and each setter calls RequestSave. Initialize fills
 * null values with 2.0, true and false. It has no _hasInitialized guard, so it reassigns all three
 * values, and requests saves, on every call.
 */
using Newtonsoft.Json;

namespace MELDERIA.IxleRex.Core.Settings
{
    public class TaludSettings : SettingsBase
    {
        // Settings should be savable in between sessions
        private double? _drawDistance;
        // Settings should be savable in between sessions
        private bool? _drawPerpendicular;
        // Settings should be savable in between sessions
        private bool? _drawDivided;
        /// <summary>
        /// Zero, negative and null values fail the &gt; 0 test and are dropped silently, with no
        /// save request. For example, after Initialize, setting -1 leaves 2.0 in place.
        /// </summary>
        public double? DrawDistance { get { return _drawDistance; } set { if (value > 0) { _drawDistance = value; RequestSave(); } } }
        public bool? DrawPerpendicular { get { return _drawPerpendicular; } set { _drawPerpendicular = value; RequestSave(); } }
        public bool? DrawDivided { get { return _drawDivided; } set { _drawDivided = value; RequestSave(); } }

        public static TaludSettings CreateDefault()
        {
            var defaultSettings = new TaludSettings();
            defaultSettings.Initialize();
            return defaultSettings;
        }

        public override void Initialize()
        {
            DrawDistance = DrawDistance ?? 2.0;
            DrawPerpendicular = DrawPerpendicular ?? true;
            DrawDivided = DrawDivided ?? false;
            base.Initialize();
        }
    }
}
