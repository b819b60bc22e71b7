/*
 * Declares a contract for types that expose a sequence of command view models.
 */
namespace Obrotro.Windows.Input;

using System.Collections.Generic;

public interface ICommandsProvider
{
    IEnumerable<CommandViewModel> Commands { get; }
}
