using System;

/// <summary>
/// Attribute to mark a class or member to be localized when Localization Tagging is invoked.
/// </summary>
public class Localizable : System.Attribute
{
}
