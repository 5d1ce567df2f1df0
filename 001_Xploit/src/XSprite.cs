/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace Xploit
{
    public class XSprite
    {
        public XSprite()
        { }
    }
}
