using System;
using System.Collections.Generic;
using LansaLix.FxUtils;
using UnityEngine;

namespace LansaLix.Ares
{
    /// <summary>
    /// A range ring of a targeting guide: an arc between two radii, with marker filigrees at its
    /// ends that show only when the arc is not a full circle.
    /// </summary>
    public class RadialFiligrees : MonoBehaviour
    {
        private const int SegmentsPerTurn = 64;

        [SerializeField] private TargetAsset ringAsset;
        [SerializeField] private List<TargetAsset> endFiligrees = new List<TargetAsset>();
        [SerializeField] private float lineWidth = 0.05f;

        public void AddAssets(List<TargetAsset> assets)
        {
            assets.Add(ringAsset);
            assets.AddRange(endFiligrees);
        }

        /// <summary>
        /// The arc spans angle degrees about forward, a lineWidth band at maxRange.
        /// </summary>
        public void CreateRadialFiligrees(string abilityId, float angle, float minRange, float maxRange)
        {
            var mesh = new Mesh();
            float halfAngle = angle * Mathf.Deg2Rad / 2f;
            int segments = Mathf.Max(1, Mathf.CeilToInt(SegmentsPerTurn * angle / 360f));
            ProceduralMeshUtils.CreateRing(mesh, Mathf.Max(minRange, maxRange - lineWidth), maxRange, segments, 1, -halfAngle, halfAngle);
            ringAsset.SetMesh(mesh, abilityId);
        }

        /// <summary>
        /// The ring is in range with its guide; the range is the radius it is drawn at.
        /// </summary>
        public void SetInRange(bool isInRange, float range)
        {
            ringAsset.SetInRange(isInRange);
            foreach (TargetAsset filigree in endFiligrees)
            {
                filigree.SetInRange(isInRange);
            }
        }

        public void SetInitialRadialFiligreeRotations(Quaternion rotation, float range)
        {
            foreach (TargetAsset filigree in endFiligrees)
            {
                filigree.transform.localRotation = rotation;
            }
        }

        /// <summary>
        /// The end filigrees sit range along the direction.
        /// </summary>
        public void SetInitialRadialFiligreePositions(Vector3 direction, float range)
        {
            foreach (TargetAsset filigree in endFiligrees)
            {
                filigree.transform.localPosition = direction * range;
            }
        }

        public void UpdateFiligreeVisibility(float angle)
        {
            bool isFullCircle = Mathf.Approximately(angle, 360f);
            foreach (TargetAsset filigree in endFiligrees)
            {
                filigree.gameObject.SetActive(!isFullCircle);
            }
        }
    }

    /// <summary>
    /// Markers around a targeted point: an arc of angle degrees drawn around the point.
    /// </summary>
    public class TargetingFiligrees : MonoBehaviour
    {
        [Serializable]
        public sealed class Filigree
        {
            [SerializeField] private TargetAsset targetAsset;

            public TargetAsset TargetAsset => targetAsset;
        }

        [SerializeField] private List<Filigree> filigrees = new List<Filigree>();

        public IReadOnlyList<Filigree> Filigrees => filigrees;

        public void CreateRadialFiligrees(string abilityId, float angle, float range)
        {
            float halfAngle = angle * Mathf.Deg2Rad / 2f;
            foreach (Filigree filigree in filigrees)
            {
                var mesh = new Mesh();
                ProceduralMeshUtils.CreateRing(mesh, Mathf.Abs(range), Mathf.Abs(range) + 0.05f, 16, 1, -halfAngle, halfAngle);
                filigree.TargetAsset.SetMesh(mesh, abilityId);
            }
        }

        public void SetInRange(bool isInRange)
        {
            foreach (Filigree filigree in filigrees)
            {
                filigree.TargetAsset.SetInRange(isInRange);
            }
        }

        public void SetRadialFiligreeRotations(Quaternion rotation)
        {
            foreach (Filigree filigree in filigrees)
            {
                filigree.TargetAsset.transform.rotation = rotation;
            }
        }

        /// <summary>
        /// The markers sit distance back from the point along the direction.
        /// </summary>
        public void SetRadialFiligreePositions(Vector3 position, Vector3 direction, float distance)
        {
            foreach (Filigree filigree in filigrees)
            {
                filigree.TargetAsset.transform.position = position - direction * distance;
            }
        }
    }

    /// <summary>
    /// The aura ring a totem would have, shown around a guide's destination.
    /// </summary>
    public class TotemAuraTargetingAsset : MonoBehaviour
    {
        [SerializeField] private TargetAsset auraAsset;

        public void AddAssets(List<TargetAsset> assets) => assets.Add(auraAsset);

        public void CreateTargetingAssets(string abilityId, float range)
        {
            var mesh = new Mesh();
            ProceduralMeshUtils.CreateRing(mesh, 0f, range, SegmentsPerTurn, 1, 0f, Mathf.PI * 2f, true);
            auraAsset.SetMesh(mesh, abilityId);
        }

        private const int SegmentsPerTurn = 64;
    }

    /// <summary>
    /// One link of a bounce chain: a line from one target to the next.
    /// </summary>
    public class BounceTarget : MonoBehaviour
    {
        [SerializeField] private TargetAsset lineAsset;
        [SerializeField] private TextureSlicedMesh slicedLineMesh;
        [SerializeField] private float lineWidth = 0.05f;

        public Vector3 FromPosition { get; private set; }
        public Vector3 ToPosition { get; private set; }

        public void AddAssets(List<TargetAsset> assets) => assets.Add(lineAsset);

        public void GenerateTargetingAssets(string abilityId)
        {
            lineAsset.SetMesh(slicedLineMesh.GenerateMesh(lineWidth, 1f), abilityId);
        }

        public void SetInRange(bool isInRange) => lineAsset.SetInRange(isInRange);

        /// <summary>
        /// Shows the link and lays its line from one position to the other.
        /// </summary>
        public void UpdateBounceTarget(Vector3 toPosition, Vector3 fromPosition)
        {
            SetElementActive(true);
            FromPosition = fromPosition;
            ToPosition = toPosition;
            Vector3 along = toPosition - fromPosition;
            transform.position = fromPosition;
            if (along != Vector3.zero)
            {
                transform.rotation = Quaternion.LookRotation(along, Vector3.up);
            }
            if (lineAsset.SharedMesh != null)
            {
                slicedLineMesh.AdjustSize(lineAsset.SharedMesh, lineWidth, along.magnitude);
            }
        }

        public void SetElementActive(bool isActive) => gameObject.SetActive(isActive);
    }
}
