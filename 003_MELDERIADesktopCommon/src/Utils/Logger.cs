using System;
using System.IO;
using System.Text;
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Interfaces;

namespace MELDERIA.Desktop.Common.Utils
{
	/// <summary>
	/// Static state shared by the whole process; Initialize must run before logging or the file
	/// name carries an empty product part.
	/// </summary>
	public static class Logger
	{
		private static string _applicationName;
		private static string _applicationYear;
		private static string _logFolder;
		private static string _productName;
		private static ITelemetryClient _telemetryClient;

		public static string LogFolder
		{
			get
			{
				if (_logFolder == null)
				{
					// Defaults to the user's local temp folder when no folder has been set.
					_logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "AppData", "Local", "Temp");
				}
				return _logFolder;
			}
			set
			{
				if (value != _logFolder)
				{
					// The move runs before the field changes, so GetLogFilePath inside MoveLogFile
					// still resolves to the old folder.
					MoveLogFile(value);
					_logFolder = value;
					LogAction(LogLevel.LogInformation, "Successfully changed log file folder");
				}
			}
		}

		public static string GetLogFilePath()
		{
			// Create file name of log file.
			// This file name is different for every installation file (e.g. CavityWallTracker_2018, CavityWallTracker_Test).
			var logFileName = "MELDERIA." + _productName;
			var fileSuffix = _applicationName;

			if (!string.IsNullOrEmpty(_applicationYear))
			{
				if (!string.IsNullOrEmpty(fileSuffix))
				{
					// Add delimiter only if there is an application name.
					fileSuffix += "_";
				}
				fileSuffix += _applicationYear;
			}

			if (!string.IsNullOrEmpty(fileSuffix))
			{
				logFileName += "." + fileSuffix;
			}
			logFileName += ".log";

			return Path.Combine(LogFolder, logFileName);
		}
		public static void Initialize(string productName, string applicationYear = "", string applicationName = "",
			ITelemetryClient telemetryClient = null)
		{
			_productName = productName;
			_applicationName = applicationName;
			_applicationYear = applicationYear;
			_telemetryClient = telemetryClient;
		}

		/// <summary>
		/// Writes the message as given with no formatting, so braces in it are safe; never reports
		/// to telemetry; any failure is swallowed.
		/// </summary>
		public static void LogAction(LogLevel level, string messageString)
		{
			try
			{
				StringBuilder textline = new StringBuilder();

				// Datum & tijd samenstellen
				string s = Convert.ToDateTime(DateTime.Now).ToString("dd-MM-yyyy HH:mm:ss");
				textline.Append(s);

				// Log Level wegschrijven
				textline.Append(" ");
				// Strips every "Log" from the enum name, so LogError becomes "Error".
				var enumText = Enum.GetName(typeof(LogLevel), level).Replace("Log", string.Empty); // "Information" of "Error"
				textline.Append(enumText);
				textline.Append(":");

				// De logactie wegschrijven
				textline.Append(messageString);
				// De string wegschrijven.

				ExecuteLogAction(textline.ToString());
			}
			catch
			{
			}
		}

