/*
 * One parameterless LanguageChanged callback with no return value, for implementers to define.
 */
using UnityEngine;

public interface IFontUser
{
    void LanguageChanged();
}
