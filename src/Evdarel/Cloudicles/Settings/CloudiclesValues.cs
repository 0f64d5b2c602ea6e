/*
 * Project settings asset, created from the asset menu, that stores two default color lookup
 * tables, a default cloud material and two global switches. Each property is a plain get/set over
 * its serialized field.
 */
using Evdarel.Cloudicles.CloudColors;
using UnityEngine;

namespace Evdarel.Cloudicles.Settings
{
    [CreateAssetMenu(fileName = "Cloudicles Values", menuName = "☼ Evdarel/Cloudicles/Cloudicles Values")]
    public class CloudiclesValues : ScriptableObject
    {
        /// <summary>
        /// Header only groups these fields in the Inspector; it does not change how they are
        /// stored.
        /// </summary>
        [Header("Default Values")]
        [SerializeField]
        private ColorLUT _particleLUT;
        public ColorLUT ParticleLUT
        {
            get => _particleLUT;
            set => _particleLUT = value;
        }

        [SerializeField]
        private ColorLUT _verticalLUT;
        public ColorLUT VerticalLUT
        {
            get => _verticalLUT;
            set => _verticalLUT = value;
        }

        [SerializeField]
        private Material _cloudMaterial;

        public Material CloudMaterial
        {
            get => _cloudMaterial;
            set => _cloudMaterial = value;
        }


        /// <summary>
        /// ForceCPU and ReadWriteRuntime are plain flags here; nothing in this class reads them.
        /// </summary>
        [Header("Global Values")]
        [SerializeField]
        private bool _forceCPU;

        public bool ForceCPU
        {
            get => _forceCPU;
            set => _forceCPU = value;
        }

        [SerializeField]
        private bool _readWriteRuntime;

        public bool ReadWriteRuntime
        {
            get => _readWriteRuntime;
            set => _readWriteRuntime = value;
        }
    }
}
