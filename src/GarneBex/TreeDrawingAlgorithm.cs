/*
 * Computes a layout for a tree of TreeDrawNode objects: one Y per depth level, an X per node, and
 * a mapping of both into output space through mirroring, stretch and offset. Setters only raise
 * two dirty flags, one for structure and one for placement. AssurePlacement, which the Width and
 * Height getters reach, rebuilds the level chains when structure is dirty and runs Place again
 * when placement is dirty. Place sets level Y positions from each level's largest Above and Below.
 * It then sets X by a bottom-up cursor pass or a Walker-style pass; both store deferred shifts in
 * XMod, which Align adds down the tree before anything left of 0 is shifted right.
 */
namespace GarneBex
{
using System;
using System.Linq;
	
public class TreeDrawingAlgorithm {
  private TreeDrawNode fRoot;
  private Boolean fVirtualRoot;
  /// <summary>
  /// Set by a new root or a terminal-alignment change; AssureLinks rebuilds the level chains and
  /// clears it.
  /// </summary>
  private Boolean fModifiedStructure;
  /// <summary>
  /// Set by setters that affect layout and by AssureLinks; AssurePlacement runs Place and then
  /// clears it.
  /// </summary>
  private Boolean fModifiedNodes;
  private TreeDrawMethod fDrawMethod;
  private TreeOrientation fOrientation;
  private Double fLevelSeparation;
  private Double fMinLevelSeparation;
  private Double fNodeSeparation;
  private Boolean fAlignTerminals;
  private Boolean fAlignLevels;
  private TreeAlignParents fAlignParents;
  /// <summary>
  /// Smallest left edge found by Align; a negative value means the layout must be shifted right.
  /// </summary>
  private Double fLeft;
  private Double fHeight;
  private Int32 fLevels;
  /// <summary>
  /// Head and tail of each depth's chain, threaded through LeftNode/RightNode; with AlignTerminals
  /// the last entry holds the chain of all terminals instead.
  /// </summary>
  private TreeDrawNode[] fLevelFirst;
  private TreeDrawNode[] fLevelLast;
  private Boolean fXMirror;
  private Boolean fYMirror;
  private Double fXOffset;
  private Double fYOffset;
  /// <summary>
  /// Output sizes, kept as stretch times the layout extent; setting a size derives the stretch
  /// instead.
  /// </summary>
  private Double fXSize;
  private Double fYSize;
  private Double fWidth;
  private Double fXStretch;
  private Double fYStretch;
  
  /// <summary>
  /// Assigning the current root does nothing; a new root gets the back-reference, loses its parent
  /// and forces the links to be rebuilt.
  /// </summary>
  protected void SetRoot(
    TreeDrawNode aRoot
  ) {
    if (fRoot == aRoot)
      return;
    fRoot = aRoot;
    if (fRoot != null) {
      fRoot.TreeDrawing = this;
      fRoot.Parent = null;
    }
    ModifiedStructure();
  }//SetRoot
  
  protected void SetDrawMethod(
    TreeDrawMethod aMethod
  ) {
    if (fDrawMethod != aMethod)
      Modified();
    fDrawMethod = aMethod;
  }//SetDrawMethod
  
  protected void SetOrientation(
    TreeOrientation aOrientation
  ) {
    if (fOrientation != aOrientation)
      Modified();
    fOrientation = aOrientation;
  }//SetOrientation
  
  protected void SetLevelSeparation(
    Double aSeparation
  ) {
    if (fLevelSeparation != aSeparation)
      Modified();
    fLevelSeparation = aSeparation;
  }//SetLevelSeparation
  
  protected void SetMinLevelSeparation(
    Double aSeparation
  ) {
    if (fMinLevelSeparation != aSeparation)
      Modified();
    fMinLevelSeparation = aSeparation;
  }//SetMinLevelSeparation
  
  protected void SetNodeSeparation(
    Double aSeparation
  ) {
    if (fNodeSeparation != aSeparation)
      Modified();
    fNodeSeparation = aSeparation;
  }//SetNodeSeparation
  
  /// <summary>
  /// Terminal alignment changes which chain terminals join, so it dirties structure rather than
  /// placement; AssureLinks then dirties placement too.
  /// </summary>
  protected void SetAlignTerminals(
    Boolean aAlign
  ) {
    if (fAlignTerminals != aAlign)
      ModifiedStructure();
    fAlignTerminals = aAlign;
  }//SetAlignTerminals
  
