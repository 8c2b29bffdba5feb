/// <summary>
/// Three drop outcomes: Hit, Miss and Out.
/// </summary>
public enum DropResult { Hit, Miss, Out }
