namespace NGameBase
{
    /// <summary>
    /// Attention: Do not change the existing values, append if
    /// a new button is needed!
    /// </summary>
    public enum ESpecialGameButtons
    {
        Ok = 0,
        Abort = 1,
        FirstAbility = 2,
        SecondAbility = 3,
        Up = 4,
        Down = 5,
        Left = 6,
        Right = 7
    }
}
