namespace DexiLibrary
{
    /// <summary>
    /// How DexiWeightTree derives attribute weights from tabular functions: as actual or normalized
    /// actual weights, or as one of the information-based importance measures.
    /// </summary>
    public enum DexiWeightType { Simple, Normalized, InfoGain, GainRatio, GiniGain, ChiSquare }
}
