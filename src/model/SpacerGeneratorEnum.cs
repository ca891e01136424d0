namespace gates.src.model
{
    /// <summary>
    /// Whether a spacer list carries no blocks, or the spacer block of the structure's variant.
    /// </summary>
    public enum SpacerGeneratorEnum
    {
        NONE,
        CLONE,
        VARIANT
    }
}