		/// <summary>
		/// The format string goes through string.Format, so literal braces must be doubled; errors
		/// are also sent to telemetry when a client is set.
		/// </summary>
		public static void LogAction(LogLevel level, string formatString, params object[] args)
		{
			try
			{
				StringBuilder textline = new StringBuilder();

				// Datum & tijd samenstellen
				string s = Convert.ToDateTime(DateTime.Now).ToString("dd-MM-yyyy HH:mm:ss");
				textline.Append(s);

				// Log Level wegschrijven
				textline.Append(" ");
				var enumText = Enum.GetName(typeof(LogLevel), level).Replace("Log", string.Empty); // "Information" of "Error"
				textline.Append(enumText);
				textline.Append(":");

				// De logactie wegschrijven
				string actionText = string.Format(formatString, args);
				textline.Append(actionText);
				// De string wegschrijven.

				ExecuteLogAction(textline.ToString());

				if (level == LogLevel.LogError && _telemetryClient != null)
				{
					_telemetryClient.TrackError(actionText, null);
				}
			}
			catch (Exception ex)
			{
				try
				{
					LogException(ex, "A log action could not be completed: " + ex.Message);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// formatString must hold a {0} placeholder, which takes the exception message.
		/// </summary>
		public static void LogException(Exception ex, string formatString)
		{
			LogAction(LogLevel.LogError, formatString, ex.Message);

			if (_telemetryClient != null)
			{
				_telemetryClient.TrackException(ex, null, null);
			}
		}

		public static void OpenLogFile()
		{
			ProcessHandler.StartFromUri(GetLogFilePath());
		}

		/// <summary>
		/// Keeps one file per day: a file last written before today is deleted before the append,
		/// so only today's entries remain.
		/// </summary>
		private static void ExecuteLogAction(string textline)
		{
			// Controleer of het directory bestaat en maak het eventueel aan
			if (!Directory.Exists(LogFolder))
			{
				// Het directory bestaat niet. Maak het aan.
				try
				{
					Directory.CreateDirectory(LogFolder);
				}
				catch
				{
					// Without the folder nothing can be written, so the line is dropped.
					return;
				}
			}

			// schrijf de log file weg
			string logFilePath = GetLogFilePath();

			if (File.Exists(logFilePath))
			{
				// Als file niet vandaag geschreven is, wis hem eerst.
				if (File.GetLastWriteTime(logFilePath) < DateTime.Today)
				{
					try
					{
						File.Delete(logFilePath);
					}
					catch
					{
						// If the stale file cannot be deleted, the line is dropped rather than
						// appended to yesterday's file.
						return;
					}
				}
			}

			try
			{
				// Stream the text to the file
				using (StreamWriter streamWriter = new StreamWriter(logFilePath, true))
				{
					// Write the text
					streamWriter.WriteLine(textline);
				}
			}
			catch
			{
				// Raak de log niet kwijt
			}
		}

		/// <summary>
		/// Move from old to new location if a log file exists at the old location
		/// </summary>
		/// <param name="newFolder"></param>
		/// <remarks>If there is a log file at the new location: check the date of the existing log file, if it is from today, append the content to the existing file. Otherwise the old file is removed</remarks>
		private static void MoveLogFile(string newFolder)
		{
			string oldLogFilePath = GetLogFilePath();
			if (File.Exists(oldLogFilePath))
			{
				try
				{
					// This line is written into the old file before the move, so it travels with
					// the file.
					LogAction(LogLevel.LogInformation,
						$"Moving log file from old location: {oldLogFilePath} \nTo new location: {newFolder}");

					string filename = Path.GetFileName(oldLogFilePath);
					string newFileLocation = Path.Combine(newFolder, filename);

					if (File.Exists(newFileLocation))
					{
						// Only a file written today is merged; older ones are replaced by the
						// moved file.
						if (File.GetLastWriteTime(newFileLocation).Date == DateTime.Today)
						{
							// Old and new day is the same (today), append content to log at new location
							FileHelper.AppendTextFile(newFileLocation, oldLogFilePath);
							// After appending, the old file stays at the old location.
							return;
						}
						else
						{
							// Old and new day is not the same (today), remove old file
							File.Delete(newFileLocation);
						}
					}

					// Create new folder if it not exists
					string directoryPath = Path.GetDirectoryName(newFileLocation);
					if (!Directory.Exists(directoryPath))
					{
						LogAction(LogLevel.LogInformation, "Directory not found, creating directory");
						Directory.CreateDirectory(directoryPath);
					}

					File.Move(oldLogFilePath, newFileLocation);
				}
				catch (Exception ex)
				{
					// The {0} placeholder receives the exception message.
					Logger.LogException(ex, "Cannot move love file to specified location: {0}");
				}
			}
		}
	}
}
