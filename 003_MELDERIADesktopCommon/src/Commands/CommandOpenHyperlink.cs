/*
 * Command that opens a hyperlink's URI in an external program and can always execute. The
 * parameter is cast to RequestNavigateEventArgs and its URI handed to ProcessHandler.StartFromUri.
 * If that throws a Win32Exception, the URI is opened with Iexplore.exe through the shell instead.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Navigation;
using MELDERIA.Desktop.Common.Models;
using MELDERIA.Desktop.Common.Utils;

namespace MELDERIA.Desktop.Common.Commands;

public class CommandOpenHyperlink : RelayCommand
{
    public CommandOpenHyperlink() : base(
        eventArgs =>
        {
            OpenHyperlink(eventArgs as RequestNavigateEventArgs);
        },
        _ =>
        {
            return true;
        })
    {
    }

    private static void OpenHyperlink(RequestNavigateEventArgs eventArgs)
    {
        // A relative URI has no AbsoluteUri, so its ToString text is used.
        var uri = eventArgs.Uri.IsAbsoluteUri ? eventArgs.Uri.AbsoluteUri : eventArgs.Uri.ToString();
        try
        {
            ProcessHandler.StartFromUri(uri);
        }
        catch (Win32Exception)
        {
            var psi = new ProcessStartInfo("Iexplore.exe", uri)
            {
                UseShellExecute = true
            };
            Process.Start(psi);
        }
    }
}
