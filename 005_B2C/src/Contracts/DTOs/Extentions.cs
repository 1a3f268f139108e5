namespace B2C.Contracts.DTOs;

/// <summary>
/// Imported statically by B2CService; it holds no helpers of its own yet.
/// </summary>
public static class Extentions
{
}
