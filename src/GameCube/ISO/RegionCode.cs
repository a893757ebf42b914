namespace GameCube.ISO
{


    /// <summary>
    /// enum which specifies the games region
    /// can be either JAP, USA or PAL
    /// </summary>
    public enum RegionCode
    {
        /// <summary>
        /// Declaration order sets the values, so JAP is 0 and PAL is 2.
        /// </summary>
        JAP,
        USA,
        PAL
    }
}
