using System.Collections.Generic;
using Core.Interactions;

namespace Core.Environments
{
    /// <summary>
    /// The harvestable interactions (chop and pick-up) that are enabled now.
    /// </summary>
    public static class AutoHarvestObject
    {
        public static readonly List<AbstractInteraction> Interactions = new List<AbstractInteraction>();
    }
}
