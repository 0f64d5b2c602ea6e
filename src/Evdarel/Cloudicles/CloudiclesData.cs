/*
 * Serializable settings shared by a cloud system and its layout, read whenever particle sizes,
 * tiles and colours are generated; the defaults give sizes from 1.5 to 2 and 16 tiles.
 */
using System;
using Evdarel.Cloudicles.CloudColors;
using UnityEngine;

namespace Evdarel.Cloudicles
{
    [Serializable]
    public class CloudiclesData
    {
        [SerializeField] private ColorLUT _particleLUT;
        [SerializeField] private ColorLUT _verticalLUT;
        [SerializeField] private Material _cloudMaterial;
        /// <summary>
        /// Per-channel jitter for r, g, b and a; each channel moves by up to plus or minus this
        /// value.
        /// </summary>
        [SerializeField] private Vector4 _randomColor;

        [SerializeField] private float _particleSizeMin = 1.5f;
        /// <summary>
        /// Also drives the mesh's bounds padding through ParticleMaxSize.
        /// </summary>
        [SerializeField] private float _particleSizeMax = 2.0f;
        /// <summary>
        /// Weight of the vertical LUT colour against the random particle LUT colour: 0 uses only
        /// the particle LUT, 1 only the vertical one.
        /// </summary>
        [SerializeField] private float _lutInfluence = 0.2f;
        [SerializeField] private bool _painterSort = true;
        [SerializeField] private float _sortThreshold = 5.0f;
        /// <summary>
        /// Tiles are picked from 0 to this value minus one.
        /// </summary>
        [SerializeField] private int _tiles = 16;

        public float ParticleSizeMin
        {
            get => _particleSizeMin;
            set => _particleSizeMin = value;
        }

        public float ParticleSizeMax
        {
            get => _particleSizeMax;
            set => _particleSizeMax = value;
        }

        public ColorLUT ParticleLUT
        {
            get => _particleLUT;
            set => _particleLUT = value;
        }

        public ColorLUT VerticalLUT
        {
            get => _verticalLUT;
            set => _verticalLUT = value;
        }

        public Material CloudMaterial
        {
            get => _cloudMaterial;
            set => _cloudMaterial = value;
        }

        public float LUTInfluence
        {
            get => _lutInfluence;
            set => _lutInfluence = value;
        }

        public Vector4 RandomColor
        {
            get => _randomColor;
            set => _randomColor = value;
        }

        public bool PainterSort
        {
            get => _painterSort;
            set => _painterSort = value;
        }

        public float SortThreshold
        {
            get => _sortThreshold;
            set => _sortThreshold = value;
        }

        public int Tiles
        {
            get => _tiles;
            set => _tiles = value;
        }
    }
}
