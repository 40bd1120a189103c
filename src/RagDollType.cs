namespace BRABEDOR
{
    /// <summary>
    /// Selects which of the three pre-built ragdolls is active; each one uses its own XML rig and
    /// head textures. SHIFTY is the default of a ragdoll not yet given one. Values 0 to 3, in declared order.
    /// </summary>
    public enum RagDollType
    {
        FRONT = 0,
        LEFT,
        RIGHT,
        SHIFTY
    };
}
