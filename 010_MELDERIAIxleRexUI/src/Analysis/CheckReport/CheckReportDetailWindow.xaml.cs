/*
 * Sizes the three expanders of the check-report detail window. A window resize, or any expander
 * opening or closing, recomputes one shared list height from the window height. Each expanded
 * expander takes that height, and each collapsed one shrinks to its 25-unit header.
 */
using System.Windows;
using System.Windows.Controls;
using MELDERIA.IxleRex.UI.BaseComponents;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.UI.Analysis.CheckReport
{
    /// <summary>
    /// Interaction logic for CheckReportDetailWindow.xaml
    /// </summary>
    public partial class CheckReportDetailWindow : IxleRexWindow<ICheckReportDetailsViewModel>
    {
        private const double _expanderHeaderHeight = 25;
        private const double _buttonsRowHeight = 47;
        private const double _margins = 40;

        public CheckReportDetailWindow(ICheckReportDetailsViewModel viewModel) : base(viewModel)
        {

            // The named expanders already exist here because the base constructor calls
            // InitializeWindow before this body runs.
            SizeChanged += (s, e) => { UpdateListHeights(); };

            Expander_Layers.Collapsed += (s, e) => { UpdateListHeights(); };
            Expander_Layers.Expanded += (s, e) => { UpdateListHeights(); };
            Expander_Objects.Collapsed += (s, e) => { UpdateListHeights(); };
            Expander_Objects.Expanded += (s, e) => { UpdateListHeights(); };
            Expander_Styles.Collapsed += (s, e) => { UpdateListHeights(); };
            Expander_Styles.Expanded += (s, e) => { UpdateListHeights(); };
        }

        protected override void InitializeWindow()
        {
            InitializeComponent();
        }

        private void UpdateListHeights()
        {
            var windowHeight = ActualHeight;

            if (!double.IsNaN(windowHeight))
            {
                // window height - buffer for alignment - buttons height - margins - exander height
                var totalListingsHeight = System.Math.Max(0, windowHeight - 75 - _buttonsRowHeight - _margins - 27);

                Expander_Layers.Height = Expander_Layers.IsExpanded ? totalListingsHeight : _expanderHeaderHeight;
                Expander_Objects.Height = Expander_Objects.IsExpanded ? totalListingsHeight : _expanderHeaderHeight;
                Expander_Styles.Height = Expander_Styles.IsExpanded ? totalListingsHeight : _expanderHeaderHeight;
            }
        }
    }
}
