/// <summary>
/// Serializable device choice with explicit values: iPhoneOnly 0, iPadOnly 1, iPhoneAndiPad 2.
/// </summary>
[System.Serializable]
public enum RuntimeIOSTargetDevice
{
   iPhoneOnly=0,
   iPadOnly=1,
   iPhoneAndiPad=2
}
