/*
 * Builds a drawing from the application template that is written beside the active drawing under
 * the given file name. The constructor remembers the active document, tries to delete any existing
 * file at that path, and creates the new document with the active document's units. Dispose saves
 * and closes it there, then makes the original document active again.
 */
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Core.Constants;
using System;
using System.IO;

namespace MELDERIA.IxleRex.Core.Utils;

public class ExternalReference : IDisposable
{
    private readonly IDocument _xrefDocument;
    private readonly IDocument _activeDocument;
    private readonly IDocumentManager _documentManager;

    private bool _disposedValue;

    public ExternalReference(IDocumentManager documentManager, string fileName)
    {
        _documentManager = documentManager;

        _activeDocument = _documentManager.ActiveDocument;

        string desktopFileNamePath = Path.Combine(_activeDocument.DwgFolder, fileName);

        // A failed delete is ignored.
        if (File.Exists(desktopFileNamePath))
        {
            try
            {
                File.Delete(desktopFileNamePath);
            }
            catch (Exception) { }
        }

        _xrefDocument = _documentManager.Add(ApplicationFiles.TemplateFileName);
        FilePath = desktopFileNamePath;
        _xrefDocument.Units = _activeDocument.Units;
    }

    public string FilePath { get; }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // A second Dispose call does nothing.
        if (!_disposedValue)
        {
            if (disposing)
            {
                // The new document is saved to the target path before the original document is
                // made active again.
                _xrefDocument.CloseAndSave(FilePath);
                _documentManager.Activate(_activeDocument);
                _xrefDocument.Dispose();
            }

            _disposedValue = true;
        }
    }
}
