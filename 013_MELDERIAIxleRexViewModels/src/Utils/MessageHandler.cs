/*
 * Shows option dialogs built by the view-model factory and runs the action of the option the user
 * picked. A static Instance holds the first handler created through Initialize; later calls still
 * build and return a new handler but leave Instance unchanged.
 */
using System.Collections.Generic;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Utils
{
    public class MessageHandler : IMessageHandler
    {
        private static IMessageHandler _instance;
        private readonly IDialogManager _dialogManager;
        private readonly IViewModelFactory _viewModelFactory;

        private MessageHandler(IDialogManager dialogManager, IViewModelFactory viewModelFactory)
        {
            _dialogManager = dialogManager;
            _viewModelFactory = viewModelFactory;
        }

        public static IMessageHandler Instance
        {
            get => _instance;
            private set
            {
                // This guard makes Instance write-once, apart from the ??= at the call site.
                if (_instance is null) _instance = value;
            }
        }

        public static IMessageHandler Initialize(IDialogManager dialogManager, IViewModelFactory viewModelFactory)
        {
            var handler = new MessageHandler(dialogManager, viewModelFactory);
            
            Instance ??= handler;

            return handler;
        }

        public IMessageOption ShowMessage(IEnumerable<IMessageOption> options, string messageKey)
        {
           // Delegates with an empty parameter array so both overloads share one path.
           return ShowMessage(options, messageKey, new string[]{});
        }

        public IMessageOption ShowMessage(IEnumerable<IMessageOption> options, string messageKey, params string[] parameters)
        {
            var model = _viewModelFactory.CreateErrorHandlerViewModel(options, messageKey, parameters);

            _dialogManager.ShowMessageWindow(model);
            
            // The chosen option is read after the window call; if none was chosen or it has no
            // action, nothing runs, and null or the option is returned.
            model.ChosenOption?.Action?.Invoke();

            return model.ChosenOption;
        }
    }
}
