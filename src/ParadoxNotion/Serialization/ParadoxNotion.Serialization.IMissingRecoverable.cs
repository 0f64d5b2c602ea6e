namespace ParadoxNotion.Serialization
{
    ///<summary>Anything that should be able to be recovered after a missing type or missing assembly</summary>
    public interface IMissingRecoverable {
        /// <summary>
        /// Plain strings, so the missing type is held only by name.
        /// </summary>
        string missingType { get; set; }
        string recoveryState { get; set; }
    }
}
