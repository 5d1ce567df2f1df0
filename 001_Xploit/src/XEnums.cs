namespace Xploit
{
    /*
     * Draw passes of an XModel
     */
    public enum DrawTechnique
    {
        /// <summary>
        /// Values index XModel's technique names, so Final selects "ShadowedScene".
        /// </summary>
        DepthIntensity = 0,
        ShadowMap = 1,
        Final = 2
    }

    /*
     * Post processing effects of the XPostProcessor
     */
    public enum ShaderType
    {
        /// <summary>
        /// Values index XPostProcessor.AllTechniques, so both orders must stay in step.
        /// </summary>
        None = 0,
        ToonShaded = 1,
        Outlined = 2,
        Sketched = 3,
        BlackAndWhite = 4,
        GreyScale = 5,
        Embossed = 6,
        Blurred = 7,
        Drugged = 8,
        MajorRed = 9,
        MajorBlue = 10,
        MajorGreen = 11,
        Negative = 12
    }
}
