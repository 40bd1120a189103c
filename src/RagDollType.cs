namespace BRABEDOR
{
    /// <summary>
    /// Values 0 to 2, in declared order.
    /// </summary>
    public enum RagDollType
    {
        FRONT = 0,
        LEFT,
        RIGHT
    };
}
