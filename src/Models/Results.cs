namespace ZalneRel.CSVerter.Models {
    /// <summary>
    /// Compatibility_Notification means the export succeeded, but at least one source was matched
    /// by import name rather than by display header.
    /// </summary>
    internal enum Results {
        Success = 0,
        Failure = 1,
        Compatibility_Notification = 2,
    }
}
