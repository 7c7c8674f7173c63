/*
 * Contract for one loaded KLIC message in a list. It exposes a selection flag, the KLIC number,
 * name and type, and the underlying KlicMessage model; Border may be null.
 */
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Models;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface IKlicMessageViewModel
  {
    bool IsSelected { get; set; }
    IPolyline? Border { get; }
    string KlicNumber { get; }
    string Name { get; }
    KlicMessageType Type { get; }

    KlicMessage Message { get; }
  }
}
