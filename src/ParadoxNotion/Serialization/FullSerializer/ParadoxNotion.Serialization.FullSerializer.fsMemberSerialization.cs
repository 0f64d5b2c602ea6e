namespace ParadoxNotion.Serialization.FullSerializer {
    /// <summary>Member serialization defines the method for how fields and properties will be
    /// serialized for an object.</summary>
    public enum fsMemberSerialization {
        /// <summary>All fields and properties that are marked with the [SerializeField]
        /// attribute will be serialized.</summary>
        OptIn,

        /// <summary>All public fields and properties will be serialized; members can opt
        /// out with the [NonSerialized] attribute.</summary>
        OptOut,

        /// <summary>All public fields and properties (that are not marked as NonSerialized)
        /// as well as private fields and properties marked with the [SerializedField]
        /// attribute will be serialized.</summary>
        Default
    }
}