  protected void SetAlignLevels(
    Boolean aAlign
  ) {
    if (fAlignLevels != aAlign)
      Modified();
    fAlignLevels = aAlign;
  }//SetAlignLevels
  
  protected void SetAlignParents(
    TreeAlignParents aAlign
  ) {
    if (fAlignParents != aAlign)
      Modified();
    fAlignParents = aAlign;
  }//SetAlignParents
  
  /// <summary>
  /// Stretch is the lasting setting: Place calls this with the current stretch so the size follows
  /// a changed width.
  /// </summary>
  protected void SetXStretch(
    Double aStretch
  ) {
    fXStretch = aStretch;
    fXSize = fXStretch * fWidth;
  }//SetXStretch
  
  protected void SetYStretch(
    Double aStretch
  ) {
    fYStretch = aStretch;
    fYSize = fYStretch * fHeight;
  }//SetYStretch
  
  /// <summary>
  /// Needs a nonzero stored width for a finite stretch; the width is read as stored, without
  /// forcing placement.
  /// </summary>
  protected void SetXSize(
    Double aSize
  ) {
    fXSize = aSize;
    fXStretch = fXSize / fWidth;
  }//SetXSize
  
  protected void SetYSize(
    Double aSize
  ) {
    fYSize = aSize;
    fYStretch = fYSize / fHeight;
  }//SetYSize
  
  protected Double GetWidth() {
    AssurePlacement();
    return fWidth;
  }//GetWidth
  
  protected Double GetHeight() {
    AssurePlacement();
    return fHeight;
  }//GetHeight
  
  /// <summary>
  /// Adds a half before rounding, so a width of 3.2 or 3.7 becomes 4; placement is forced through
  /// GetWidth.
  /// </summary>
  protected Int32 GetW() {
    return (Int32)RemObjects.Elements.RTL.Math.Round(GetWidth() + 0.5);
  }//GetW
  
  protected Int32 GetH() {
    return (Int32)RemObjects.Elements.RTL.Math.Round(GetHeight() + 0.5);
  }//GetH
  
  /// <summary>
  /// Same rounding applied to the output size, but placement is not forced.
  /// </summary>
  protected Int32 GetXS() {
    return (Int32)RemObjects.Elements.RTL.Math.Round(XSize + 0.5);
  }//GetXS
  
  protected Int32 GetYS() {
    return (Int32)RemObjects.Elements.RTL.Math.Round(YSize + 0.5);
  }//GetYS
  
  protected Int32 GetX0() {
    return (Int32)RemObjects.Elements.RTL.Math.Round(fXOffset);
  }//GetX0
  
  protected Int32 GetY0(
  ) {
    return (Int32)RemObjects.Elements.RTL.Math.Round(fYOffset);
  }//GetY0
  
  /// <summary>
  /// Right edge in output units: the rounded offset plus the rounded size, e.g. offset 10.4 and
  /// size 20.6 give 10 + 21 = 31.
  /// </summary>
  protected Int32 GetX1() {
    return (Int32)(X0 + RemObjects.Elements.RTL.Math.Round(fXSize));
  }//GetX1
  
  protected Int32 GetY1() {
    return (Int32)(Y0 + RemObjects.Elements.RTL.Math.Round(fYSize));
  }//GetY1
  
  /// <summary>
  /// Precondition: links are built and aLev is in 0..Levels-1; the level's Y is read from its first
  /// node.
  /// </summary>
  protected Double GetLevelY(
    Int32 aLev
  ) {
    return fLevelFirst[aLev].Y;
  }//GetLevelY
  
  /// <summary>
  /// Both level helpers read the chains as they stand and do not call AssureLinks.
  /// </summary>
  protected Double GetLevelAbove(
    Int32 aLev
  ) {
    Double Above, Below;
    LevelSize(aLev, out Above, out Below);
    return Above;
  }//GetLevelAbove
  
  protected Double GetLevelBelow(
    Int32 aLev
  ) {
    Double Above, Below;
    LevelSize(aLev, out Above, out Below);
    return Below;
  }//GetLevelBelow
  
  protected virtual Boolean GetXMirror() {
    return fXMirror;
  }//GetXMirror
  
  protected virtual Boolean GetYMirror() {
    return fYMirror;
  }//GetYMirror
  
