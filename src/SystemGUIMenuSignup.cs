using UnityEngine;
using System;

/// <summary>
/// Passes the parameters from the designer for a SystemGUIMenu signup.
/// </summary>
[Serializable]
public class SystemGUIMenuSignup
{
    /// <summary>
    /// A SystemGUIMenu to which to add a button.
    /// </summary>
    public SystemGUIMenu menu;

    /// <summary>
    /// The draw order.
    /// Lower values are drawn earlier.
    /// </summary>
    public float drawOrder;
}
