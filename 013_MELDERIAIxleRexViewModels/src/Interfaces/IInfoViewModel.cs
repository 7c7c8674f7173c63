using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Info window showing license texts, resource versions, links and the update action.
    /// </summary>
    public interface IInfoViewModel
    {
        #region Events
        /// <summary>
        /// Closes this window.
        /// </summary>
        event ViewModelBase.CloseWindow RequestCloseWindow;
        #endregion

        #region Properties
        /// <summary>
        /// The EULA.
        /// </summary>
        string EULA { get; }

        /// <summary>
        /// Gets the licentievoorwaarden.
        /// </summary>
        string TermsAndConditions { get; }
        /// <summary>
        /// Opens a hyperlink.
        /// </summary>
        ICommand CommandOpenHyperlink { get; set; }

        /// <summary>
        /// Gets the third party text.
        /// </summary>
        string ThirdPartyText { get; }

        /// <summary>
        /// Starts an update.
        /// </summary>
        ICommand CommandUpdate { get; }

        /// <summary>
        /// Tracks the closed state of the window.
        /// </summary>
        bool IsWindowClosed { get; set; }

        /// <summary>
        /// Indicates that an update was downloaded or is being downloaded.
        /// </summary>
        bool IsDownloadingUpdate { get; set; }

        /// <summary>
        /// True, if an update can be started.
        /// </summary>
        bool CanDownloadUpdate { get; }

        /// <summary>
        /// The version of the AHN-resources.
        /// </summary>
        string AhnVersion { get; }

        /// <summary>
        /// The version of the BAG3D-resources.
        /// </summary>
        string Bag3DVersion { get; }

        /// <summary>
        /// The versions of the NLCS-resources.
        /// </summary>
        string NlcsVersions { get; }
        #endregion

        /// <summary>
        /// The hyperlink to the company homepage.
        /// </summary>
        string CompanyWebsite { get; }

        /// <summary>
        /// The hyperlink to the privacy policy page.
        /// </summary>
        string Privacy { get; }
        /// <summary>
        /// Links opened through CommandOpenHyperlink.
        /// </summary>
        string AhnServiceUrl { get; }
        string Bag3DReleaseNotesUrl { get; }
        string WhatsNewUrl { get; }
        string Nlcs50Url { get; }
        IUserInfo UserInfo { get; }
        string CurrentVersion { get; }
    }
}
