namespace gates.src.model
{
    /// <summary>
    /// Which way a row of spacers runs from the main block: up, or flat outward along its facing.
    /// </summary>
    public enum OrientationEnum
    {
        VERTICAL,
        HORIZONTAL
    }
}