  /// <summary>
  /// Levels is the deepest depth plus one, e.g. a root with grandchildren gives 3; an empty tree
  /// gives 0 and empty arrays, which MakeLinks fills later.
  /// </summary>
  protected void MakeLevels() {
    fLevels = 0;
    if (Root != null) {
      MakeLevAux(Root, 0);
      fLevels += 1;
    }
    fLevelFirst = new TreeDrawNode[fLevels];
    fLevelLast = new TreeDrawNode[fLevels];
    for (
      Int32 i = 0; i < fLevels; i++
    ) {
      fLevelFirst[i] = null;
      fLevelLast[i] = null;
    }
  }//MakeLevels
  
  private void MakeLevAux(
    TreeDrawNode aNode,
    Int32 aLevel
  ) {
    if (aLevel > fLevels)
      fLevels = aLevel;
    for (
      TreeDrawNode Child = aNode.FirstChild; Child != null; 
        Child = Child.NextChild
    ) {
      MakeLevAux(Child, (aLevel + 1));
    }
  }//MakeLevAux
  
  /// <summary>
  /// Turns deferred offsets into positions: each node is moved by the sum of its ancestors' XMod,
  /// and its own XMod is passed only to its children. Along the way it raises fWidth to the
  /// furthest right edge and lowers fLeft to the furthest left edge, so callers must preset both.
  /// </summary>
  protected void Align(
    TreeDrawNode aNode,
    Double aMod
  ) {
    Double D;
    aNode.XPos = aNode.XPos + aMod;
    aMod += aNode.XMod;
    D = aNode.XPos + aNode.After;
    fWidth = Math.Max(fWidth, D);
    D = aNode.XPos - aNode.Before;
    fLeft = Math.Min(fLeft, D);
    for (
      TreeDrawNode Child = aNode.FirstChild; Child != null; 
        Child = Child.NextChild
    ) {
      Align(Child, aMod);
    }
  }//Align
  
  /// <summary>
  /// Moves a whole subtree by one amount and leaves XMod untouched.
  /// </summary>
  protected void Shift(
    TreeDrawNode aNode,
    Double aMod
  ) {
    aNode.XPos = aNode.XPos + aMod;
    for (
      TreeDrawNode Child = aNode.FirstChild; Child != null; 
        Child = Child.NextChild
    ) {
      Shift(Child, aMod);
    }
  }//Shift
  
  /// <summary>
  /// X is the running cursor where the next terminal may start; ReAlign records that some parent
  /// stored an XMod that Align must apply.
  /// </summary>
  private struct BottomUpState {
    public Double X;
    public TreeDrawingAlgorithm Owner;
    public Boolean ReAlign;
  };
  
  /// <summary>
  /// Post-order pass: terminals take consecutive places from the shared cursor in visiting order,
  /// and each parent is centred over its children; the returned bounds cover the subtree's
  /// horizontal extent.
  /// </summary>
  private void PlacePRW(
    ref BottomUpState aState,
    TreeDrawNode aNode,
    out Double LBound,
    out Double RBound
  ) {
    aNode.XMod = 0;
    if (aNode.IsTerminal) {
      // Separation is skipped while the cursor is still at 0, which holds before the first
      // terminal.
      if (aState.X > 0) {
        aState.X += aState.Owner.fNodeSeparation;
      }
      LBound = aState.X;
      aState.X += aNode.Before;
      aNode.XPos = aState.X;
      aState.X += aNode.After;
      RBound = aState.X;
    } else {
      TreeDrawNode Child = aNode.FirstChild;
      PlacePRW(ref aState, Child, out LBound, out RBound);
      Double FirstXPos = Child.XPos;
      Double LastXPos = Child.XPos;
      Child = Child.NextChild;
      for (; Child != null; Child = Child.NextChild) {
        Double LeftBound, RightBound;
        PlacePRW(ref aState, Child, out LeftBound, out RightBound);
        LBound = Math.Min(LBound, LeftBound);
        RBound = Math.Max(RBound, RightBound);
        LastXPos = Child.XPos;
      }
      // Descendants centres on the first and last child positions; the other modes centre on the
      // full extent of the children's subtrees.
      if (aState.Owner.fAlignParents == TreeAlignParents.Descendants) {
        aNode.XPos = (FirstXPos + LastXPos) / 2;
      } else {
        aNode.XPos = (LBound + RBound) / 2;
      }
      // A parent wider than its children's span widens that span on the right by D and is centred
      // in it: span 0..4 with parent width 6 gives D 2, the cursor and RBound advance by 2, the
      // parent moves from 2 to 3, and XMod 1 later shifts the children to 1..5 through Align.
      Double D = (aNode.Before + aNode.After) - (RBound - LBound);
      if (D > 0) {
        aState.ReAlign = true;
        aState.X += D;
        RBound += D;
        D /= 2;
        aNode.XPos += D;
        aNode.XMod += D;
      }
    }
  }//PlacePRW
  
