/*
 * Asks a version web service whether the installed build is current and fetches the latest one.
 * The four-argument constructor stores environment, product, year and installed version, which
 * become path segments of the requests, and the HttpClient takes its base address from BaseUrlApi.
 * CheckVersionAsync copies the reply's flags into the properties, and DownloadLatestVersion runs
 * that check first to learn the file name to fetch. Failures are logged, not thrown, and yield an
 * empty response or string.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Interfaces;
using MELDERIA.Desktop.Common.Models;

namespace MELDERIA.Desktop.Common.Utils
{
	public class UpdateSoftwareHelper : IUpdateSoftwareHelper
	{
		// IXLEREX_SERVER (scheme://host[:port]) points the version service elsewhere, e.g. at a local server.
		private static string BaseUrlApi => (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("IXLEREX_SERVER")) ? "https://versionapi.example" : Environment.GetEnvironmentVariable("IXLEREX_SERVER").TrimEnd('/')) + "/version";
		private readonly string _currentInstalledVersion;
		private readonly HttpClient _httpClient;
		private readonly string _environment;
		private readonly string _product;
		private readonly string _year;

		public UpdateSoftwareHelper(HttpClient httpClient)
		{
			this._httpClient = httpClient;
			// With no trailing slash on the base, the relative paths below, which start with
			// version/, replace its last segment: host/version plus version/test/app/y/1.0
			// resolves to host/version/test/app/y/1.0. BaseAddress can only be set before the
			// client sends its first request, so a client passed in must not have been used yet.
			_httpClient.BaseAddress = new Uri(BaseUrlApi);
			_httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
		}

		/// <summary>
		/// Chains to the other constructor with a new client, so the base address and Accept header
		/// are set before these fields.
		/// </summary>
		public UpdateSoftwareHelper(string currentInstalledVersion, string environment, string product, string year) : this(new HttpClient())
		{
			this._currentInstalledVersion = currentInstalledVersion;
			this._environment = environment;
			this._product = product;
			this._year = year;
		}

		public bool IsLatestVersion { get; set; }
		public bool IsVersionCheckCompleted { get; set; }
		public bool IsUpdateRequired { get; set; }

		public string CurrentInstalledVersion
		{
			get { return _currentInstalledVersion; }
		}

		/// <summary>
		/// Checks if the current installed version is the latest version for this product and environment
		/// </summary>
		/// <returns></returns>
		public async Task<VersionCheckResponse> CheckVersionAsync()
		{
			VersionCheckResponse versionCheckResponse = new VersionCheckResponse();

			// This sets the TLS version for the whole process, not just for this client.
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

			try
			{
				Logger.LogAction(LogLevel.LogInformation, "Loading version check from server");

				HttpResponseMessage response = await _httpClient.GetAsync($"version/{_environment}/{_product}/{_year}/{_currentInstalledVersion}");

				if (response.IsSuccessStatusCode)
				{
					Logger.LogAction(LogLevel.LogInformation, "Version check successfully loaded from server");

					versionCheckResponse = await response.Content.ReadAsAsync<VersionCheckResponse>();

					IsLatestVersion = versionCheckResponse.IsLatestVersion;
					IsUpdateRequired = versionCheckResponse.UpdateRequired;

					// The three flags change only on a successful reply; on failure they keep
					// their earlier values, and the new empty response is returned.
					IsVersionCheckCompleted = true;
				}
				else
				{
					Logger.LogAction(LogLevel.LogError,
						"An error occurred while running version check: status code {0}, message {1}",
						response.StatusCode, response.ReasonPhrase);
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, "An error occurred while running version check: {0}");
			}

			return versionCheckResponse;
		}

		/// <summary>
		/// Downloads the latest version from the server
		/// </summary>
		/// <returns>Response of the download</returns>
		public async Task<WebResponse<string>> DownloadLatestVersion()
		{
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

			// A failed check still returns a response object, and its Name is then that of a newly
			// built VersionCheckResponse.
			var version = await CheckVersionAsync();

			// The absolute URL is built from BaseUrlApi rather than from the client's base
			// address, so it reflects the environment variable at call time.
			return CloudHelper.DownloadFile($"{BaseUrlApi}/download/{_environment}/{_product}/{_year}", version.Name);
		}

		public async Task<string> GetLatestVersionNumber()
		{
			string latestVersion = string.Empty;

			try
			{
				HttpResponseMessage response = await _httpClient.GetAsync($"version/latestversion/{_environment}/{_product}/{_year}");

				if (response.IsSuccessStatusCode)
				{
					Logger.LogAction(LogLevel.LogInformation, "Version check successfully loaded from server");

					// The body is read as a JSON-formatted string; after an error status or an
					// exception, the empty string stays the result.
					latestVersion = await response.Content.ReadAsAsync<string>();
				}
				else
				{
					Logger.LogAction(LogLevel.LogError,
						"An error occurred while running version check: status code {0}, message {1}",
						response.StatusCode, response.ReasonPhrase);
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, "An error occurred while running version check: {0}");
			}

			return latestVersion;
		}
	}
}
