using System;

/// <summary>
/// Attribute for the script execution order
/// </summary>
public class ScriptOrder : Attribute
{
    /// <summary>
    /// Holds the requested execution order; this attribute does not apply it by itself.
    /// </summary>
    public int order;
    public ScriptOrder(int order)
    {
        this.order = order;
    }
}
