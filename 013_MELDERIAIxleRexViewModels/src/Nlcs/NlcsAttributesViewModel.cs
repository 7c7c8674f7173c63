/*
 * Binds one set of layer display attributes to the view. Each colour property writes through to
 * the wrapped INlcsAttributes and raises a change. Each of the five commands opens the document
 * manager's colour dialog, starting from the current colour, and keeps that colour if the dialog
 * returns null. Line weight is stored as a double and shown as a LineWeight enum, with a factor of
 * 100 between the two.
 */
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels.Nlcs;

public class NlcsAttributesViewModel : ViewModelBase, INlcsAttributesViewModel
{
    private readonly IDocumentManager _documentManager;

    private readonly INlcsAttributes _nlcsAttributes;

    public NlcsAttributesViewModel(IDocumentManager documentManager, INlcsAttributes nlcsAttributes)
    {
        _documentManager = documentManager;

        _nlcsAttributes = nlcsAttributes;

        // Lists every defined LineWeight value as a choice; the array already has the enum type,
        // so Cast passes each value through unchanged.
        LineWeightOptions = ((LineWeight[])System.Enum.GetValues(typeof(LineWeight))).Cast<LineWeight>();

        #region Commands

        // Assigning through the property, even the unchanged fallback, always raises a change
        // notification after the dialog closes.
        CommandUpdateColor = new RelayCommand(_ =>
        {
            Color = _documentManager.ShowColorDialog(Color) ?? Color;
        });
        CommandUpdateColor_Hatch = new RelayCommand(_ =>
        {
            Color_Hatch = _documentManager.ShowColorDialog(Color_Hatch) ?? Color_Hatch;
        });
        CommandUpdateColor_Intersection = new RelayCommand(_ =>
        {
            Color_Intersection = _documentManager.ShowColorDialog(Color_Intersection) ?? Color_Intersection;
        });
        CommandUpdateColor_Hidden = new RelayCommand(_ =>
        {
            Color_Hidden = _documentManager.ShowColorDialog(Color_Hidden) ?? Color_Hidden;
        });
        CommandUpdateColor_Tesselation = new RelayCommand(_ =>
        {
            Color_Tesselation = _documentManager.ShowColorDialog(Color_Tesselation) ?? Color_Tesselation;
        });

        #endregion
    }

    #region Commands

    /// <summary>
    /// Assigned once in the constructor, although the setters are public.
    /// </summary>
    public ICommand CommandUpdateColor { get; set; }
    public ICommand CommandUpdateColor_Hatch { get; set; }
    public ICommand CommandUpdateColor_Intersection { get; set; }
    public ICommand CommandUpdateColor_Hidden { get; set; }
    public ICommand CommandUpdateColor_Tesselation { get; set; }

    #endregion

    #region Color

    public IEntityColor Color
    {
        get { return _nlcsAttributes.Color; }
        set
        {
            _nlcsAttributes.Color = value;

            NotifyPropertiesChanged(nameof(Color));
        }
    }

    public IEntityColor Color_Hatch
    {
        get { return _nlcsAttributes.Color_Hatch; }
        set
        {
            _nlcsAttributes.Color_Hatch = value;

            NotifyPropertiesChanged(nameof(Color_Hatch));
        }
    }

    public IEntityColor Color_Intersection
    {
        get { return _nlcsAttributes.Color_Intersection; }
        set
        {
            _nlcsAttributes.Color_Intersection = value;

            NotifyPropertiesChanged(nameof(Color_Intersection));
        }
    }

    public IEntityColor Color_Hidden
    {
        get { return _nlcsAttributes.Color_Hidden; }
        set
        {
            _nlcsAttributes.Color_Hidden = value;

            NotifyPropertiesChanged(nameof(Color_Hidden));
        }
    }

    public IEntityColor Color_Tesselation
    {
        get { return _nlcsAttributes.Color_Tesselation; }
        set
        {
            _nlcsAttributes.Color_Tesselation = value;

            NotifyPropertiesChanged(nameof(Color_Tesselation));
        }
    }

    #endregion

    #region LineType

    /// <summary>
    /// LineType writes through without raising a change notification, unlike the colour properties.
    /// </summary>
    public string LineType
    {
        get { return _nlcsAttributes.LineType; }
        set
        {
            _nlcsAttributes.LineType = value;
        }
    }

    #endregion

    #region LineWeight

    public LineWeight LineWeight
    {
        // Multiplies the stored weight by 100 and truncates it to an int before the cast: 0.25
        // becomes 25, and 0.257 also reads back as 25. A number with no named LineWeight member
        // still casts to that number.
        get { return (LineWeight)((int)(_nlcsAttributes.LineWeight * 100.0)); }
        set
        {
            // Reverses the getter: a LineWeight of 25 is stored as 0.25.
            _nlcsAttributes.LineWeight = (int)value / 100.0;
        }
    }

    public IEnumerable<LineWeight> LineWeightOptions { get; }

    #endregion
}