  /// <summary>
  /// Returns the first node found depth-first aDepth levels below aNode, or null when a terminal
  /// ends the path first. After the first child, the search moves along RightNode, the level
  /// neighbour, until it succeeds or the level chain ends.
  /// </summary>
  private TreeDrawNode FindDepth(
    TreeDrawNode aNode,
    Int32 aLevel,
    Int32 aDepth
  ) {
    if (aLevel >= aDepth) {
      return aNode;
    } else if (aNode.IsTerminal) {
      return null;
    } 
    TreeDrawNode Child = aNode.FirstChild;
    TreeDrawNode Result = FindDepth(Child, (aLevel + 1), aDepth);
    for (
      ; (Result == null) && (Child.RightNode != null); 
        Child = Child.RightNode, Result = FindDepth(Child, 
        (aLevel + 1), aDepth)
    ) {
    }
    return Result;
  }//FindDepth
  
  /// <summary>
  /// Pushes aNode right where nodes below it collide with nodes to their left. On each deeper
  /// level, First is the leftmost node found below aNode and PrevSib its left level neighbour. Both
  /// positions include the XMod of their ancestors up to Offset levels, and ModDiff is how far
  /// First must move to keep NodeSeparation.
  /// </summary>
  private void ModSubtrees(
    TreeDrawNode aNode
  ) {
    TreeDrawNode First = aNode.FirstChild;
    TreeDrawNode PrevSib = First.LeftNode;
    Int32 Offset = 1;
    // Stops when no node exists at the next depth or the node found starts its level.
    while ((First != null) && (PrevSib != null)) {
      Double _ModSumFirst = 0;
      Double _ModSumPrev = 0;
      TreeDrawNode FirstAncestor = PrevSib;
      TreeDrawNode CurrAncestor = First;
      for (
        Int32 i = 1; i <= Offset; i++
      ) {
        FirstAncestor = FirstAncestor.Parent;
        CurrAncestor = CurrAncestor.Parent;
        _ModSumFirst += FirstAncestor.XMod;
        _ModSumPrev += CurrAncestor.XMod;
      }
      Double ModDiff 
            = (PrevSib.XPos + _ModSumFirst) 
          + PrevSib.After + fNodeSeparation + 
          First.Before - (First.XPos + _ModSumPrev);
      
      // The shift is spread over the nodes on aNode's level from aNode back to FirstAncestor:
      // aNode moves by all of ModDiff and each node further left by one share less, e.g. ModDiff 6
      // over 3 nodes gives 6, 4 and 2.
      if (ModDiff > 0) {
        TreeDrawNode SubTree = aNode;
        Int32 NumLeftSibs = 0;
        while ((SubTree != null) && (SubTree != FirstAncestor)) {
          NumLeftSibs += 1;
          SubTree = SubTree.LeftNode;
        }
        // FirstAncestor is not to the left on this level, so nothing is moved and the scan ends.
        if (SubTree == null) {
          return;
        }
        
        SubTree = aNode;
        Double LeftOff = ModDiff / NumLeftSibs;
        while (SubTree != FirstAncestor) {
          
          SubTree.XPos = SubTree.XPos + ModDiff;
          SubTree.XMod = SubTree.XMod + ModDiff;
          ModDiff -= LeftOff;
          SubTree = SubTree.LeftNode;
        }
      }
      Offset += 1;
      // Goes one level deeper by the leftmost child, or searches again from aNode when First has
      // no children.
      First = First.IsTerminal ? 
          FindDepth(aNode, 0, Offset) : First.FirstChild;
      if (First != null) {
        PrevSib = First.LeftNode;
      }
    }
  }//ModSubtrees
  
