namespace MELDERIA.IxleRex.UI.Pdok
{
    using MELDERIA.IxleRex.UI.BaseComponents;
    using ViewModels.Interfaces;

    /// <summary>
    /// Interaction logic for BgtResetOverridesPrompt.  
    /// </summary>
    public partial class BgtResetOverridesPrompt : IxleRexWindow<IBgtResetOverridesPromptViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BgtResetOverridesPrompt"/>
        /// </summary>
        public BgtResetOverridesPrompt(IBgtResetOverridesPromptViewModel viewModel) : base(viewModel)
        {
        }

        /// <summary>
        /// Override of the base window hook; the prompt's view model goes to the base constructor,
        /// and this only loads the XAML markup.
        /// </summary>
        protected override void InitializeWindow()
        {
            this.InitializeComponent();
        }
    }
}
