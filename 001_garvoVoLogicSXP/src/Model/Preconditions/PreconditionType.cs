namespace garvoVo.Logic.SXP.Model.Preconditions
{
    /// <summary>
    /// Kinds of precondition an action can carry. No action carries one yet, so there are no
    /// kinds.
    /// </summary>
    public enum PreconditionType
    {
    }
}
