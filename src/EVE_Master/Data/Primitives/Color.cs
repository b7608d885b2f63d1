namespace EVE_Master.Data.Primitives;

/// <summary>
/// Channels run from 0 to 1.
/// </summary>
public readonly record struct Color(float R, float G, float B, float A);
