/*
 * Version-check and update contract: settable flags record the check outcome, and async methods
 * check the version, download the latest version and read its number.
 */
using System.Threading.Tasks;
using MELDERIA.Desktop.Common.Models;

namespace MELDERIA.Desktop.Common.Interfaces;

public interface IUpdateSoftwareHelper
{
    bool IsLatestVersion { get; set; }
    bool IsVersionCheckCompleted { get; set; }
    bool IsUpdateRequired { get; set; }
    string CurrentInstalledVersion { get; }
    Task<VersionCheckResponse> CheckVersionAsync();
    Task<WebResponse<string>> DownloadLatestVersion();
    Task<string> GetLatestVersionNumber();
}
