namespace PDF_Scanner.AlphaBlending
{
    /// <summary>
    /// Interpolation Constants
    /// </summary>
    public enum InterpolationHint
    {
        /// <summary>
        /// Interpolation mode to rendering method to use.
        /// </summary>
        InterpolationHintDefault,

        /// <summary>
        /// Use the nearest neighbor color.
        /// </summary>
        InterpolationHintNearestNeighbor,

        /// <summary>
        /// Bilinear interpolation.
        /// </summary>
        InterpolationHintBilinear,

        /// <summary>
        /// Members have no explicit values, so each equals its position from 0, and inserting a
        /// member renumbers every member after it.
        /// </summary>
        InterpolationHintAveraging,

        InterpolationHintBicubic
    }   

    /// <summary>
    /// Pick up alpha values
    /// </summary>
    public enum SourceConstantAlpha : byte
    {
        /// <summary>
        /// Fully transparent
        /// </summary>
        Transparent = 0x00,
        /// <summary>
        /// No transparency
        /// </summary>
        Opaque = 0xFF
    }

    /// <summary>
    /// The BLENDFUNCTION that AlphaBlend takes: operation, flags, constant alpha and alpha format.
    /// </summary>
    public struct BlendFunction
    {
        public byte BlendOp;
        public byte BlendFlags;
        public SourceConstantAlpha SourceConstantAlpha;
        public byte AlphaFormat;
    }
}
