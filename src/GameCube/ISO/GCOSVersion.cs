namespace GameCube.ISO
{


    /// <summary>
    /// enum which denotes the image could either have FW 3.0 Single Layer (Crossflashed) or 4.0 Single Layer (Modchip) format
    /// </summary>
    public enum GCOSVersion
    {
        /// <summary>
        /// Declaration order sets the values, so Version3_0 is 0.
        /// </summary>
        Version3_0,
        Version4_0
    }
}
