/*
 * Base for plain C# commands; subclasses supply both Execute and Undo.
 */
using UnityEngine;

namespace Core.Commands
{
    public abstract class Command : ICommand
    {
        public abstract void Execute();
        public abstract void Undo();
    }
}
