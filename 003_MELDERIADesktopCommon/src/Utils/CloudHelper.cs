using System;
using System.IO;
using System.Net;
using System.Net.Http;
using MELDERIA.Desktop.Common.Models;

namespace MELDERIA.Desktop.Common.Utils
{
	public static class CloudHelper
	{
		/// <summary>
		/// Downloads the url into a file of that name in the temp folder; the result holds the local
		/// path, or the failure status and no path.
		/// </summary>
		public static WebResponse<string> DownloadFile(string url, string fileName)
		{
			try
			{
				using var httpClient = new HttpClient();
				using var response = httpClient.GetAsync(url).GetAwaiter().GetResult();
				if (!response.IsSuccessStatusCode)
				{
					Logger.LogAction(Enumerations.LogLevel.LogError, "Download of {0} failed: status code {1}", url, response.StatusCode);
					return new WebResponse<string>(response.StatusCode);
				}

				var localPath = Path.Combine(Path.GetTempPath(), fileName);
				using (var fileStream = File.Create(localPath))
				{
					response.Content.CopyToAsync(fileStream).GetAwaiter().GetResult();
				}
				return new WebResponse<string>(response.StatusCode, localPath);
			}
			catch (Exception ex)
			{
				Logger.LogException(ex, "A file could not be downloaded: {0}");
				return new WebResponse<string>(HttpStatusCode.ServiceUnavailable);
			}
		}
	}
}
