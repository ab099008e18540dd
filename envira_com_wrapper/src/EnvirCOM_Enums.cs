namespace envira_com_wrapper
{
    /// <summary>
    /// Log file time selection
    /// </summary>
    public enum TimeSelection
    {
        Hours =1,
        Minutes
    }

    /// <summary>
    /// List of applications
    /// </summary>
    public enum AppName
    {
        /// <summary>
        /// Numbering starts at 1 (NSU3 is 8); reordering changes values COM callers pass.
        /// </summary>
        NSUPro = 1,
        NSU,
        NSUint,
        NSUPilots,
        NCS,
        OMSI,
        Phoenix,
        NSU3
    };
}
