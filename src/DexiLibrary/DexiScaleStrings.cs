/*
 * Turns values on a scale into display text and parses that text back into DexiValue objects. For
 * writing, ValueOnScaleComposite picks a form by the value's kind; Element writes discrete indices
 * and Number writes floats, and the string overloads just flatten the CompositeString. For
 * reading, TryParseScaleValue trims the input and calls ParseScaleValue, which builds the value
 * through ParseElement and ParseFloat; any of these throws FormatException on bad input, and the
 * wrapper turns that into a ParseResult. ValueType and fInvariant act on both directions, so text
 * parses back as written only under the same settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GarneBex;

namespace DexiLibrary
{
    /// <summary>
    /// Writes scales and values on scales as text, and parses that text back. A discrete value
    /// element is written as the value name (ValueType Text) or its zero- or one-based index; an
    /// interval as "low:high", or "*" when it spans the whole scale and Simple is off; a set as
    /// elements separated by ";"; a distribution as "element/membership" items separated by ";";
    /// float values as numbers. Null and undefined values are written as "&lt;undefined&gt;".
    /// </summary>
    public class DexiScaleStrings
    {
        /// <summary>
        /// Chooses the invariant or the current culture for floats, both in Number and in
        /// ParseFloat; element indices always parse with the invariant culture.
        /// </summary>
        private bool fInvariant;
        private int fDecimals;

        /// <summary>
        /// aInvariant writes and reads numbers in the invariant culture; aDecimals is the number
        /// of decimals of memberships, offsets and floats (-1 for as many as needed).
        /// </summary>
        public DexiScaleStrings(bool aInvariant, ValueStringType aValueType, int aDecimals)
        {
            fInvariant = aInvariant;
            ValueType = aValueType;
            fDecimals = aDecimals;
        }

        /// <summary>Whether whole-scale intervals are written out instead of as "*".</summary>
        public bool Simple { get; set; }
        public ValueStringType ValueType { get; set; }

        /// <summary>
        /// The result of TryParseScaleValue: the value, or null and the error message.
        /// </summary>
        public class ParseResult
        {
            /// <summary>
            /// The setters are internal, so only library code fills a result: either Value is set,
            /// or Error is set and Value stays null.
            /// </summary>
            public DexiValue Value { get; internal set; }
            public string Error { get; internal set; }
        }

        /// <summary>
        /// Falls back to a number when ValueType is not Text, when the scale is not discrete, or
        /// when the index is out of range; in One mode index 2 is written "3", and in Text mode an
        /// out-of-range index is written zero-based.
        /// </summary>
        private string Element(int aIdx, DexiScale aScale)
        {
            DexiDiscreteScale lScale = aScale as DexiDiscreteScale;
            if (ValueType == ValueStringType.Text && lScale != null && 0 <= aIdx && aIdx < lScale.Count)
                return lScale.get_Names(aIdx);
            return Utils.IntToStr((ValueType == ValueStringType.One) ? aIdx + 1 : aIdx);
        }

        private string Number(double aFlt)
        {
            return Utils.FltToStr(aFlt, fDecimals, fInvariant);
        }

        /// <summary>
        /// The value names of a discrete scale separated by "; ", "continuous" for a continuous
        /// one, followed by its unit in brackets.
        /// </summary>
        public CompositeString ScaleComposite(DexiScale aScale)
        {
            var result = new CompositeString();
            if (aScale == null)
                result.Add(DexiString.SDexiNullScale);
            else if (aScale is DexiDiscreteScale)
                for (int i = 0; i < aScale.Count; i++)
                {
                    if (i > 0)
                        result.Add($"{DexiString.SListSeparator}{DexiString.SScaleSeparator}");
                    result.Add(((DexiDiscreteScale)aScale).get_Names(i));
                }
            else
                result.Add(DexiString.SContinuous);
            // The unit is added for continuous scales as well as discrete ones.
            if (aScale != null && !String.IsNullOrEmpty(aScale.ScaleUnit))
                result.Add($"{DexiString.SScaleSeparator}{DexiString.SUnitLeft}{aScale.ScaleUnit}{DexiString.SUnitRight}");
            return result;
        }

        public CompositeString ValueOnScaleComposite(DexiValue aValue, DexiScale aScale)
        {
            var result = new CompositeString();
            // The order of the checks matters: float values and non-discrete scales are tested
            // first, so a float value on a discrete scale is still written as a number. A
            // distribution that also reports HasIntSet skips the distribution form and is written
            // by one of the single, interval or set forms below.
            if (!DexiValue.MetaClass.Instance.ValueIsDefined(aValue))
                result.Add(DexiString.SDexiUndefinedValue);
            else if (aValue.IsFloat || !(aScale is DexiDiscreteScale))
                result.Add(aValue.HasFltSingle ? Number(aValue.AsFloat) : Number(aValue.LowFloat) + DexiString.SIntervalSeparator + Number(aValue.HighFloat));
            else if (aValue is DexiDistribution && !aValue.HasIntSet)
            {
                var lDistr = aValue.AsDistribution;
                // Zero memberships, tested with Utils.FloatEq, are left out, and each element
                // index is Base + i; for example, Base 1 with Distr [0.5, 0, 0.5] writes elements
                // 1 and 3.
                for (int i = 0; i < lDistr.Distr.Length; i++)
                    if (!Utils.FloatEq(lDistr.Distr[i], 0.0))
                    {
                        if (result.Count > 0)
                            result.Add(DexiString.SListSeparator.ToString());
                        result.Add(Element(lDistr.Base + i, aScale) + DexiString.SDistrSeparator + Number(lDistr.Distr[i]));
                    }
            }
            else if (aValue.HasIntSingle)
                result.Add(Element(aValue.AsInteger, aScale));
            else if (aValue.HasIntInterval)
            {
                // aScale is discrete in this branch, so Count is meaningful; on a three-value
                // scale, 0..2 is written "*" unless Simple is set.
                if (!Simple && aValue.LowInt == 0 && aValue.HighInt == aScale.Count - 1)
                    result.Add(DexiString.SFullInterval.ToString());
                else
                    result.Add(Element(aValue.LowInt, aScale) + DexiString.SIntervalSeparator + Element(aValue.HighInt, aScale));
            }
            else
                foreach (var lIdx in aValue.AsIntSet)
                {
                    if (result.Count > 0)
                        result.Add(DexiString.SListSeparator.ToString());
                    result.Add(Element(lIdx, aScale));
                }
            return result;
        }

        /// <summary>
        /// Each offset as its element followed by the signed offset, e.g. "medium+0.25";
        /// separated by ";".
        /// </summary>
        public CompositeString ValueOnScaleComposite(IntOffset[] aOffsets, DexiScale aScale)
        {
            var result = new CompositeString();
            if (aOffsets == null || aOffsets.Length == 0)
                result.Add(DexiString.SDexiUndefinedValue);
            else
                foreach (var lOff in aOffsets)
                {
                    if (result.Count > 0)
                        result.Add(DexiString.SListSeparator.ToString());
                    // A plus sign is added only for non-negative offsets, because Number already
                    // writes the minus sign; an offset of 0 gives "+0" and -0.25 gives "-0.25".
                    result.Add(Element(lOff.Int, aScale) + ((lOff.Off >= 0) ? DexiString.SOffsetPlus.ToString() : "") + Number(lOff.Off));
                }
            return result;
        }

        public string ValueOnScaleString(DexiValue aValue, DexiScale aScale)
        {
            return ValueOnScaleComposite(aValue, aScale).AsString;
        }

        public string ValueOnScaleString(IntOffset[] aOffsets, DexiScale aScale)
        {
            return ValueOnScaleComposite(aOffsets, aScale).AsString;
        }

        /// <summary>
        /// Parses the written forms back; on error Value is null and Error tells what failed.
        /// </summary>
        public ParseResult TryParseScaleValue(string aStr, DexiScale aScale)
        {
            var result = new ParseResult();
            try
            {
                // A null string is treated as empty. Only FormatException is caught; any other
                // exception reaches the caller.
                result.Value = ParseScaleValue((aStr ?? "").Trim(), aScale);
            }
            catch (FormatException e)
            {
                result.Error = e.Message;
            }
            return result;
        }

        private DexiValue ParseScaleValue(string aStr, DexiScale aScale)
        {
            if (aScale == null)
                throw new FormatException(String.Format(DexiString.SDexiValueParseNullScale, aStr));
            // Both the long and the short undefined token are accepted.
            if (aStr == DexiString.SDexiUndefinedValue || aStr == DexiString.SUndefValueShort.ToString())
                return new DexiUndefinedValue();
            // Splitting on the interval separator comes first, and exactly two parts means an
            // interval. On a non-discrete scale any other number of parts falls through to parsing
            // the whole string as one float.
            var lParts = aStr.Split(DexiString.SIntervalSeparator);
            if (!(aScale is DexiDiscreteScale))
            {
                if (lParts.Length == 2)
                    return new DexiFltInterval(ParseFloat(aStr, lParts[0]), ParseFloat(aStr, lParts[1]));
                return new DexiFltSingle(ParseFloat(aStr, aStr));
            }
            // This check comes after the float branch, so on a continuous scale "*" goes to
            // ParseFloat and is reported as a float error.
            if (aStr == DexiString.SFullInterval.ToString())
                return new DexiIntInterval(0, aScale.Count - 1);
            if (lParts.Length == 2)
                return new DexiIntInterval(ParseElement(aStr, lParts[0], aScale), ParseElement(aStr, lParts[1], aScale));
            lParts = aStr.Split(DexiString.SListSeparator);
            // A single distribution separator anywhere makes the whole string a distribution.
            // Every ';' item must then be element/membership; elements not named keep 0, a
            // repeated element keeps its last membership, and the result always has Base 0 and
            // spans the whole scale.
            if (aStr.IndexOf(DexiString.SDistrSeparator) >= 0)
            {
                var lDistr = Utils.NewFltArray(aScale.Count, 0.0);
                foreach (var lPart in lParts)
                {
                    var lItem = lPart.Split(DexiString.SDistrSeparator);
                    if (lItem.Length != 2)
                        throw new FormatException(String.Format(DexiString.SDexiValueParseError, aStr));
                    lDistr[ParseElement(aStr, lItem[0], aScale)] = ParseFloat(aStr, lItem[1]);
                }
                return new DexiDistribution(0, lDistr);
            }
            // Items are kept in the given order, duplicates included.
            if (lParts.Length > 1)
            {
                var lSet = new List<int>();
                foreach (var lPart in lParts)
                    lSet.Add(ParseElement(aStr, lPart, aScale));
                return new DexiIntSet(lSet.ToArray());
            }
            return new DexiIntSingle(ParseElement(aStr, aStr, aScale));
        }

        private int ParseElement(string aStr, string aPart, DexiScale aScale)
        {
            int result;
            aPart = aPart.Trim();
            // In Text mode only names are accepted, and an unknown name gives -1. The cast holds
            // because ParseScaleValue calls this only for discrete scales.
            if (ValueType == ValueStringType.Text)
                result = ((DexiDiscreteScale)aScale).NameList().IndexOf(aPart);
            else if (int.TryParse(aPart, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                // One mode subtracts 1 before the bounds check, so "0" becomes -1 and is reported
                // as out of bounds; in Zero mode "3" on a three-value scale is out of bounds too.
                if (ValueType == ValueStringType.One)
                    result--;
                if (result < 0 || result >= aScale.Count)
                    throw new FormatException(String.Format(DexiString.SDexiValueParseOutOfBounds, aStr));
            }
            else
                result = -1;
            // Unparsable text and unknown names get this message, which is separate from the
            // out-of-bounds one.
            if (result < 0)
                throw new FormatException(String.Format(DexiString.SDexiValueParseInt, aStr, aPart));
            return result;
        }

        private double ParseFloat(string aStr, string aPart)
        {
            double result;
            // The culture follows fInvariant, so a comma decimal may fail under the invariant
            // culture.
            if (!double.TryParse(aPart.Trim(), NumberStyles.Float, fInvariant ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture, out result))
                throw new FormatException(String.Format(DexiString.SDexiValueParseFlt, aStr, aPart));
            return result;
        }
    }
}
