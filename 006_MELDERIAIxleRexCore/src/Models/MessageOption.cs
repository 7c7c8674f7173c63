using MELDERIA.IxleRex.Core.Enumerations.ErrorOptions;
using MELDERIA.IxleRex.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using MELDERIA.Desktop.Common.Utils;

namespace MELDERIA.IxleRex.Core.Models;

/// <inheritdoc cref="IMessageOption"/>
public class MessageOption : IMessageOption
{
    /// <summary>
    /// Initializes a new instance of the <see cref="MessageOption"/> class.
    /// </summary>
    /// <param name="action">The action.</param>
    /// <param name="option">The option.</param>
    /// <param name="isChecked">If it is the primary.</param>
    /// <param name="closeDialog">If it is the default when the window is closed.</param>
    public MessageOption(Action action, Enum option, bool isChecked = false, bool closeDialog = false)
    {
        Action = action;
        Option = option;
        IsPrimary = isChecked;
        IsDefault = closeDialog;
    }

    /// <inheritdoc/>
    public Action Action { get; }

    /// <inheritdoc/>
    public Enum Option { get; }

    /// <inheritdoc/>
    public bool IsPrimary { get; }

    /// <inheritdoc/>
    public bool IsDefault { get; }

    /// <summary>
    /// Generates a set of options to be used.
    /// </summary>
    /// <typeparam name="T">The options.</typeparam>
    /// <param name="primary">The primary option.</param>
    /// <param name="defaultOption">The default option.</param>
    /// <param name="action">The action.</param>
    /// <returns>A <see cref="IEnumerable{T}"/> of <see cref="MessageOption"/>.</returns>
    public static IEnumerable<IMessageOption> GenerateOptions<T>(T primary, T defaultOption, Action<T> action)
        where T : Enum
    {
        // One option is made for every value of the enum, in the order Enum.GetValues returns
        // them.
        var options = new List<MessageOption>();

        foreach (var option in Enum.GetValues(typeof(T)).Cast<T>())
        {
            // Each action captures its own loop value, so picking an option passes that exact
            // value to the handler.
            options.Add(new MessageOption(() => action(option), option, option.Equals(primary), option.Equals(defaultOption)));
        }

        return options;
    }

    /// <summary>
    /// Generates an Ok option.
    /// </summary>
    /// <returns>A <see cref="MessageOption"/>.</returns>
    public static IEnumerable<IMessageOption> GenerateOkOption()
    {
        // we need to allow the generation but don't have the retry option.
        return new List<MessageOption>
        {
            new(() => { }, ErrorOk.Ok, true, true)
        };
    }

    /// <summary>
    /// Generates an ok and log option.
    /// </summary>
    /// <returns>The ok and log options.</returns>
    public static IEnumerable<IMessageOption> GenerateOkLogOptions()
    {
        // Ok is both primary and default, so the log option only runs when it is picked on
        // purpose.
        return GenerateOptions(ErrorOkLog.Ok, ErrorOkLog.Ok, HandleOkLog);
    }

    /// <summary>
    /// Only the Log choice does anything; Ok just closes the message.
    /// </summary>
    private static void HandleOkLog(ErrorOkLog option)
    {
        if (option == ErrorOkLog.OpenLog)
        {
            Logger.OpenLogFile();
        }
    }
}
