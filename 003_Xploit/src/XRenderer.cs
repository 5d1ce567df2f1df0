/*
 * Declares two enumerations whose values start at zero in the order listed.
 */
namespace Xploit
{
    public enum DrawTechnique
    {
        DepthIntensity,
        ShadowMap,
        Final,
    }
    public enum ShaderType
    {
        /// <summary>
        /// Because None is 0, a default ShaderType value is None.
        /// </summary>
        None,
        ToonShaded,
        Outlined,
        Sketched,
        BlackAndWhite,
        GreyScale,
        Embossed,
        Blurred,
        Drugged,
        MajorRed,
        MajorBlue,
        MajorGreen,
        Negative,
    }
}