  /// <summary>
  /// Computes the horizontal extent of aNode's subtree from preliminary XPos plus Sum, the
  /// ancestors' XMods. A terminal gives its own edges; an inner node gives the union of its
  /// children's extents. Each child's extent is widened evenly when the child is wider than its own
  /// subtree, e.g. extent 2..4 for a child of width 4 gives E 1 and 1..5.
  /// </summary>
  private void PlaceBU(
    TreeDrawNode aNode,
    Double Sum,
    out Double LBound,
    out Double RBound
  ) {
    Double D = aNode.XPos + Sum;
    if (aNode.IsTerminal) {
      LBound = D - aNode.Before;
      RBound = D + aNode.After;
    } else {
      LBound = 0;
      RBound = 0;
      for (
        TreeDrawNode Child = aNode.FirstChild; Child != null; 
          Child = Child.NextChild
      ) {
        Double L, R;
        PlaceBU(Child, (Sum + aNode.XMod), out L, out R);
        Double E = (Child.Before + Child.After - (R - L)) / 2;
        if (E > 0) {
          L -= E;
          R += E;
        }
        if (Child == aNode.FirstChild) {
          LBound = L;
          RBound = R;
        } else {
          LBound = Math.Min(LBound, L);
          RBound = Math.Max(RBound, R);
        }
      }
    }
  }//PlaceBU
  
  /// <summary>
  /// Post-order Walker-style pass that sets preliminary XPos and XMod. A terminal sits just right
  /// of its left level neighbour, or with its left edge at 0 when it starts its level.
  /// </summary>
  private void PlaceWLK(
    TreeDrawNode aNode
  ) {
    aNode.XMod = 0;
    if (aNode.IsTerminal) {
      if (aNode.LeftNode == null) {
        aNode.XPos = aNode.Before;
      } else {
        TreeDrawNode Left = aNode.LeftNode;
        aNode.XPos = (Left.XPos + Left.After
          + fNodeSeparation + aNode.Before);
      }
    } else {
      TreeDrawNode Child = aNode.FirstChild;
      Double LeftMost = 0, RightMost = 0;
      for (; Child != null; Child = Child.NextChild) {
        PlaceWLK(Child);
        RightMost = Child.XPos;
        if (Child == aNode.FirstChild) {
          LeftMost = RightMost;
        }
      }
      // Subtree mode centres over the children's full extents rather than the first and last child
      // positions.
      if (fAlignParents == TreeAlignParents.Subtree) {
        PlaceBU(aNode, 0, out LeftMost, out RightMost);
      }
      Double Midpoint = (LeftMost + RightMost) / 2.0;
      // Without a left neighbour the parent sits over its children. Otherwise it is packed against
      // the neighbour, and XMod holds the difference that Align later adds to its descendants,
      // e.g. packed at 8 over midpoint 5 gives XMod 3; ModSubtrees then resolves collisions on
      // deeper levels.
      if (aNode.LeftNode == null) {
        aNode.XPos = Midpoint;
      } else {
        TreeDrawNode Left = aNode.LeftNode;
        aNode.XPos = (Left.XPos + Left.After)
          + fNodeSeparation + aNode.Before;
        aNode.XMod = aNode.XPos - Midpoint;
        ModSubtrees(aNode);
      }
    }
  }//PlaceWLK
  
  /// <summary>
  /// Gives every node on the level's chain the same Y.
  /// </summary>
  private void PlaceLev(
    Double Y,
    Int32 aLev
  ) {
    for (TreeDrawNode Node = fLevelFirst[aLev]; Node != null; 
        Node = Node.RightNode
    ) {
      Node.YPos = Y;
    }
  }//PlaceLev
  
  /// <summary>
  /// Links each child to the sibling before it in NextChild order; the first child gets null.
  /// </summary>
  private void SetPrevChild(
    TreeDrawNode aNode
  ) {
    TreeDrawNode Prev = null;
    for (
      TreeDrawNode Child = aNode.FirstChild; Child != null; 
        Child = Child.NextChild
    ) {
      Child.PrevChild = Prev;
      Prev = Child;
    }
  }//SetPrevChild
  
