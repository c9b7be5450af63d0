using System.Collections.Generic;
using UnityEngine;

namespace Core.Noize
{
    /// <summary>
    /// Something that hears noise. Live (enabled) noizables sit in NoizablesCache, where CmdNoize
    /// finds them by their transform; the collider must be on the same GameObject.
    /// </summary>
    public abstract class AbstractNoizable : MonoBehaviour
    {
        public static readonly List<AbstractNoizable> NoizablesCache = new List<AbstractNoizable>();

        protected virtual void OnEnable()
        {
            NoizablesCache.Add(this);
        }

        protected virtual void OnDisable()
        {
            NoizablesCache.Remove(this);
        }

        /// <summary>
        /// Reacts to a noise made within range.
        /// </summary>
        public abstract void Listen();
    }
}
