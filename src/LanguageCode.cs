/// <summary>
/// Two language codes the code can name, EN and SV.
/// </summary>
public enum LanguageCode { EN, SV }
