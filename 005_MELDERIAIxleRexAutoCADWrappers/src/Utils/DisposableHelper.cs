/*
 * Disposes each non-null object passed in, in order. An exception from any Dispose ends the loop
 * and is swallowed, so later objects stay undisposed.
 */
using System;

namespace MELDERIA.IxleRex.AutoCADWrappers.Utils;

public static class DisposableHelper
{
    private static int _throwCount;

    public static void DisposeAutoCADObjects(params IDisposable[] disposables)
    {
        try
        {
            foreach (var disposable in disposables)
            {
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }
        catch (Exception)
        {
        }
    }
}