  /// <summary>
  /// Pre-order walk that appends each node to the right end of its level chain, so every chain runs
  /// left to right in tree order. With AlignTerminals, terminals join the separate
  /// TermFirst/TermLast chain whatever their depth.
  /// </summary>
  private void MakeLinks(
    TreeDrawNode aNode,
    Int32 aLev,
    ref TreeDrawNode TermFirst,
    ref TreeDrawNode TermLast
  ) {
    TreeDrawNode Last;
    if ((fAlignTerminals) && (aNode.IsTerminal)) {
      if (TermFirst == null) {
        TermFirst = aNode;
      }
      Last = TermLast;
    } else {
      if (fLevelFirst[aLev] == null) {
        fLevelFirst[aLev] = aNode;
      }
      Last = fLevelLast[aLev];
    }
    aNode.LeftNode = Last;
    if (Last != null) {
      Last.RightNode = aNode;
    }
    aNode.RightNode = null;
    if ((fAlignTerminals) && (aNode.IsTerminal)) {
      TermLast = aNode;
    } else {
      fLevelLast[aLev] = aNode;
    }
    // The root only clears its own PrevChild; each non-root node sets PrevChild on its children.
    if (aNode.Parent == null) {
      aNode.PrevChild = null;
    } else {
      SetPrevChild(aNode);
    }
    for (
      TreeDrawNode Child = aNode.FirstChild; Child != null; 
        Child = Child.NextChild
    ) {
      MakeLinks(Child, (aLev + 1), ref TermFirst, ref TermLast);
    }
  }//MakeLinks
  
  /// <summary>
  /// Defaults are bottom-up layout, unit separations and stretches, no mirroring and Subtree
  /// alignment; nothing is dirty until Root is set.
  /// </summary>
  public TreeDrawingAlgorithm(
  ) {
    fVirtualRoot = false;
    fModifiedStructure = false;
    fModifiedNodes = false;
    fRoot = null;
    fDrawMethod = TreeDrawMethod.BottomUp;
    fOrientation = TreeOrientation.TopDown;
    fLevelSeparation = 1;
    fMinLevelSeparation = 0;
    fNodeSeparation = 1;
    fWidth = 0;
    fHeight = 0;
    fXStretch = 1;
    fYStretch = 1;
    fXMirror = false;
    fYMirror = false;
    fAlignTerminals = false;
    fAlignLevels = false;
    fAlignParents = TreeAlignParents.Subtree;
    fLevelFirst = null;
    fLevelLast = null;
  }//TreeDrawingAlgorithm.Create
  
  /// <summary>
  /// Does nothing without a structural change; otherwise it rebuilds levels and links (none
  /// without a root) and then forces a new placement.
  /// </summary>
  public void AssureLinks() {
    TreeDrawNode FirstTerm = null, LastTerm = null;
    if (!fModifiedStructure) {
      return;
    }
    MakeLevels();
    if (fRoot != null)
      MakeLinks(fRoot, 0, ref FirstTerm, ref LastTerm);
    // Terminals share the bottom row, so their chain replaces the deepest level's chain.
    if ((fAlignTerminals) && (fLevelFirst.Count() > 0)) {
      fLevelFirst[fLevelFirst.Count() - 1] = FirstTerm;
      fLevelLast[fLevelLast.Count() - 1] = LastTerm;
    }
    fModifiedStructure = false;
    // New links make any earlier placement stale.
    Modified();
  }//AssureLinks
  
  /// <summary>
  /// Rebuilds links if needed, then lays the tree out again only when placement is dirty.
  /// </summary>
  public void AssurePlacement() {
    AssureLinks();
    if (fModifiedNodes) {
      Place();
    }
    fModifiedNodes = false;
  }//AssurePlacement
  
  /// <summary>
  /// Mirrors about the layout width, then scales and offsets: width 10, stretch 2 and offset 5 map
  /// a mirrored X of 3 to 7 and then to 19.
  /// </summary>
  public virtual Double TransX(
    Double X
  ) {
    if (XMirror) {
      X = fWidth - X;
    }
    return fXStretch * X + fXOffset;
  }//TransX
  
  /// <summary>
  /// The same mapping vertically, mirroring about the layout height.
  /// </summary>
  public virtual Double TransY(
    Double Y
  ) {
    if (YMirror) {
      Y = fHeight - Y;
    }
    return fYStretch * Y + fYOffset;
  }//TransY
  
  public void ModifiedStructure() {
    fModifiedStructure = true;
  }//ModifiedStructure
  
  public void Modified() {
    fModifiedNodes = true;
  }//Modified
  
