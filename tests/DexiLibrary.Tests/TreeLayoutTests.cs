/*
 * Builds a seven-node tree of 2×1 boxes and checks that the tree-drawing algorithms put each
 * parent over its children, keep neighbours on a level apart, and keep every box inside the
 * drawing width. AssertLaidOut walks the tree level by level from the root along the
 * FirstChild/NextChild links that setting Parent builds. The other tests reparent, detach or
 * replace nodes after a first layout and read Width again, expecting the drawing to follow the
 * changed tree with no explicit relayout call.
 */
using System.Collections.Generic;
using GarneBex;
using Xunit;

namespace DexiLibrary.Tests
{
  public class TreeLayoutTests
  {
    // root -> a (a1, a2, a3), b, c (c1); boxes 2 wide and 1 high
    private static List<TreeDrawNode> MakeTree()
    {
      // Nodes are kept in creation order: 0 root, 1 a, 2–4 a's children, 5 b, 6 c, 7 c1; the tests
      // index this list by those positions.
      var lNodes = new List<TreeDrawNode>();
      TreeDrawNode Node(TreeDrawNode aParent)
      {
        var lNode = new TreeDrawNode(2, 1) { Parent = aParent };
        lNodes.Add(lNode);
        return lNode;
      }
      var lRoot = Node(null);
      var lA = Node(lRoot);
      Node(lA); Node(lA); Node(lA);
      Node(lRoot);
      // The inner call runs first, so c gets index 6 and its child c1 gets index 7.
      Node(Node(lRoot));
      return lNodes;
    }

    private static void AssertLaidOut(TreeDrawingAlgorithm aDrawing, TreeDrawNode aRoot)
    {
      Assert.True(aDrawing.Width > 0);
      var lLevel = new List<TreeDrawNode> { aRoot };
      while (lLevel.Count > 0)
      {
        var lNext = new List<TreeDrawNode>();
        // XPos - Before and XPos + After serve as a box's left and right edges; the 1e-6 margins
        // absorb floating-point error.
        for (var i = 0; i < lLevel.Count; i++)
        {
          var lNode = lLevel[i];
          if (i > 0) // no overlap: left neighbour's box plus the node separation
            Assert.True(lNode.XPos - lNode.Before >= lLevel[i - 1].XPos + lLevel[i - 1].After + aDrawing.NodeSeparation - 1e-6,
              $"overlap at {lNode.XPos} after {lLevel[i - 1].XPos}");
          // Every box must fit between 0 and Width.
          Assert.True(lNode.XPos - lNode.Before >= -1e-6 && lNode.XPos + lNode.After <= aDrawing.Width + 1e-6);
          var lFirst = lNode.FirstChild;
          TreeDrawNode lLast = null;
          for (var c = lFirst; c != null; c = c.NextChild)
          {
            // Each child lies lower (larger Y) than its parent; lNext gathers the next level left
            // to right.
            Assert.True(c.Y > lNode.Y);
            lNext.Add(c);
            lLast = c;
          }
          if (lFirst != null) // parent over its children
            Assert.InRange(lNode.XPos, lFirst.XPos - 1e-6, lLast.XPos + 1e-6);
        }
        lLevel = lNext;
      }
    }

    [Theory]
    [InlineData(TreeDrawMethod.Walker)]
    [InlineData(TreeDrawMethod.BottomUp)]
    [InlineData(TreeDrawMethod.QP)]
    public void ParentsSitOverChildrenWithoutOverlap(TreeDrawMethod aMethod)
    {
      var lNodes = MakeTree();
      // The QP method needs the QP subclass; Walker and BottomUp run on the base class.
      var lDrawing = aMethod == TreeDrawMethod.QP ? new TreeDrawingAlgorithmQP() : new TreeDrawingAlgorithm();
      lDrawing.Root = lNodes[0];
      lDrawing.DrawMethod = aMethod;
      AssertLaidOut(lDrawing, lNodes[0]);
      // Three levels: root; a, b and c; then the leaves under a and c.
      Assert.Equal(3, lDrawing.Levels);
      // a's three leaves are packed at the minimum distance
      Assert.Equal(3.0, lNodes[3].XPos - lNodes[2].XPos, 6);
    }

