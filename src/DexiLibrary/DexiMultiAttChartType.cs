namespace DexiLibrary
{
    /// <summary>
    /// Kind of chart that shows alternatives over several attributes.
    /// </summary>
    public enum DexiMultiAttChartType { Radar }
}
