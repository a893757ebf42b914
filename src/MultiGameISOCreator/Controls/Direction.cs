namespace MultiGameISOCreator.Controls
{


    /// <summary>
    /// enum which can either be up, right, down or left
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// Declaration order sets the values, Up through Left as 0 to 3.
        /// </summary>
        Up,
        Right,
        Down,
        Left
    }

}
