/*
 * Adds a third X layout, chosen when DrawMethod is QP and terminals are not aligned, by solving a
 * quadratic program. Every node except the root becomes a variable for its X relative to the root.
 * NumberNodes numbers them in pre-order and counts constraints, and MakeQPMatrices repeats that
 * walk to fill the matrices in the same order. After DualQP.DualOpt solves, the extent is measured
 * and every node is shifted right by whatever lies left of the root.
 */
namespace GarneBex
{
using System;
using System.Linq;
	
public class TreeDrawingAlgorithmQP : TreeDrawingAlgorithm {
  /// <summary>
  /// n counts variables, me equality and mi inequality constraints; G is the quadratic term, CE/ce0
  /// and CI/ci0 the constraint coefficients and constants, and x the solution.
  /// </summary>
  private struct QPState {
    public Int32 n;
    public Int32 me;
    public Int32 mi;
    public Double[][] G;
    public Double[][] CE;
    public Double[] ce0;
    public TreeDrawingAlgorithmQP Owner;
    public Double[][] CI;
    public Double[] ci0;
    public Double[] x;
  }
  
  /// <summary>
  /// Adjacent terminal siblings get an exact spacing constraint; every other neighbour pair gets a
  /// minimum one.
  /// </summary>
  private Boolean HasAdjTerminal(
    ref QPState aState,
    TreeDrawNode aNode
  ) {
    return (
      (aNode.IsTerminal) 
      && (aNode.NextChild != null) 
      && (aNode.NextChild.IsTerminal) 
      && (Object.ReferenceEquals(aNode.Parent, aNode.NextChild.Parent))
    );
  }//HasAdjTerminal
  
  /// <summary>
  /// Starting n at -1 gives the root index -1, so it is no variable and the final n counts the
  /// other nodes. Each node with a right level neighbour adds one constraint; the root, alone on
  /// level 0, never does.
  /// </summary>
  private void NumberNodes(
    ref QPState aState,
    TreeDrawNode aNode
  ) {
    aNode.Idx = aState.n;
    aState.n = aState.n + 1;
    if (aNode.RightNode != null) {
      if (HasAdjTerminal(ref aState, aNode)) {
        aState.me = aState.me + 1;
      } else {
        aState.mi = aState.mi + 1;
      }
    }
    for (
      TreeDrawNode Child = aNode.FirstChild; Child != null; 
        Child = Child.NextChild
    ) {
      NumberNodes(ref aState, Child);
    }
  }//NumberNodes
  
  private void MakeQPMatrices(
    ref QPState aState,
    TreeDrawNode aNode
  ) {
    if (aNode.Idx >= 0) {
      // The diagonal weight comes from the node's Count; the -2 entries couple a node with its
      // parent when that parent is a variable.
      aState.G[aNode.Idx][aNode.Idx] = 2.0 * (1 + aNode.Count);
      if (aNode.Parent != null && (aNode.Parent.Idx >= 0)) {
        aState.G[aNode.Idx][aNode.Parent.Idx] = -2;
        aState.G[aNode.Parent.Idx][aNode.Idx] = -2;
      }
    }
    if (aNode.RightNode != null) {
      if (HasAdjTerminal(ref aState, aNode)) {
        // One column per neighbour pair: -1 for the node, +1 for its right neighbour, and the
        // negated gap After + NodeSeparation + Before as the constant.
        aState.CE[aNode.Idx][aState.me] = -1;
        aState.CE[aNode.RightNode.Idx][aState.me] = 1;
        aState.ce0[aState.me] = -((aNode.After + aState.Owner.NodeSeparation) + aNode.RightNode.Before);
        aState.me = aState.me + 1;
      } else {
        aState.CI[aNode.Idx][aState.mi] = -1;
        aState.CI[aNode.RightNode.Idx][aState.mi] = 1;
        aState.ci0[aState.mi] = -((aNode.After + aState.Owner.NodeSeparation) + aNode.RightNode.Before);
        aState.mi = aState.mi + 1;
      }
    }
    for (
      TreeDrawNode Child = aNode.FirstChild; Child != null; 
        Child = Child.NextChild
    ) {
      MakeQPMatrices(ref aState, Child);
    }
  }//MakeQPMatrices
  
