/*
 * Layer chapter of the check report for layer item view models. Its XAML loads in
 * InitializeControl, which the base constructor calls before the resize handler is attached.
 */
using System.Windows;
using System.Windows.Controls;
using MELDERIA.Desktop.Common.Extensions;
using MELDERIA.IxleRex.UI.BaseComponents;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.UI.Analysis.CheckReport
{
    /// <summary>
    /// Interaction logic for CheckReportLayers.xaml
    /// </summary>
    public partial class CheckReportLayers : CheckReportChapterControl<ICheckReportLayerItemViewModel>
    {
        public CheckReportLayers() { }

        protected override void InitializeControl()
        {
            InitializeComponent();
        }
    }
}