  /// <summary>
  /// Runs PlacePRW from a zero cursor, and the width is the span of the returned bounds; Align is
  /// needed only when some parent stored an XMod.
  /// </summary>
  protected virtual void PlaceBottomUp() {
    BottomUpState State;
    State.Owner = this;
    if (fRoot == null) {
      return;
    }
    Double LBound, RBound;
    State.X = 0;
    State.ReAlign = false;
    PlacePRW(ref State, fRoot, out LBound, out RBound);
    fWidth = RBound - LBound;
    if (State.ReAlign) {
      fLeft = 0;
      Align(fRoot, 0);
      // A negative left edge means part of the tree lies left of 0, so everything moves right and
      // the width grows, e.g. fLeft -2 and width 10 give a shift of 2 and width 12.
      if (fLeft < 0) {
        Shift(fRoot, -fLeft);
        fWidth -= fLeft;
      }
    }
  }//PlaceBottomUp
  
  /// <summary>
  /// Walker placement always runs Align, since packed parents store XMod; fWidth grows from the 0
  /// that Place set.
  /// </summary>
  protected virtual void PlaceWalker() {
    if (fRoot == null) {
      return;
    }
    AssureLinks();
    PlaceWLK(fRoot);
    fLeft = 0;
    Align(fRoot, 0);
    if (fLeft < 0) {
      Shift(fRoot, -fLeft);
      fWidth -= fLeft;
    }
  }//PlaceWalker
  
  /// <summary>
  /// Terminal alignment always uses the bottom-up pass, whose single cursor lays every terminal out
  /// in one left-to-right sequence to match their shared row; otherwise DrawMethod selects the
  /// pass.
  /// </summary>
  protected virtual void PlaceSubtrees() {
    if (fAlignTerminals) {
      PlaceBottomUp();
    } else {
      if (fDrawMethod == TreeDrawMethod.Walker) {
        PlaceWalker();
      } else {
        PlaceBottomUp();
      }
    }
  }//PlaceSubtrees
  
  /// <summary>
  /// Level 0's Y equals its largest Above, so its tops sit at 0; each later level lies
  /// LevelSeparation lower.
  /// </summary>
  protected virtual void PlaceLevels() {
    if (Levels <= 0) {
      return;
    } 
    Double Above, Below;
    LevelSize(0, out Above, out Below);
    Double Y = Above;
      PlaceLev(Y, 0);
    for (
      Int32 i = 1; i < (fLevelFirst == null ? 0 : fLevelFirst.Count()); i++
    ) {
      Double PreviousBelow = Below;
      LevelSize(i, out Above, out Below);
      Double S = fLevelSeparation;
      // Keeps the free gap between the previous level's Below and this level's Above at least
      // MinLevelSeparation: separation 10, Below 4 and Above 5 leave a gap of 1, so a minimum of 3
      // raises the step to 12.
      if (fAlignLevels) {
        Double Diff = fLevelSeparation - PreviousBelow - Above;
        if (Diff < fMinLevelSeparation) {
          S = S + fMinLevelSeparation - Diff;
        }
      }
      // A virtual root shares its row with level 1, so no step is added for that level.
      if (!(fVirtualRoot) || (i != 1)) {
        Y += S;
      }
        PlaceLev(Y, i);
    }
    // Height ends at the bottom of the last level.
    fHeight = Y + Below;
  }//PlaceLevels
  
  /// <summary>
  /// Order matters: links first; width and height reset because Align only grows fWidth; Y before
  /// X; and sizes last, from the unchanged stretches.
  /// </summary>
  public virtual void Place() {
    AssureLinks();
    fWidth = 0;
    fHeight = 0;
    PlaceLevels();
    PlaceSubtrees();
    SetXStretch(fXStretch);
    SetYStretch(fYStretch);
  }//Place
  
  /// <summary>
  /// Largest Above and Below among the nodes on the level's chain, or 0 for both on an empty chain;
  /// needs built links and aLev in range.
  /// </summary>
  public void LevelSize(
    Int32 aLev,
    out Double aAbove,
    out Double aBelow
  ) {
    aAbove = 0;
    aBelow = 0;
    for (TreeDrawNode Node = fLevelFirst[aLev]; Node != null; 
        Node = Node.RightNode
    ) {
      aAbove = Math.Max(aAbove, Node.Above);
      aBelow = Math.Max(aBelow, Node.Below);
    }
  }//LevelSize
  
  public TreeDrawNode Root {
    get {
      return fRoot;
    }
    set {
      SetRoot(value);
    }
  }
  