    [Fact]
    public void ChangedTreeIsLaidOutAgain()
    {
      var lNodes = MakeTree();
      var lDrawing = new TreeDrawingAlgorithm { Root = lNodes[0] };
      // Width of the untouched tree, the baseline the later steps compare against.
      var lWidth = lDrawing.Width;
      // Giving the new node a parent is enough to attach it; as a child of b it must land on the
      // same level as a's children.
      var lNew = new TreeDrawNode(2, 1) { Parent = lNodes[5] }; // under b, one level down
      AssertLaidOut(lDrawing, lNodes[0]);
      Assert.Equal(lNodes[2].Y, lNew.Y);
      // moving a node takes it from its old parent
      lNew.Parent = lNodes[6];
      // Reparenting to c unlinks it from b, and it is appended after c1 as c1's next sibling.
      Assert.Null(lNodes[5].FirstChild);
      Assert.Same(lNew, lNodes[7].NextChild);
      AssertLaidOut(lDrawing, lNodes[0]);
      // It sits the same 3.0 from c1 as a's packed leaves sit from each other.
      Assert.Equal(3.0, lNew.XPos - lNodes[7].XPos, 6);
      Assert.True(lDrawing.Width > lWidth);
      // detaching it gives the old layout back
      lNew.Parent = null;
      Assert.Null(lNodes[7].NextChild);
      // Detaching restores exactly the baseline width.
      Assert.Equal(lWidth, lDrawing.Width);
      // no root, nothing to draw
      lDrawing.Root = null;
      // Comparing a tuple checks all three measures at once.
      Assert.Equal((0.0, 0.0, 0), (lDrawing.Width, lDrawing.Height, lDrawing.Levels));
    }

    [Fact]
    public void FormerRootMovedUnderAnotherTreeJoinsItsDrawing()
    {
      var lNodes = MakeTree();
      var lDrawing = new TreeDrawingAlgorithm { Root = lNodes[0] };
      var lWidth = lDrawing.Width;
      var lMoved = new TreeDrawNode(2, 1);
      // Laying lMoved out first as a root of its own drawing makes it a former root before it is
      // moved.
      Assert.True(new TreeDrawingAlgorithm { Root = lMoved }.Width > 0);
      lMoved.Parent = lNodes[6];
      Assert.True(lDrawing.Width > lWidth);
      Assert.Equal(3.0, lMoved.XPos - lNodes[7].XPos, 6);
    }

    [Fact]
    public void AlignedTerminalsShareTheDeepestLevel()
    {
      var lNodes = MakeTree();
      // With AlignTerminals, leaf b (index 5, level 1) is pushed down to the Y of a's leaves.
      var lDrawing = new TreeDrawingAlgorithmQP { Root = lNodes[0], DrawMethod = TreeDrawMethod.QP, AlignTerminals = true };
      AssertLaidOut(lDrawing, lNodes[0]);
      Assert.Equal(lNodes[2].Y, lNodes[5].Y);
    }

    [Fact]
    public void LoneRootSitsAtItsOwnMargin()
    {
      var lRoot = new TreeDrawNode(4, 2);
      var lDrawing = new TreeDrawingAlgorithmQP { Root = lRoot, DrawMethod = TreeDrawMethod.QP };
      // A lone 4×2 box gives a drawing of exactly its size, and XPos 2 is half its width, so the
      // box spans 0 to 4.
      Assert.Equal(4, lDrawing.Width);
      Assert.Equal(2, lDrawing.Height);
      Assert.Equal(2, lRoot.XPos);
      lDrawing.Root = null;
      Assert.Equal(0, lDrawing.Width);
    }
  }
}
