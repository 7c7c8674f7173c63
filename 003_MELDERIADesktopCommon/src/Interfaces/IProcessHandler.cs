/*
 * Closes the application, optionally restarting, and starts programs by path, optionally waiting
 * for them to exit.
 */
using System.Diagnostics.CodeAnalysis;

namespace MELDERIA.Desktop.Common.Interfaces;

public interface IProcessHandler
{
    public void CloseApplication(bool restart = false);
    public void StartProgram([NotNull] string filePath, bool waitForExit);
}
