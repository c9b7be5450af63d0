using System;
using System.Collections;
using ConcreteSharedLogic.Modules;
using UnityEngine;

namespace Core.Building
{
    /// <summary>
    /// A placed building piece. Build raises it one level at once and then stays under
    /// construction for _buildTime seconds, during which it cannot be upgraded again.
    /// OnTutorBuild is raised by the build menu for each piece placed.
    /// </summary>
    public class BuildUnit : MonoBehaviour, IRemovable
    {
        public static Action OnTutorBuild = delegate { };

        public byte BuildPath;
        public int BuildID;
        public float Stability = 1f;
        [SerializeField] private int _level = 1;
        [SerializeField] private float _buildTime = 1f;

        public bool IsCompleteBuilding { get; private set; } = true;

        public int GetLevel()
        {
            return _level;
        }

        public void Init(byte buildPath, int buildId, int level)
        {
            BuildPath = buildPath;
            BuildID = buildId;
            _level = level;
        }

        public void Build()
        {
            _level++;
            IsCompleteBuilding = false;
            StartCoroutine(Constructing());
        }

        private IEnumerator Constructing()
        {
            yield return new WaitForSeconds(_buildTime);
            IsCompleteBuilding = true;
        }

        public void Remove()
        {
            Destroy(gameObject);
        }

        public BuildContainer GetContainer()
        {
            return BuildManager.CreateContainer(transform, BuildPath, BuildID, Stability, _level);
        }
    }
}
