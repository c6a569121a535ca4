/*
 * Sound names as plain enum members with default sequential values.
 */
namespace NGameBase.Actors
{
    public enum ESoundName
    {
        bzz,
        oof,
        plupp,
        Raindrop1,
        Raindrop2,
        Raindrop3,
        Raindrop4,
        SmokeMachine
    }
}