  /// <summary>
  /// Only affects level spacing, so it dirties placement, not structure.
  /// </summary>
  public Boolean VirtualRoot {
    get {
      return fVirtualRoot;
    }
    set {
      if (fVirtualRoot != value)
        Modified();
      fVirtualRoot = value;
    }
  }
  
  public TreeDrawMethod DrawMethod {
    get {
      return fDrawMethod;
    }
    set {
      SetDrawMethod(value);
    }
  }
  
  public TreeOrientation Orientation {
    get {
      return fOrientation;
    }
    set {
      SetOrientation(value);
    }
  }
  
  public Double LevelSeparation {
    get {
      return fLevelSeparation;
    }
    set {
      SetLevelSeparation(value);
    }
  }
  
  public Double MinLevelSeparation {
    get {
      return fMinLevelSeparation;
    }
    set {
      SetMinLevelSeparation(value);
    }
  }
  
  public Double NodeSeparation {
    get {
      return fNodeSeparation;
    }
    set {
      SetNodeSeparation(value);
    }
  }
  
  /// <summary>
  /// IndexerName exposes this indexer as LevelAbove; like get_LevelBelow and get_LevelY, it reads
  /// the level chains without forcing links.
  /// </summary>
  [System.Runtime.CompilerServices.IndexerName("LevelAbove")]
  public Double this[
    Int32 aLev
  ] {
    get {
      return GetLevelAbove(aLev);
    }
  }
  
  public Double get_LevelBelow(
    Int32 aLev
  ) {
    return GetLevelBelow(aLev);
  }
  
  public Double get_LevelY(
    Int32 aLev
  ) {
    return GetLevelY(aLev);
  }
  
  /// <summary>
  /// Mirroring, offsets and stretches only affect the output transform, so their setters raise no
  /// dirty flag.
  /// </summary>
  public Boolean XMirror {
    get {
      return GetXMirror();
    }
    set {
      fXMirror = value;
    }
  }
  
  public Boolean YMirror {
    get {
      return GetYMirror();
    }
    set {
      fYMirror = value;
    }
  }
  
  public Boolean AlignTerminals {
    get {
      return fAlignTerminals;
    }

    set {
      SetAlignTerminals(value);
    }
  }
  
  public Boolean AlignLevels {
    get {
      return fAlignLevels;
    }
    set {
      SetAlignLevels(value);
    }
  }
  
  public TreeAlignParents AlignParents {
    get {
      return fAlignParents;
    }
    set {
      SetAlignParents(value);
    }
  }
  
  public Double XOffset {
    get {
      return fXOffset;
    }
    set {
      fXOffset = value;
    }
  }
  
  public Double YOffset {
    get {
      return fYOffset;
    }
    set {
      fYOffset = value;
    }
  }
  
  public Double XStretch {
    get {
      return fXStretch;
    }
    set {
      SetXStretch(value);
    }
  }
  
  public Double YStretch {
    get {
      return fYStretch;
    }
    set {
      SetYStretch(value);
    }
  }
  
  public Double XSize {
    get {
      return fXSize;
    }
    set {
      SetXSize(value);
    }
  }
  
  public Double YSize {
    get {
      return fYSize;
    }
    set {
      SetYSize(value);
    }
  }
  
  public Int32 Levels {
    get {
      return fLevels;
    }
  }
  
  /// <summary>
  /// Stored directly without flags; the next Place resets both to 0 and computes them again.
  /// </summary>
  public Double Width {
    get {
      return GetWidth();
    }
    set {
      fWidth = value;
    }
  }
  
  public Double Height {
    get {
      return GetHeight();
    }
    set {
      fHeight = value;
    }
  }
  
  public Int32 W {
    get {
      return GetW();
    }
  }
  
  public Int32 H {
    get {
      return GetH();
    }
  }
  
  /// <summary>
  /// These integer bounds read stored sizes and offsets without forcing placement.
  /// </summary>
  public Int32 XS {
    get {
      return GetXS();
    }
  }
  
  public Int32 YS {
    get {
      return GetYS();
    }
  }
  
  public Int32 X0 {
    get {
      return GetX0();
    }
  }
  
  public Int32 Y0 {
    get {
      return GetY0();
    }
  }
  
  public Int32 X1 {
    get {
      return GetX1();
    }
  }
  
  public Int32 Y1 {
    get {
      return GetY1();
    }
  }
}//class
}//namespace
