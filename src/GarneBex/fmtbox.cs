/*
 * Models a rectangular layout box that holds an inner content area and may hold child boxes, with
 * all coordinates in whole units. The outer rectangle is Offset for its position plus ExtLengths
 * for its size, and Right and Bottom are derived from them. The content has its own size in
 * IntLengths and is placed inside the outer size according to IntAlign for each direction. The
 * ExtInt members turn that placement into absolute coordinates by adding the box position.
 * Children live in a list that is created on the first Add or Insert, and BoxCount walks them
 * recursively.
 */
namespace GarneBex
{
    public class FmtBox :
        RptAligned
    {
        protected int GetLeft() => 
            fOffset.Horizontal;
        
        protected void SetLeft(int aValue) => 
            fOffset.Horizontal = aValue;

        protected int GetTop() => 
            fOffset.Vertical;
        
        protected void SetTop(int aValue) => 
            fOffset.Vertical = aValue;

        protected int GetWidth() => 
            fExtLengths.Horizontal;
        
        protected void SetWidth(int aValue) => 
            fExtLengths.Horizontal = aValue;

        protected int GetHeight() => 
            fExtLengths.Vertical;
        
        protected void SetHeight(int aValue) => 
            fExtLengths.Vertical = aValue;

        /// <summary>
        /// Right is inclusive: for Left 10 and Width 5 the box covers columns 10 to 14, so Right is
        /// 14.
        /// </summary>
        protected int GetRight() {
            return Left + Width - 1;
        }
        
        /// <summary>
        /// Keeps Left and changes Width. For Left 10, setting Right to 19 gives Width 10. The
        /// public Right setter uses this variant.
        /// </summary>
        protected void SetRightFixLeft(int aValue) {
            Width = aValue - Left + 1;
        }
        
        /// <summary>
        /// Keeps Width and moves Left, so the box shifts instead of resizing. For Width 5, setting
        /// Right to 19 gives Left 15.
        /// </summary>
        protected void SetRightFixWidth(int aValue) {
            Left = aValue - Width + 1;
        }

        protected int GetBottom() {
            return Top + Height - 1;
        }
        
        protected void SetBottomFixTop(int aValue) {
            Height = aValue - Top + 1;
        }
        
        protected void SetBottomFixHeight(int aValue) {
            Top = aValue - Height + 1;
        }

        /// <summary>
        /// Despite the name, the result holds the far corner (Right, Bottom), not the size.
        /// </summary>
        protected FmtLengths GetExtent() {
            return new FmtLengths(Right, Bottom);
        }
        
        /// <summary>
        /// Goes through the Right and Bottom setters, which keep Left and Top fixed. So this
        /// resizes the box so that its far corner lands on the given point.
        /// </summary>
        protected void SetExtent(FmtLengths aExtent) {
            Right = aExtent.Horizontal;
            Bottom = aExtent.Vertical;
        }

        protected FmtRectangle GetRectangle() {
            return new FmtRectangle(Left, Top, Width, Height);
        }
        
        /// <summary>
        /// Every value is written straight to the offset and extent objects, so the order of the
        /// four assignments does not matter.
        /// </summary>
        protected void SetRectangle(FmtRectangle aRectangle) {
            Top = aRectangle.Top;
            Left = aRectangle.Left;
            Width = aRectangle.Width;
            Height = aRectangle.Height;
        }

        /// <summary>
        /// Gives the content's start within the outer size along one direction. Middle centres it
        /// with integer division; for an outer length of 11 and content of 4 the start is 7 / 2 =
        /// 3. Last pushes it to the end, giving 7. Any other alignment gives 0. If the content is
        /// larger than the box, the result is negative.
        /// </summary>
        protected int GetIntOff(RptDirection aDirection) {
            int offset = 0;
            switch(IntAlign[aDirection]) {
                case RptAlign.Middle :
                    
                    offset = (ExtLengths[aDirection] - IntLengths[aDirection]) / 2;
                    
                    break;
                
                case RptAlign.Last :
                    
                    offset = ExtLengths[aDirection] - IntLengths[aDirection];
                    
                    break;
            }
            return offset;
        }

        protected FmtLengths GetIntOffset() {
            return new FmtLengths(IntLeft, IntTop);
        }
        
        /// <summary>
        /// This value is relative to the box's own Left. ExtIntLeft adds the box position.
        /// </summary>
        protected int GetIntLeft() {
            return GetIntOff(RptDirection.Horizontal);
        }
        
        protected int GetIntTop() {
            return GetIntOff(RptDirection.Vertical);
        }
        
        protected int GetIntWidth() {
            return IntLengths.Horizontal;
        }
        
        protected void SetIntWidth(int aValue) {
            IntLengths.Horizontal = aValue;
        }
        
        protected int GetIntHeight() {
            return IntLengths.Vertical;
        }
        
        protected void SetIntHeight(int aValue) {
            IntLengths.Vertical = aValue;
        }
        
        /// <summary>
        /// Inclusive, like Right: the content's last column relative to the box.
        /// </summary>
        protected int GetIntRight() {
            return IntLeft + IntWidth - 1;
        }

        protected int GetIntBottom() {
            return IntTop + IntHeight - 1;
        }

        protected FmtRectangle GetIntRectangle() {
            return new FmtRectangle(IntLeft, IntTop, IntWidth, IntHeight);
        }

        /// <summary>
        /// Gives the same point as (ExtIntLeft, ExtIntTop), built by adding the box offset to the
        /// content offset.
        /// </summary>
        protected FmtLengths GetExtIntOffset() {
            return FmtLengths.AddLengths(Offset, IntOffset);
        }

        protected int GetExtIntLeft() {
            return Left + IntLeft;
        }

        protected int GetExtIntTop() {
            return Top + IntTop;
        }
        
        protected int GetExtIntRight() {
            return Left + IntRight;
        }

        protected int GetExtIntBottom() {
            return Top + IntBottom;
        }

        /// <summary>
        /// Works out to IntWidth, because Left and IntLeft cancel: (Left + IntLeft + IntWidth - 1)
        /// - (Left + IntLeft) + 1.
        /// </summary>
        protected int GetExtIntWidth() {
            return ExtIntRight - ExtIntLeft + 1;
        }

        protected int GetExtIntHeight() {
            return ExtIntBottom - ExtIntTop + 1;
        }

        protected FmtRectangle GetExtIntRectangle() {
            return new FmtRectangle(ExtIntLeft, ExtIntTop, ExtIntWidth, ExtIntHeight);
        }

        /// <summary>
        /// Makes the outer size equal the content size, so GetIntOff then returns 0 in both
        /// directions whatever the alignment.
        /// </summary>
        protected void IntToExt() {
            ExtLengths = IntLengths.Copy();
        }

        protected RptDirection OtherDirection(RptDirection aDirection) => 
            aDirection == RptDirection.Horizontal ? RptDirection.Vertical : RptDirection.Horizontal;

        /// <summary>
        /// A box that never received a child has no list, and it reports 0 here instead of failing.
        /// </summary>
        protected virtual int GetCount() => 
            fBoxList != null ? fBoxList.Count : 0;

        protected bool GetIsGroup() {
            return Count > 0;
        }

        protected virtual FmtBox GetBox(int aIdx) => 
            fBoxList[aIdx];

        protected virtual void SetBox(int aIdx, FmtBox aBox) => 
            fBoxList[aIdx] = aBox;

        /// <summary>
        /// Counts this box plus every descendant, going through the virtual indexer. A box with two
        /// childless children gives 1 + 1 + 1 = 3. The loop runs idx from 0 up to Count and is
        /// skipped when Count is 0, which leaves the total at 1.
        /// </summary>
        protected virtual int GetBoxCount() {
            int total = 1;
            int idx;
            int last = Count - 1;
            idx = 0;
            if(idx <= last) {
                last++;
                do {
                    total = total + this[idx].BoxCount;
                    idx++;
                } while(idx != last);
            }
            return total;
        }

        /// <summary>
        /// Alignment copies are taken from the element only when one is given. Offset and both size
        /// objects start at zero. Without an element the primary direction is Horizontal.
        /// </summary>
        public FmtBox(RptElement aElement = null)
        {
            fElement = aElement;
            if(fElement != null) {
                IntAlign = fElement.IntAlign.Copy();
                ExtAlign = fElement.ExtAlign.Copy();
            }
            fOffset = new FmtLengths(0, 0) ?? throw new System.NullReferenceException("new FmtLengths(0, 0)");
            fIntLengths = new FmtLengths(0, 0) ?? throw new System.NullReferenceException("new FmtLengths(0, 0)");
            fExtLengths = new FmtLengths(0, 0) ?? throw new System.NullReferenceException("new FmtLengths(0, 0)");
            fPrimaryDirection = aElement != null ? aElement.Direction : RptDirection.Horizontal;
            // Only section and table elements carry a page break value; any other element, or
            // none, gives 0.
            fPageBreak = aElement as RptSection != null ? (aElement as RptSection).PageBreak : aElement as RptTable != null ? (aElement as RptTable).PageBreak : 0;
            // The child list stays unallocated until Add or Insert needs it, which keeps leaf
            // boxes without a list.
            fBoxList = null;
        }

        public virtual void Add(FmtBox aBox) {
            if(fBoxList == null) fBoxList = new System.Collections.Generic.List<FmtBox>();
            fBoxList.Add(aBox);
        }

        public virtual void Insert(int aIdx, FmtBox aBox) {
            if(fBoxList == null) fBoxList = new System.Collections.Generic.List<FmtBox>();
            fBoxList.Insert(aIdx, aBox);
        }

        /// <summary>
        /// Removes the child at the index and returns it. The index must name an existing child,
        /// because a box that never had children has no list to take from.
        /// </summary>
        public FmtBox Pull(int aIdx) {
            FmtBox pulled = fBoxList[aIdx];
            fBoxList.RemoveAt(aIdx);
            return pulled;
        }

        public RptElement Element {
            get => this.fElement;
            set => this.fElement = value;
        }

        public FmtLengths Offset {
            get => fOffset;
            set {
                // Rejecting null keeps the geometry getters free to dereference the offset at any
                // time. The two size setters below keep the same rule.
                if(value == null) throw new System.ArgumentNullException("value");
                this.fOffset = value;
            }
        }

        public FmtLengths ExtLengths {
            get => fExtLengths;
            set {
                if(value == null) throw new System.ArgumentNullException("value");
                this.fExtLengths = value;
            }
        }

        public FmtLengths IntLengths {
            get => fIntLengths;
            set {
                if(value == null) throw new System.ArgumentNullException("value");
                this.fIntLengths = value;
            }
        }

        public int PageBreak {
            get => this.fPageBreak;
            set => this.fPageBreak = value;
        }

        public int Left {
            get {
                return GetLeft();
            }
            set {
                SetLeft(value);
            }
        }

        public int Top {
            get {
                return GetTop();
            }
            set {
                SetTop(value);
            }
        }

        public int Width {
            get {
                return GetWidth();
            }
            set {
                SetWidth(value);
            }
        }

        public int Height {
            get {
                return GetHeight();
            }
            set {
                SetHeight(value);
            }
        }

        /// <summary>
        /// The setter changes Width and leaves Left in place; call SetRightFixWidth to move the box
        /// instead.
        /// </summary>
        public int Right {
            get {
                return GetRight();
            }
            set {
                SetRightFixLeft(value);
            }
        }

        /// <summary>
        /// The setter changes Height and leaves Top in place; SetBottomFixHeight moves the box
        /// instead.
        /// </summary>
        public int Bottom {
            get {
                return GetBottom();
            }
            set {
                SetBottomFixTop(value);
            }
        }

        public FmtLengths Extent {
            get {
                return GetExtent();
            }
            set {
                SetExtent(value);
            }
        }
        
        public FmtRectangle Rectangle {
            get {
                return GetRectangle();
            }
            set {
                SetRectangle(value);
            }
        }

        public FmtLengths IntOffset {
            get {
                return GetIntOffset();
            }
        }
        
        /// <summary>
        /// There is no setter: the horizontal content position is always derived from alignment and
        /// the two widths.
        /// </summary>
        public int IntLeft {
            get {
                return GetIntLeft();
            }
        }
        
        public int IntTop {
            get {
                return GetIntTop();
            }
        }
        
        public int IntWidth {
            get {
                return GetIntWidth();
            }
            set {
                SetIntWidth(value);
            }
        }
        
        public int IntHeight {
            get {
                return GetIntHeight();
            }
            set {
                SetIntHeight(value);
            }
        }
        
        public int IntRight {
            get {
                return GetIntRight();
            }
        }
        
        public int IntBottom {
            get {
                return GetIntBottom();
            }
        }

        public FmtRectangle IntRectangle {
            get {
                return GetIntRectangle();
            }
        }
        
        public FmtLengths ExtIntOffset {
            get {
                return GetExtIntOffset();
            }
        }
        
        public int ExtIntLeft {
            get {
                return GetExtIntLeft();
            }
        }
        
        public int ExtIntTop {
            get {
                return GetExtIntTop();
            }
        }
        
        public int ExtIntRight {
            get {
                return GetExtIntRight();
            }
        }
        
        public int ExtIntBottom {
            get {
                return GetExtIntBottom();
            }
        }
        
        public int ExtIntWidth {
            get {
                return GetExtIntWidth();
            }
        }
        
        public int ExtIntHeight {
            get {
                return GetExtIntHeight();
            }
        }

        public FmtRectangle ExtIntRectangle {
            get {
                return GetExtIntRectangle();
            }
        }

        public int BoxCount {
            get => this.GetBoxCount();
        }

        public bool IsGroup {
            get {
                return GetIsGroup();
            }
        }

        public int Count {
            get => this.GetCount();
        }
        
        /// <summary>
        /// This exposes the list itself, not a copy, so edits through it change the children
        /// directly. Setting it to null makes Count 0 again.
        /// </summary>
        public System.Collections.Generic.List<FmtBox> Boxes {
            get => fBoxList;
            set => fBoxList = value;
        }

        /// <summary>
        /// IndexerName gives the indexer the name Box, in place of the default Item, for languages
        /// that see it as a property.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Box")]
        public FmtBox this[int aIdx] {
            get => this.GetBox(aIdx);
            set => this.SetBox(aIdx, value);
        }
        
        public RptDirection PrimaryDirection {
            get => fPrimaryDirection;
            set => fPrimaryDirection = value;
        }
        
        /// <summary>
        /// Always the opposite of PrimaryDirection, so it changes whenever PrimaryDirection is set.
        /// </summary>
        public RptDirection SecondaryDirection {
            get {
                return OtherDirection(fPrimaryDirection);
            }
        }
        
        RptElement fElement;
        /// <summary>
        /// Holds Left in Horizontal and Top in Vertical.
        /// </summary>
        FmtLengths fOffset;
        /// <summary>
        /// Holds the outer Width and Height, by direction.
        /// </summary>
        FmtLengths fExtLengths;
        /// <summary>
        /// Holds the content's own width and height, which GetIntOff places inside fExtLengths.
        /// </summary>
        FmtLengths fIntLengths;
        System.Collections.Generic.List<FmtBox> fBoxList;
        RptDirection fPrimaryDirection;
        int fPageBreak;
    }
}
