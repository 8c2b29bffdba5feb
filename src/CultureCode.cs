/// <summary>
/// Two culture codes, GB and SE.
/// </summary>
public enum CultureCode { GB, SE }
