using System.Collections;
using System.Collections.Generic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using UnityEngine;

namespace Core.Building
{
    /// <summary>
    /// Writes the builds and furniture standing in the scene to the save's BuildModule, and puts
    /// them back from it.
    /// </summary>
    public static class BuildManager
    {
        public const string PrefabsFolder = "Buildings/";

        /// <summary>
        /// The pieces the build menu offers, in the definitions' order: each item with a prefab in
        /// Resources/Buildings. A unit's BuildPath is its index here.
        /// </summary>
        public static List<GameItem> GetPieces()
        {
            return Definitions.GetAll<GameItem>().FindAll(item => Resources.Load<GameObject>(PrefabsFolder + item.Id) != null);
        }

        /// <summary>
        /// Instantiates the piece, found at buildPath in GetPieces, under parent at the local
        /// position and rotation given.
        /// </summary>
        public static GameObject Place(GameItem piece, byte buildPath, int buildId, int level, Transform parent, Vector3 localPosition, Vector3 localRotation)
        {
            GameObject unit = Object.Instantiate(Resources.Load<GameObject>(PrefabsFolder + piece.Id), parent);
            unit.transform.localPosition = localPosition;
            unit.transform.localEulerAngles = localRotation;
            BuildUnit build = unit.GetComponent<BuildUnit>();
            if (build != null)
            {
                build.Init(buildPath, buildId, level);
            }
            else
            {
                unit.GetComponent<FurnUnit>().BuildPath = buildPath;
                unit.GetComponent<FurnUnit>().BuildID = buildId;
            }
            return unit;
        }

        /// <summary>
        /// One more than the highest BuildID standing, so the first unit gets 1 (0 means no parent).
        /// </summary>
        public static int NextBuildID()
        {
            int id = 0;
            foreach (BuildContainer container in UnitySharedLogic.Instance.SharedLogic.Get<BuildModule>().GetContainers())
            {
                id = System.Math.Max(id, container.BuildID);
            }
            return id + 1;
        }

        /// <summary>
        /// Puts the saved builds and furniture back where they stood. Builds are saved before the
        /// furniture on them, so a parent always stands before its children.
        /// </summary>
        public static void LoadBuilds()
        {
            List<GameItem> pieces = GetPieces();
            Dictionary<int, Transform> builds = new Dictionary<int, Transform>();
            foreach (BuildContainer container in UnitySharedLogic.Instance.SharedLogic.Get<BuildModule>().GetContainers())
            {
                Transform parent;
                builds.TryGetValue(container.BuildParentID, out parent);
                GameObject unit = Place(pieces[container.BuildPath], container.BuildPath, container.BuildID, container.Level, parent,
                    new Vector3(container.LocalPositionX, container.LocalPositionY, container.LocalPositionZ),
                    new Vector3(container.LocalRotationX, container.LocalRotationY, container.LocalRotationZ));
                if (unit.GetComponent<BuildUnit>() != null) builds[container.BuildID] = unit.transform;
            }
        }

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