  /// <summary>
  /// Widens the bounds by each node's edges, taking the root at X 0.
  /// </summary>
  private void FindLimits(
    ref QPState aState,
    TreeDrawNode aNode,
    ref Double LBound,
    ref Double RBound
  ) {
    Double X;
    X = aNode.Idx >= 0 ? aState.x[aNode.Idx] : 0;
    LBound = Math.Min(LBound, X - aNode.Before);
    RBound = Math.Max(RBound, X + aNode.After);
    for (
      TreeDrawNode Child = aNode.FirstChild; Child != null; 
        Child = Child.NextChild
    ) {
      FindLimits(ref aState, Child, ref LBound, ref RBound);
    }
  }//FindLimits
  
  private void Center(
    ref QPState aState,
    TreeDrawNode aNode
  ) {
    if (aNode.Idx >= 0) {
      aNode.XPos = aState.x[aNode.Idx] + aState.Owner.Root.XPos;
    }
    for (
      TreeDrawNode Child = aNode.FirstChild; Child != null; 
        Child = Child.NextChild
    ) {
      Center(ref aState, Child);
    }
  }//Center
  
  protected virtual void PlaceQP() {
    if (Root == null) {
      return;
    }
    QPState State = default(QPState);
    State.Owner = this;
    State.n = -1;
    State.me = 0;
    State.mi = 0;
    NumberNodes(ref State, Root);
    // Only the root exists, so no program is solved.
    if (State.n == 0) {
      Root.XPos = 0;
      State.x = new Double[]{};
    } else {
      State.G = DualQP.QPMatrix(State.n, State.n);
      DualQP.ZeroMatrix(State.G);
      Double[] Linear = Utils.NewFltArray(State.n, 0);
      State.CE = DualQP.QPMatrix(State.n, State.me);
      DualQP.ZeroMatrix(State.CE);
      State.ce0 = Utils.NewFltArray(State.me, 0);
      State.CI = DualQP.QPMatrix(State.n, State.mi);
      DualQP.ZeroMatrix(State.CI);
      State.ci0 = Utils.NewFltArray(State.mi, 0);
      // Counters reset because MakeQPMatrices uses them as column indexes, in the same order that
      // counted them.
      State.me = 0;
      State.mi = 0;
      MakeQPMatrices(ref State, Root);
      Double Optimum;
      Double[] Dual;
      Int32[] Active;
      Int32 ActiveCount;
      DualQP.DualOpt(State.G, State.CI, State.CE, Linear, State.ci0, State.ce0, 
        out Optimum, out State.x, out Dual, out Active, out ActiveCount);
    }
    Double LBound, RBound;
    LBound = 0;
    RBound = 0;
    FindLimits(ref State, Root, ref LBound, ref RBound);
    // Moves the root so the left extent starts at 0: LBound -5 and RBound 7 put the root at 5 and
    // give width 12.
    Root.XPos = -LBound;
    State.x = Utils.ConcatenateFltArrays(State.x, (new Double[]{
      Root.XPos
    }));
    Width = RBound + Root.XPos;
    Center(ref State, Root);
  }//PlaceQP
  
  /// <summary>
  /// Terminal alignment still uses the bottom-up pass; QP is handled here and every other method by
  /// the base.
  /// </summary>
  protected override void PlaceSubtrees() {
    if (AlignTerminals) {
      PlaceBottomUp();
    } else if (DrawMethod == TreeDrawMethod.QP) {
      PlaceQP();
    } else {
      base.PlaceSubtrees();
    }
  }//PlaceSubtrees
}//class
}//namespace
