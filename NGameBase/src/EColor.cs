/*
 * Colors that Player uses to pick its flower and bee animation.
 */
namespace NGameBase
{
    public enum EColor
    {
        EPink,
        EYellow,
        EWhite
    }
}
