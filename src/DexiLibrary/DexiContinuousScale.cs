namespace DexiLibrary
{
    /// <summary>
    /// Scale of real numbers. Values up to BGLow are bad and from BGHigh on good; an infinite
    /// bound leaves that group empty.
    /// </summary>
    public class DexiContinuousScale : DexiScale
    {
        public override bool IsContinuous { get { return true; } }
        public double BGLow { get; set; } = double.NegativeInfinity;
        public double BGHigh { get; set; } = double.PositiveInfinity;
    }
}
