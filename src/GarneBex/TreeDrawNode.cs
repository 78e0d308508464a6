namespace GarneBex
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// A node laid out by TreeDrawingAlgorithm. The node's box spans Before/After around XPos and
  /// Above/Below around Y; a tree is built by setting each child's Parent.
  /// </summary>
  public class TreeDrawNode
  {
    private TreeDrawingAlgorithm fTreeDrawing;
    private TreeDrawNode fParent;
    private List<TreeDrawNode> fChildren = new List<TreeDrawNode>();
    private Double fWidth;
    private Double fHeight;

    /// <summary>
    /// The box is centred on the node: Before and After are half the width, Above and Below half
    /// the height.
    /// </summary>
    public TreeDrawNode(Double aWidth = 0, Double aHeight = 0)
    {
      fWidth = aWidth;
      fHeight = aHeight;
    }

    /// <summary>
    /// A node with a parent belongs to its parent's drawing, so to its root's.
    /// </summary>
    public TreeDrawingAlgorithm TreeDrawing
    {
      get { return (fParent != null) ? fParent.TreeDrawing : fTreeDrawing; }
      set { fTreeDrawing = value; }
    }

    /// <summary>
    /// Setting Parent moves the node from its old parent's children to the end of the new
    /// parent's, and tells the old and the new drawing that the structure changed.
    /// </summary>
    public TreeDrawNode Parent
    {
      get { return fParent; }
      set
      {
        if (fParent == value)
          return;
        fParent?.fChildren.Remove(this);
        fParent?.TreeDrawing?.ModifiedStructure();
        fParent = value;
        fParent?.fChildren.Add(this);
        TreeDrawing?.ModifiedStructure();
      }
    }

    public Int32 Count { get { return fChildren.Count; } }
    public Boolean IsTerminal { get { return fChildren.Count == 0; } }
    public TreeDrawNode FirstChild { get { return fChildren.Count > 0 ? fChildren[0] : null; } }

    /// <summary>
    /// The next sibling under the same parent, or null for the last child and the root.
    /// </summary>
    public TreeDrawNode NextChild
    {
      get
      {
        if (fParent == null)
          return null;
        var lIdx = fParent.fChildren.IndexOf(this) + 1;
        return lIdx < fParent.fChildren.Count ? fParent.fChildren[lIdx] : null;
      }
    }

    public TreeDrawNode PrevChild { get; set; }
    public TreeDrawNode LeftNode { get; set; }
    public TreeDrawNode RightNode { get; set; }
    public Double XPos { get; set; }
    public Double XMod { get; set; }
    public Double YPos { get; set; }
    public Double Y { get { return YPos; } }
    public Int32 Idx { get; set; }

    public Double Before { get { return fWidth / 2; } }
    public Double After { get { return fWidth / 2; } }
    public Double Above { get { return fHeight / 2; } }
    public Double Below { get { return fHeight / 2; } }
  }
}
