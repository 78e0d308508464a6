/*
 * Small mutable value types for layout: a generic horizontal/vertical pair with an integer version
 * (FmtLengths) and a double version (FmtDistances), plus an integer rectangle. FmtLengths can be
 * built from FmtDistances by scaling and rounding each component. The pair types' add and copy
 * operations return new objects rather than changing their inputs.
 */
using System;
using RemObjects.Elements.RTL;

namespace GarneBex
{
    public class FmtHorizontalVertical<T>
    {
        private T fHorizontal;
        private T fVertical;

        /// <summary>
        /// Any direction other than Horizontal selects the vertical value.
        /// </summary>
        protected T GetValue(RptDirection aDirection)
        {
            return aDirection == RptDirection.Horizontal ? fHorizontal : fVertical;
        }

        protected void SetValue(RptDirection aDirection, T aValue)
        {
            if (aDirection == RptDirection.Horizontal) fHorizontal = aValue; else fVertical = aValue;
        }

        /// <summary>
        /// IndexerName sets the metadata name of the indexer. The subclasses declare their own
        /// public indexers named Length and Distance.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Value")]
        protected T this[RptDirection aDirection]
        {
            get
            {
                return this.GetValue(aDirection);
            }
            set
            {
                this.SetValue(aDirection, value);
            }
        }

        public FmtHorizontalVertical(T aHorizontal, T aVertical)
        {
            this.fHorizontal = aHorizontal;
            this.fVertical = aVertical;
        }

        public override
        string ToString()
        {
            return string.Format("{0}, {1}", this.fHorizontal, this.fVertical);
        }

        public T Horizontal
        {
            get
            {
                return this.fHorizontal;
            }
            set
            {
                this.fHorizontal = value;
            }
        }

        public T Vertical
        {
            get
            {
                return this.fVertical;
            }
            set
            {
                this.fVertical = value;
            }
        }
    }

    public class FmtLengths : FmtHorizontalVertical<int>
    {
        public FmtLengths(int aHorizontal, int aVertical) : base(aHorizontal, aVertical)
        {
        }

        public FmtLengths(FmtLengths aLengths) : base(aLengths.Horizontal, aLengths.Vertical)
        {
        }

        /// <summary>
        /// Rounds aMultiply·value per component; 2.54 with aMultiply 100 gives 254.
        /// </summary>
        public FmtLengths(double aHorizontal, double aVertical, double aMultiply = 1.0) : base(0, 0)
        {
            this.AssignDistances(aHorizontal, aVertical, aMultiply);
        }

        public FmtLengths(FmtDistances aDistances, double aMultiply = 1.0) : base(0, 0)
        {
            this.AssignDistances(aDistances, aMultiply);
        }

        [System.Runtime.CompilerServices.IndexerName("Length")]
        public int this[RptDirection aDirection]
        {
            get
            {
                return this.GetValue(aDirection);
            }
            set
            {
                this.SetValue(aDirection, value);
            }
        }

        /// <summary>
        /// Adds component-wise into a new object; neither argument changes.
        /// </summary>
        public static FmtLengths AddLengths(FmtLengths aLength1, FmtLengths aLength2)
        {
            return new FmtLengths(aLength1.Horizontal + aLength2.Horizontal, aLength1.Vertical + aLength2.Vertical);
        }

        public void Clear()
        {
            this.Horizontal = 0;
            this.Vertical = 0;
        }

        public FmtLengths Copy()
        {
            return new FmtLengths(Horizontal, Vertical);
        }

        /// <summary>
        /// Converts by scaling, then rounding through RemObjects.Elements.RTL.Math.Round and
        /// casting to int.
        /// </summary>
        public void AssignDistances(double aHorizontal, double aVertical, double aMultiply = 1.0)
        {
            this.Horizontal = (int)RemObjects.Elements.RTL.Math.Round(aMultiply * aHorizontal);
            this.Vertical = (int)RemObjects.Elements.RTL.Math.Round(aMultiply * aVertical);
        }

        public void AssignDistances(FmtDistances aDistances, double aMultiply = 1.0)
        {
            this.AssignDistances(aDistances.Horizontal, aDistances.Vertical, aMultiply);
        }
    }

    public class FmtDistances : FmtHorizontalVertical<System.Double>
    {
        [System.Runtime.CompilerServices.IndexerName("Distance")]
        public double this[RptDirection aDirection]
        {
            get
            {
                return this.GetValue(aDirection);
            }
            set
            {
                this.SetValue(aDirection, value);
            }
        }

        public static FmtDistances AddDistances(FmtDistances aDistance1, FmtDistances aDistance2)
        {
            return new FmtDistances(aDistance1.Horizontal + aDistance2.Horizontal, aDistance1.Vertical + aDistance2.Vertical);
        }

        /// <summary>
        /// Static helper, independent of any instance; it wraps aDist as an RptDimension in inch
        /// units.
        /// </summary>
        public static RptDimension Inches(double aDist)
        {
            return new RptDimension(aDist, RptUnit.Inch);
        }

        public void Clear()
        {
            this.Horizontal = 0.0;
            this.Vertical = 0.0;
        }

        public FmtDistances Copy()
        {
            return new FmtDistances(Horizontal, Vertical);
        }

        public FmtDistances(double aHorizontal, double aVertical) : base(aHorizontal, aVertical)
        {
        }
    }

    /// <summary>
    /// Integer rectangle with public fields, given as origin and size.
    /// </summary>
    public class FmtRectangle
    {

        public int Left;
        public int Top;
        public int Width;
        public int Height;

        public FmtRectangle(int aLeft = 0, int aTop = 0, int aWidth = 0, int aHeight = 0)
        {
            this.Left = aLeft;
            this.Top = aTop;
            this.Width = aWidth;
            this.Height = aHeight;
        }

        public FmtRectangle Copy()
        {
            return new FmtRectangle(Left, Top, Width, Height);
        }

        /// <summary>
        /// Inclusive edge: Left 10 and Width 5 give Right 14, and Width 0 gives Left − 1.
        /// </summary>
        public int Right
        {
            get
            {
                return Left + Width - 1;
            }
        }

        public int Bottom
        {
            get
            {
                return Top + Height - 1;
            }
        }

        public override
        string ToString()
        {
            return string.Format("{0}, {1}, {2}, {3}", Left, Top, Width, Height);
        }
    }
}
