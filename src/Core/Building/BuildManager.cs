using System.Collections;
using System.Collections.Generic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using UnityEngine;

namespace Core.Building
{
    /// <summary>
    /// Writes the builds and furniture standing in the scene to the save's BuildModule.
    /// </summary>
    public static class BuildManager
    {
        /// <summary>
        /// Saves on the next frame, once the objects destroyed this frame are gone.
        /// </summary>
        public static void SaveAfterFrame()
        {
            StaticCoroutine.DoCoroutine(SavingAfterFrame());
        }

        private static IEnumerator SavingAfterFrame()
        {
            yield return null;
            SaveBuilds();
        }

        public static void SaveBuilds()
        {
            List<BuildContainer> containers = new List<BuildContainer>();
            foreach (BuildUnit unit in Object.FindObjectsOfType<BuildUnit>())
            {
                containers.Add(unit.GetContainer());
            }
            foreach (FurnUnit furniture in Object.FindObjectsOfType<FurnUnit>())
            {
                containers.Add(furniture.GetContainer());
            }
            UnitySharedLogic.Instance.SharedLogic.Get<BuildModule>().SetContainers(containers);
        }

        /// <summary>
        /// The parent is the nearest build above the unit, 0 when there is none.
        /// </summary>
        public static BuildContainer CreateContainer(Transform unit, byte buildPath, int buildId, float stability, int level)
        {
            BuildUnit parent = unit.parent != null ? unit.parent.GetComponentInParent<BuildUnit>() : null;
            Vector3 rotation = unit.localEulerAngles;
            return new BuildContainer
            {
                LocalPositionX = unit.localPosition.x,
                LocalPositionY = unit.localPosition.y,
                LocalPositionZ = unit.localPosition.z,
                Stability = stability,
                BuildPath = buildPath,
                BuildID = buildId,
                BuildParentID = parent != null ? parent.BuildID : 0,
                LocalRotationX = rotation.x,
                LocalRotationY = rotation.y,
                LocalRotationZ = rotation.z,
                Level = level
            };
        }
    }
}
