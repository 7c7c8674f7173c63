/*
 * Groups up to four entity tooltips into one card whose height follows the tallest entity, and
 * announces CardHeight again whenever any entity's Height changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Tooltips
{
    public class EntitiesTooltip : ViewModelBase, IEntitiesTooltip
    {
        private const int _maxNumberOfEntities = 4;

        public EntitiesTooltip(IEnumerable<IEntityTooltip> entities)
        {
            Entities = entities.Take(_maxNumberOfEntities);

            foreach (var entity in Entities)
            {
                entity.PropertyChanged += Entity_PropertyChanged;
            }
        }

        public IEnumerable<IEntityTooltip> Entities { get; }

        /// <summary>
        /// Recomputed on each read; it needs at least one entity, because Max over an empty
        /// sequence throws.
        /// </summary>
        public int CardHeight => Entities.Max(x => x.Height);
        
        private void Entity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes leave the card height as it is.
            if (e.PropertyName != nameof(IEntityTooltip.Height)) return;
            
            NotifyPropertiesChanged(nameof(CardHeight));
        }
    }
}
