/// <summary>
/// Two graphic variants a screen can switch between through SetGraphicAlternative.
/// </summary>
public enum GraphicAlternative { AltA, AltB }
