using System.Diagnostics;
using System.IO;
using MELDERIA.Desktop.Common.Interfaces;

namespace MELDERIA.Desktop.Common.Utils
{
	public class ProcessHandler : IProcessHandler
	{
		public static void StartFromUri(string url)
		{
			// UseShellExecute is required on .NET to open a document or URL with its associated
			// program.
			Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
		}

		/// <summary>
		/// Starts another process for the program specified in the "filePath" argument. 
		/// </summary>
		/// <param name="filePath">Application to Start.</param>
		/// <param name="waitForExit">Wait for user to close window.</param>
		public void StartProgram(string filePath, bool waitForExit)
		{
			if (File.Exists(filePath))
			{
				var p = Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
				if (waitForExit && p != null)
				{
					// Blocks the calling thread until the started process exits.
					p.WaitForExit();
				}
			}
			else
			{
				// Only files are checked; a bare program name that would resolve through PATH is
				// rejected.
				throw new FileNotFoundException("The process can not be started because the file specified does not exist: " + filePath + ".");
			}
		}

		/// <summary>
		/// Soft close this application
		/// </summary>
		public void CloseApplication(bool restart = false)
		{
			//Close this application
			var currentProcess = Process.GetCurrentProcess();
			// The start info is captured before Close releases the process handle.
			var startInfo = new ProcessStartInfo(currentProcess.MainModule.FileName) { UseShellExecute = true };
			// Only acts when a main window exists and accepted the close message; otherwise
			// nothing is closed or restarted.
			if (currentProcess.CloseMainWindow())
			{
				currentProcess.Close();

				// The new instance starts while this one may still be shutting down.
				if (restart)
				{
					//Start this application again
					Process.Start(startInfo);
				}
			}
		}
	}
}
