namespace Combat
{
    /// <summary>
    /// Named by `using static` directives only; the combat contract is ICombatUnit.
    /// </summary>
    public interface ICombatEntity
    {
    }
}
