/*
 * Sizes an entity tooltip from fixed pixel constants: whenever the control's data context becomes
 * an EntityTooltip, it adds up the fixed overhead and passes it with the per-row height to the
 * tooltip's UpdateHeight.
 */
namespace MELDERIA.IxleRex.UI.Tooltips
{
    using System.Windows;
    using System.Windows.Controls;
    using BaseComponents;
    using ViewModels.Tooltips;

    /// <summary>
    /// Interaction logic for TooltipContent.xaml.  
    /// </summary>
    public partial class TooltipContent : IxleRexControl
    {
        private const int _heightPerDataRow = 15;
        private const int _titleHeight = 25;
        private const int _separatorMargin = 5;
        private const int _margins = 10;
        /// <summary>
        /// Initializes a new instance of the <see cref="TooltipContent"/> class.
        /// </summary>
        public TooltipContent()
        {
            // Subscribed in the constructor so the height is recomputed each time a new tooltip
            // model is assigned.
            this.DataContextChanged += this.TooltipContent_DataContextChanged;
        }

        protected override void InitializeControl()
        {
            InitializeComponent();
        }

        private void TooltipContent_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext is EntityTooltip entityTooltip)
            {
                // Example: 10 + 25 = 35 without headers and 40 with headers; any other data
                // context, including null, is ignored.
                var margins = _margins + _titleHeight;
                if (entityTooltip.HasHeaders)
                {
                    margins += _separatorMargin;
                }
                entityTooltip.UpdateHeight(_heightPerDataRow, margins);
            }
        }
    }
}
