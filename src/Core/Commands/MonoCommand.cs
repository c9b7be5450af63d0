/*
 * Component-based counterpart of Command, so commands can use coroutines and GameObject lifetimes.
 */
using UnityEngine;

namespace Core.Commands
{
    public abstract class MonoCommand : MonoBehaviour, ICommand
    {
        public abstract void Execute();
        public abstract void Undo();
    }
}
