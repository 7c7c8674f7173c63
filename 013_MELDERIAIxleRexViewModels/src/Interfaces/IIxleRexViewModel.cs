using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Settings;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Root view model of the add-in panel, holding license state, login and annotation scale
    /// options.
    /// </summary>
    public interface IIxleRexViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Contains all view models and logic for the notification panel.
        /// </summary>
        INotificationViewModel NotificationsViewModel { get; }

        INlcsViewModel NlcsViewModel { get; }
        IKlicViewModel KlicViewModel { get; }
        IBuildings3DViewModel Buildings3DViewModel { get; }
        IAnalysisViewModel AnalysisViewModel { get; }
        GeneralSettings GeneralSettings { get; }
        ICommand CommandOpenInfo { get; }

        /// <summary>
        /// Contains all view models and logic for the pdok integration.
        /// </summary>
        IPdokViewModel PdokViewModel { get; }

        /// <summary>
        /// Contains all the view models and logic for the tools panel.
        /// </summary>
        IToolsViewModel ToolsViewModel { get; }

        /// <summary>
        /// Mutually exclusive tooltip modes, each bound to its own radio button.
        /// </summary>
        bool TooltipMode_Custom { get; set; }
        bool TooltipMode_Default { get; set; }
        bool TooltipMode_Off { get; set; }

        /// <summary>
        /// Contains the message to display of the license check failed.
        /// </summary>
        string LicenseCheckFailedMessage { get; set; }

        /// <summary>
        /// Logs in to Microsoft identity.
        /// </summary>
        ICommand CommandLogIn { get; }

        /// <summary>
        /// True, if there are unseen downloads.
        /// </summary>
        bool HasUnseenDownloads { get; set; }

        /// <summary>
        /// Checks whether or not the UpdateAnnotaionScale option can be ran.
        /// </summary>
        bool CanUpdateScale { get; }

        /// <summary>
        /// Waits for the scale color check to finish.
        /// </summary>
        bool IsUpdatingStyle { get; }

        /// <summary>
        /// Logs out of Microsoft identity.
        /// </summary>
        ICommand CommandLogOut { get; }
        /// <summary>
        /// Set by CheckLicense; the UI uses it together with LicenseCheckFailedMessage.
        /// </summary>
        bool HasActiveLicense { get; set; }

        /// <summary>
        /// True, if the update scale option should be available.
        /// </summary>
        bool EnableUpdateScale { get; }

        /// <summary>
        /// True, if the user wants the scale option to use annotative criteria.
        /// </summary>
        bool UseAnnotativeScaling { get; set; }

        /// <summary>
        /// Checks the license of the user.
        /// </summary>
        void CheckLicense();
    }
}
