namespace DexiLibrary
{
	using System;
	using System.Collections.Generic;
	using Linq = System.Linq;

	//! Purpose: System for finding DEXi alternatives.
	//!
	//! Type: Class.
	//!
	//! Project: DEXi.
	//!
	//==============================================================================

	//! Generator of inputs (DEXi alternatives).
	//!
	//! Type: Class.
	public partial class DexiGenerator
	{
		//! Purpose: Class constructor.
		//!
		//! Type: Initializer.
		//!
		//! Date: 16. September 2009; 20. September 2009.
		public DexiGenerator(DexiAttribute aGoal, DexiList<DexiAttribute> aPrune = null)
		{
			ValidateAttribute(aGoal);

			fGoal = aGoal;
			fPrune = aPrune;

			// initialize other fields
			fMaxSteps = 0;

			// create and setup the hierarchy
			SetupGenerator();
		}

		//! Properties got and set
		public DexiList<DexiAttribute> Attributes { get { return GetAttributes(); } }
		public DexiList<DexiAttribute> Linked { get { return GetLinked(); } }
		public DexiList<DexiAttribute> Terminals { get { return GetTerminals(); } }

		//! Method(s).

		//! Purpose: Return the attributes of all nodes in fNodes.
		//!
		//! Type: Access routine (query).
		//!
		//! Date: 16. September 2009  20. September 2009.
		private DexiList<DexiAttribute> GetAttributes()
		{
			DexiList<DexiAttribute> Result;

			//! Local variable(s).
			DexiAttribute att;

			Result = new DexiList<DexiAttribute>();
			if (fNodes != null)
			{
				foreach (DexiGenNode node in fNodes)
				{
					att = node.Attribute;
					Result.Add(att);
				}
			}

			return Result;
		}

		//! Purpose: Return the linked attributes of all nodes in fNodes.
		//!
		//! Type: Access routine (query).
		//!
		//! Date: 16. September 2009  20. September 2009.
		private DexiList<DexiAttribute> GetLinked()
		{
			DexiList<DexiAttribute> Result;

			//! Local variable(s).
			DexiAttribute att;
			int inputIndex;

			Result = new DexiList<DexiAttribute>();
			if (fNodes != null)
			{
				foreach (DexiGenNode node in fNodes)
				{
					// Index 0 of a node's Attributes is left out; indexes from 1 up are the links
					// added by ResolveLinks.
					for (inputIndex = 1; inputIndex <= node.AttCount - 1; inputIndex++)
					{
						att = node.Attributes[inputIndex];
						Result.Include(att);
					}
				}
			}

			return Result;
		}

		//! Purpose: Return the attributes of terminal nodes in fNodes.
		//!
		//! Type: Access routine (query).
		//!
		//! Date: 16. September 2009  20. September 2009.
		private DexiList<DexiAttribute> GetTerminals()
		{
			DexiList<DexiAttribute> Result;

			//! Local variable(s).
			DexiAttribute att;

			Result = new DexiList<DexiAttribute>();
			if (fNodes != null)
			{
				foreach (DexiGenNode node in fNodes)
				{
					if (node.IsTerminal)
					{
						att = node.Attribute;
						Result.Add(att);
					}
				}
			}

			return Result;
		}

		//! Purpose: Generates a new node for a given attribute.
		//!
		//! Type: Access routine (query).
		//!
		//! Side-effects: Adds the new node to fNodes and fAttToNode.
		//!
		//! Date: 16. September 2009.
		private DexiGenNode NewNode(DexiAttribute aAttribute)
		{
			DexiGenNode Result = default(DexiGenNode);

			Result = new DexiGenNode(aAttribute);
			fNodes.Add(Result);
			fAttToNode[aAttribute] = Result;

			return Result;
		}

		//! Purpose: Generates the hierarchy from the goal attribute; fGoal.
		//!
		//! Type: Command.
		//!
		//! Post(s): All nodes, except for the goal node, have at least one output defined.
		//!
		//! Side-effects: 1) Creates a network of nodes; 2) Creates temporary lists of attributes.
		//!
		//! Date: 16. September 2009  21. October 2009.
		private void MakeHierarchy()
		{
			DexiGenerator.HierarchyContext context;

			//! Start by generating the goal node. This will cause all other nodes
			//! to be generated automatically.
			//! The first step in generation is to account for links embedded in
			//! the dependencies and, if neccesary, to create the linked nodes.
			//! Generate attribute dependency lists: [lAttList] and [lLinkList].
			context = default(DexiGenerator.HierarchyContext);
			context.Generator = this;
			context.lAttList = new DexiList<DexiAttribute>();
			context.lLinkList = new DexiList<DexiAttribute>();
			CollectAttributes(ref context, fGoal);
			//! Generate nodes corresponding to fAttList.
			CreateNodes(ref context);
			//! Account for links in fLinkList.
			ResolveLinks(ref context);
			//! Now setup the hierarchy between the nodes. Note that all the nodes corresponding
			//! to attributes and linked attributes have now already been generated, hence
			//! the links can be indentified using the fAttToNode dictionary.
			ConnectInputs(ref context, Root);
		}

		//! Purpose: Check the hierarchy for inappropriate scales and functions.
		//!
		//! Type: Query.
		//!
		//! Side-effects: 1) Creates temporary lists of attributes.
		//!
		//! Date: 16. September 2009  21. October 2009.
		private void CheckHierarchy()
		{
			List<DexiGenNode> lNumericNodes = new List<DexiGenNode>();
			List<DexiGenNode> lUndefinedNodes = new List<DexiGenNode>();
			DexiAttribute att;

			if (fNodes != null)
			{
				foreach (DexiGenNode node in fNodes)
				{
					att = node.Attribute;
					if ((att.Scale == null) || att.Scale.IsContinuous)
						lNumericNodes.Add(node);
					// Any node with inputs, pruned nodes included, must have a tabular function
					// for its rules to be searched.
					if ((node.InpCount > 0) && ((att.Funct == null) || !(att.Funct is DexiTabularFunction)))
						lUndefinedNodes.Add(node);
				}
			}

			if (lNumericNodes.Count > 0)
				throw new EDexiGeneratorError(RemObjects.Elements.RTL.String.Format("Attribute hierarchy contains {0} attribute(s) with undefined or inappropriate scales", lNumericNodes.Count));

			if (lUndefinedNodes.Count > 0)
				throw new EDexiGeneratorError(RemObjects.Elements.RTL.String.Format("Attribute hierarchy contains {0} attribute(s) with undefined or inappropriate functions", lUndefinedNodes.Count));
		}

		//! Purpose: Order the nodes from the root downwards.
		//!
		//! Type: Query.
		//!
		//! Date: 1. November 2009.
		private void MakeSequence()
		{
			DexiGenerator.SequenceContext context;
			int i;

			//! Create the list.
			context = default(DexiGenerator.SequenceContext);
			context.lSequence = new System.Collections.Generic.List<DexiGenNode>();
			//! Process nodes alongside dependencies	
			SequenceDependents(ref context, Root);
			//! Now process the non-dependent nodes (flat rules) that still need to be included
			SequenceTerminals(ref context, Root);

			//! Now check if sequence is consistent with node count.
			if (fNodes.Count != context.lSequence.Count)
				throw new EDexiGeneratorError(String.Format("DexiGenerator.MakeSequence Internal Error: Incompatible counts: nodes {0} vs sequence {1}", fNodes.Count, context.lSequence.Count));

			//! Copy the ordered list to fNodes
			fNodes = context.lSequence;

			//! Also create fNodeToIndex and copy the information there.
			fNodeToIndex = new System.Collections.Generic.Dictionary<DexiGenNode, int>();
			for (i = 0; i <= NodeCount - 1; i++)
			{
				DexiGenNode n = fNodes[i];
				fNodeToIndex[n] = i;
			}
		}

		//! Purpose: Initializes the Generator by preparing structures that are
		//! independent of a particular target.
		//!
		//! Type: Command.
		//!
		//! Side-effects: Modifies fNodes.
		//!
		//! Date: 18. September 2009; 20. September 2009; 5. November 2009; 6. November 2009.
		private void SetupGenerator()
		{
			//! Create empty node list.
			//! Initially created unsorted, sorting is later performed
			//! (via a depth-first traversal) to facilitate processing.
			fNodes = new System.Collections.Generic.List<DexiGenNode>();
			fAttToNode = new System.Collections.Generic.Dictionary<DexiAttribute, DexiGenNode>();

			//! Generate and check the hierarchy. This process generates fNodes,
			//! which has nodes ordered according to process of generation which
			//! coresponds to a breadth-first traversal of the tree.
			MakeHierarchy();
			CheckHierarchy();

			//! Sort the inputs for function evaluation and create the final list of nodes.
			MakeSequence();
		}

		//! Purpose: Setup the alternative for finding or one-variation.
		//!
		//! Type: Command.
		//!
		//! Pre: fAlternative.
		//!
		//! Side-effects: 1) Modifies existing node assignments; 2) Sorts function
		//! rules when aSort.
		//!
		//! Date: 18. September 2009; 20. September 2009; 5. March 2010.
		private void SetupAlternative(bool aSort)
		{
			DexiValue v;
			int[] vals;
			int i;

			if (fNodes != null)
			{
				foreach (DexiGenNode node in fNodes)
				{
					v = fAlternative[node.Attribute];
					// An undefined value is treated as an empty set, and the line below turns that
					// into the full scale, so every node always has a non-empty CurrentValues.
					vals = !DexiValue.MetaClass.Instance.ValueIsUndefined(v) ? v.AsIntSet : GarneBex.Values.EmptySet();
					node.CurrentValues = ((vals != null) && (vals.Length > 0)) ? vals : node.Attribute.FullSet();
				}
			}

			//! If aSort=true then also sort the rules of all aggregate functions
			if (aSort)
				if (fNodes != null)
				{
					foreach (DexiGenNode node in fNodes)
					{
						// Only aggregate nodes with a tabular function have rules to sort;
						// CheckHierarchy rejects any other aggregate.
						if ((node.InpCount > 0) && (node.Attribute.Funct is DexiTabularFunction))
						{
							vals = GarneBex.Utils.NewIntArray(node.InpCount, 0);
							for (i = 0; i <= node.InpCount - 1; i++)
							{
								int[] tmpVar = node.Inputs[i].CurrentValues;
								// Rules are sorted toward the midpoint of each input's current
								// range, so the rules closest to the current alternative are tried
								// first. Example: {1,4} gives 2 by integer division.
								vals[i] = (GarneBex.Values.MinValue(tmpVar) + GarneBex.Values.MaxValue(tmpVar)) / 2;
							}
							node.SortRules(vals);
						}
					}
				}
		}

		//! Purpose: Set the Admissible sets within all nodes.
		//!
		//! Type: Command.
		//!
		//! Pre: fAlternative.
		//!
		//! Date: 20. September 2009; 16. December 2009.
		private void SetupAdmissible()
		{
			DexiAttribute att;
			DexiValue v;
			bool constant;
			int[] vals;

			if (fNodes != null)
			{
				foreach (DexiGenNode node in fNodes)
				{
					if (node.IsRoot)
					{
						// The root's admissible set is the target set, so only those goal values
						// are reachable.
						node.Admissible = fTargets;
					}
					else
					{
						// Null admissible is left for aggregates and for terminals that fall into
						// none of the cases below; such nodes accept any value.
						node.Admissible = null;
						att = node.Attribute;
						// An explicit admissible set from SetAdmissible overrides every automatic
						// rule, constants included.
						if ((fAdmissible != null) && fAdmissible.ContainsKey(att))
							node.Admissible = fAdmissible[att];
						else if (node.IsTerminal)
						{
							v = fAlternative[att];
							vals = !DexiValue.MetaClass.Instance.ValueIsUndefined(v) ? v.AsIntSet : GarneBex.Values.EmptySet();
							//! Four cases: constant, unordered, StepsAllowed < 0, StepsAllowed >= 0.
							constant = (fConstants != null) && fConstants.Contains(att);
							if (constant)
							{
								//! constant: fix admissible values to single CurrentValue
								node.Admissible = vals;
							}
							else if ((att.Scale.Order == DexiOrder.None) && !ChangeUnordered)
							{
								//! unordered and not ChangeUnordered: fix admissible values to single CurrentValue
								node.Admissible = vals;
							}
							else if (MaxSteps > 0)
							{
								if (Unidirectional)
									node.Admissible = ExtendEval(att, vals, MaxSteps, fDirection);
								else
									node.Admissible = ExtendEval(att, vals, MaxSteps);
							}
							else if (Unidirectional)
							{
								if (fDirection == DexiGenDirection.Improve)
									node.Admissible = AllBetterValues(att, vals);
								else
									node.Admissible = AllWorseValues(att, vals);
							}
						}
					}
				}
			}
		}


		//! Purpose: Prepare Generator for finding.
		//!
		//! Type: Command.
		//!
		//! Pre: fAlternative.
		//!
		//! Side-effects: Sets up node values and admissible sets; resets distances and termination.
		//!
		//! Date: 20. September 2009.
		private void SetupFinding()
		{
			SetupAlternative(true);
			SetupAdmissible();

			// Starts the best distance at its maximum so the first emitted assignment always
			// replaces it.
			fCurrentDistanceInDir = Int32.MaxValue;
			fCurrentDistanceOpDir = 0;
			fTerminated = false;
		}

		//! Purpose: Prepare Generator for making one variation.
		//!
		//! Type: Command.
		//!
		//! Pre: fAlternative.
		//!
		//! Side-effects: Sets up node values and admissible sets.
		//!
		//! Date: 18. September 2009; 22. November 2009.
		private void SetupOne()
		{
			//! Setup alternative without presorting function rules.
			SetupAlternative(false);

			//! Setup fAdmissible values.
			SetupAdmissible();
		}

		//! Purpose: Creates a new alternative from the terminal values of fAlternative.
		//!
		//! Type: Query.
		//!
		//! Pre: fAlternative is a proper alternative.
		//!
		//! Date: 17. September 2009; 7. January 2010.
		private DexiAlternative NewAlternative()
		{
			DexiAlternative Result = default(DexiAlternative);

			//! Local variable(s).
			DexiValue v;

			//! Create new alternative and assign all attributes.
			Result = new DexiAlternative("", "");
			// Only terminals are copied; EvaluateAlternative computes the aggregate values again.
			if (fNodes != null)
			{
				foreach (DexiGenNode node in fNodes)
				{
					if (node.IsTerminal)
					{
						v = fAlternative[node.Attribute];
						// Undefined terminals become the full scale, so the copy can always be
						// evaluated.
						Result[node.Attribute] = !DexiValue.MetaClass.Instance.ValueIsDefined(v) ? new DexiIntSet(node.Attribute.FullSet()) : v;
					}
				}
			}

			return Result;
		}

		//! Purpose: Determine whether the generator is ready.
		//!
		//! Type: Query.
		//!
		//! Date: 18. September 2009.
		private void ValidateAlternative()
		{
			if (fAlternative == null)
				throw new EDexiGeneratorError("No alternative defined");
		}

		//! Purpose: Determine whether the generator is ready.
		//!
		//! Type: Query.
		//!
		//! Date: 18. September 2009.
		private void ValidateGenerator()
		{
			ValidateAlternative();
			if (!DexiValue.MetaClass.Instance.ValueIsDefined(fAlternative[fGoal]))
				throw new EDexiGeneratorError("The current alternative has undefined value(s) of the goal attribute");
		}

		//! Purpose: Main finding algorithm for the Generator.
		//!
		//! Type: Query.
		//!
		//! Date: 18. September 2009; 20. September 2009.
		private List<int[]> Find()
		{
			DexiGenerator.FindContext context;
			int targetIndex;
			int t;
			bool assigned;

			//! Local variables.
			int[] lAssignment;

			context = default(DexiGenerator.FindContext);
			// The context holds the generator because the recursive helpers are static.
			context.Generator = this;
			fEmitCount = 0L;
			if (NodeCount <= 0)
				return null;
			context.lFound = new System.Collections.Generic.List<int[]>();
			// -1 marks a node without an assigned value; the searches skip negative entries.
			lAssignment = GarneBex.Utils.NewIntArray(NodeCount, -1);
			if (fTargets != null)
				for (targetIndex = 0; targetIndex <= fTargets.Length - 1; targetIndex++)
				{
					t = fTargets[targetIndex];
					//! Target is assigned to the Goal.
					//! Attempt to set assignment to t.
					DexiGenNode goalNode = fNodes[0];
					// A negative target is taken as is. Otherwise the goal must accept t as
					// admissible, or match t if it was already assigned.
					assigned = (t < 0) || ((lAssignment[0] < 0) ? goalNode.IsAdmissible(t) : (lAssignment[0] == t));
					if (assigned)
					{
						lAssignment[0] = t;
						//! Success: go to next node (i.e. 1).
						FindAssignments(ref context, 0, lAssignment);
						//! restore assignment[Goal] to -1
						lAssignment[0] = -1;
					}
				}

			//! Return the list of found assignments.
			return context.lFound;
		}

		//! Purpose: Make one-step changes in an alternative.
		//!
		//! Type: Query.
		//!
		//! Date: 18. September 2009; 22. November 2009.
		private DexiAlternatives One(int aSteps)
		{
			DexiGenerator.OneContext context;

			context = default(DexiGenerator.OneContext);
			context.Generator = this;
			context.aSteps = aSteps;
			fEmitCount = 0L;
			if (NodeCount <= 0)
				return null;
			context.lFound = new DexiAlternatives();
			context.lAlternative = NewAlternative();

			CheckTargets(ref context);

			if (fNodes != null)
			{
				foreach (DexiGenNode node in fNodes)
				{
					if (node.IsTerminal)
						VaryNode(ref context, node);
				}
			}

			//! Return the list of found alternatives.
			return context.lFound;
		}

		//! Purpose: Convert a list of assignments to DexiAlternatives.
		//!
		//! Type: Query.
		//!
		//! Date: 18. September 2009; 20. September 2009; 18. December 2009.
		private DexiAlternatives AssignmentsToAlternatives(List<int[]> aList)
		{
			DexiAlternatives Result = default(DexiAlternatives);

			//! Local variable(s).
			DexiAlternative lAlternative;
			int lAssignmentCount;
			int lAssignmentLength;
			int i;

			Result = new DexiAlternatives();
			if (aList != null)
			{
				lAssignmentCount = 0;
				foreach (int[] lAssignment in aList)
				{
					lAssignmentLength = (lAssignment != null) ? lAssignment.Length : 0;
					// Every assignment must cover all nodes in fNodes order; a size mismatch means
					// fNodes changed after the search.
					if (fNodes.Count != lAssignmentLength)
						throw new EDexiGeneratorError(String.Format("DexiGenerator.AssignmentsToAlternatives Internal Error: Incompatible counts: nodes {0} vs assignment {1}", fNodes.Count, lAssignmentLength));

					//! Add to result
					lAlternative = new DexiAlternative(String.Format("{0}<{1}>", fAlternative.Name, lAssignmentCount + 1), fAlternative.Description);
					for (i = 0; i <= fNodes.Count - 1; i++)
						lAlternative[fNodes[i].Attribute] = new DexiIntSingle(lAssignment[i]);
					Result.AddAlternative(lAlternative);
					lAssignmentCount++;
				}
			}

			return Result;
		}

		//! Purpose: Return a pointer to the root in network.
		//!
		//! Type: Access routine.
		//!
		//! Post: Result in fNodes, or null if fNodes is empty.
		//!
		//! Date: 17. September 2009.
		private DexiGenNode Root
		{
			get
			{
				return NodeCount != 0 ? fNodes[0] : null;
			}
		}


		//==============================================================================
		//!                           other operations
		//
		//! Type: Class operations (static methods).

		//! Purpose: Verify validity of an attribute for Generation.
		//!
		//! Type: Quaery.
		//!
		//! Side-effects: None.
		//!
		//! Date: 5. December 2009.
		public static bool ValidAttribute(DexiAttribute aAttribute)
		{
			bool Result = default(bool);

			// Unlike ValidateAttribute, this also requires a tabular function for terminals.
			Result = (aAttribute != null) && (aAttribute.Link == null) && (aAttribute.Scale != null) && !aAttribute.Scale.IsContinuous && (aAttribute.Funct != null) && (aAttribute.Funct is DexiTabularFunction);

			return Result;
		}

		//! Purpose: Validate an attribute.
		//!
		//! Type: Command.
		//!
		//! Side-effects: Wait for exceptions.
		//!
		//! Date: 5. December 2009.
		public static void ValidateAttribute(DexiAttribute aAttribute)
		{
			if (aAttribute == null)
				throw new EDexiGeneratorError("Attempted to add a NULL attribute");
			if (aAttribute.Link != null)
				throw new EDexiGeneratorError(RemObjects.Elements.RTL.String.Format("Attempted to add a linked attribute: \"{0}\"", aAttribute.Name));
			if ((aAttribute.Scale == null) || aAttribute.Scale.IsContinuous)
				throw new EDexiGeneratorError(RemObjects.Elements.RTL.String.Format("Attempted to add an attribute with an inappropriate scale: \"{0}\"", aAttribute.Name));
			DexiFunction funct = aAttribute.Funct;
			// Terminal attributes may have any function; only aggregates must be tabular.
			if (aAttribute.IsAggregate && !(funct is DexiTabularFunction))
				throw new EDexiGeneratorError(RemObjects.Elements.RTL.String.Format("Attempted to add an attribute with an inappropriate function: \"{0}\"", aAttribute.Name));
		}

		//! Purpose: Create result of target set for an increasing direction.
		//!
		//! Type: query.
		//!
		//! Side-effects: Uses domain value space.
		//!
		//! Date: 17. September 2009; 17. March 2010; 13. December 2012.
		public static int[] IncreasingTargets(DexiAttribute aAttribute, int[] aValues, int aLevels = 0)
		{
			int[] Result = default(int[]);

			//! Local variable(s).
			int lowerValue;
			int upperValue;

			ValidateAttribute(aAttribute);
			// Null or empty values mean "unknown", and every scale value becomes a target.
			if ((aValues == null) || (aValues.Length == 0))
				return aAttribute.FullSet();
			// Targets start one level past the best current value. Example: Scale.Count 5, values
			// {1,2}: lowerValue 3; aLevels 1 gives {3,4}, aLevels 0 gives {3,4} as well, up to the
			// top of the scale.
			lowerValue = GarneBex.Values.MaxValue(aValues) + 1;
			// Already at the top of the scale: there is nothing higher, so null is returned.
			if (lowerValue >= aAttribute.Scale.Count)
				return null;
			if (aLevels <= 0)
				upperValue = aAttribute.Scale.Count - 1;
			else
				upperValue = System.Math.Min(lowerValue + aLevels, aAttribute.Scale.Count - 1);
			Result = GarneBex.Values.IntSet(lowerValue, upperValue);

			return Result;
		}
		//! Purpose: Create result of target set for a decreasing direction.
		//!
		//! Type: query.
		//!
		//! Side-effects: Uses domain value space.
		//!
		//! Date: 17. September 2009; 17. March 2010.
		public static int[] DecreasingTargets(DexiAttribute aAttribute, int[] aValues, int aLevels = 0)
		{
			int[] Result = default(int[]);

			int lowerValue;
			int upperValue;

			ValidateAttribute(aAttribute);
			if ((aValues == null) || (aValues.Length == 0))
				return aAttribute.FullSet();
			// Mirrors IncreasingTargets. Example: values {2,3}, aLevels 1: upperValue 1,
			// lowerValue 0, giving {0,1}.
			upperValue = GarneBex.Values.MinValue(aValues) - 1;
			// Already at the bottom of the scale: null.
			if (upperValue < 0)
				return null;
			if (aLevels <= 0)
				lowerValue = 0;
			else
				lowerValue = System.Math.Max(upperValue - aLevels, 0);
			Result = GarneBex.Values.IntSet(lowerValue, upperValue);

			return Result;
		}
		//! Purpose: Create result of target set with better values then eval.
		//!
		//! Type: query.
		//!
		//! Side-effects: Uses domain value space.
		//!
		//! Date: 17. September 2009; 17. March 2010.
		public static int[] BetterTargets(DexiAttribute aAttribute, int[] aValues, int aLevels = 0)
		{
			int[] Result = default(int[]);

			//! Local variable(s).

			switch (aAttribute.Scale.Order)
			{
				case DexiOrder.Ascending:
					Result = IncreasingTargets(aAttribute, aValues, aLevels);
					break;
				case DexiOrder.Descending:
					Result = DecreasingTargets(aAttribute, aValues, aLevels);
					break;
				default:
					Result = null;
					break;
			}

			return Result;
		}

		//! Purpose: Create result of target set with worse values then eval.
		//!
		//! Type: query.
		//!
		//! Side-effects: Uses domain value space.
		//!
		//! Date: 17. September 2009; 17. March 2010.
		public static int[] WorseTargets(DexiAttribute aAttribute, int[] aValues, int aLevels = 0)
		{
			int[] Result = default(int[]);

			//! Local variable(s).

			switch (aAttribute.Scale.Order)
			{
				case DexiOrder.Ascending:
					Result = DecreasingTargets(aAttribute, aValues, aLevels);
					break;
				case DexiOrder.Descending:
					Result = IncreasingTargets(aAttribute, aValues, aLevels);
					break;
				default:
					Result = null;
					break;
			}

			return Result;
		}

		//! Purpose: Create result of all increasing values for attribute and evaluation set.
		//!
		//! Type: query.
		//!
		//! Side-effects: Uses domain value space.
		//!
		//! Date: 17. September 2009; 17. March 2010.
		public static int[] AllIncreasingValues(DexiAttribute aAttribute, int[] aValues)
		{
			int[] Result = default(int[]);

			//! Local variable(s).
			int lowerValue;

			ValidateAttribute(aAttribute);
			if ((aValues == null) || (aValues.Length == 0))
				return aAttribute.FullSet();
			// Unlike the target sets, the current values are kept; the range starts at the lowest
			// current value.
			lowerValue = GarneBex.Values.MinValue(aValues);
			Result = GarneBex.Values.IntSet(lowerValue, aAttribute.Scale.Count - 1);

			return Result;
		}

		//! Purpose: Create result of all decreasing values for attribute and evaluation set.
		//!
		//! Type: query.
		//!
		//! Side-effects: Uses domain value space.
		//!
		//! Date: 17. September 2009; 17. March 2010.
		public static int[] AllDecreasingValues(DexiAttribute aAttribute, int[] aValues)
		{
			int[] Result = default(int[]);

			//! Local variable(s).
			int upperValue;

			ValidateAttribute(aAttribute);
			if ((aValues == null) || (aValues.Length == 0))
				return aAttribute.FullSet();
			// The range starts at 0 and includes the highest current value.
			upperValue = GarneBex.Values.MaxValue(aValues);
			Result = GarneBex.Values.IntSet(0, upperValue);

			return Result;
		}
		//! Purpose: Create result of all better values for attribute and evaluation set.
		//!
		//! Type: query.
		//!
		//! Side-effects: Uses domain value space.
		//!
		//! Date: 17. September 2009; 17. March 2010.
		public static int[] AllBetterValues(DexiAttribute aAttribute, int[] aValues)
		{
			int[] Result = default(int[]);

			//! Local variable(s).

			switch (aAttribute.Scale.Order)
			{
				case DexiOrder.Ascending:
					Result = AllIncreasingValues(aAttribute, aValues);
					break;
				case DexiOrder.Descending:
					Result = AllDecreasingValues(aAttribute, aValues);
					break;
				default:
					Result = null;
					break;
			}

			return Result;
		}

		//! Purpose: Create result of all worse values for attribute and evaluation set.
		//!
		//! Type: query.
		//!
		//! Side-effects: Uses domain value space.
		//!
		//! Date: 17. September 2009; 17. March 2010.
		public static int[] AllWorseValues(DexiAttribute aAttribute, int[] aValues)
		{
			int[] Result = default(int[]);

			//! Local variable(s).

			switch (aAttribute.Scale.Order)
			{
				case DexiOrder.Ascending:
					Result = AllDecreasingValues(aAttribute, aValues);
					break;
				case DexiOrder.Descending:
					Result = AllIncreasingValues(aAttribute, aValues);
					break;
				default:
					Result = null;
					break;
			}

			return Result;
		}

		//! Purpose: Create result of all steps allowed values for attribute and evaluation set.
		//!
		//! Type: query.
		//!
		//! Side-effects: Uses domain value space.
		//!
		//! Date: 5. January 2011; 13. December 2012.
		public static int[] ExtendEval(DexiAttribute aAtt, int[] aEval, int aSteps, DexiGenDirection aDirection, bool aZeroStepsIsNil = true)
		{
			int[] Result = default(int[]);

			//! Local variable(s).
			int MinVal;
			int MaxVal;

			if ((aEval == null) || (aEval.Length == 0))
				return null;
			// Zero or negative steps give null by default, which SetupAdmissible uses as "no
			// restriction".
			if (aSteps <= 0)
				return aZeroStepsIsNil ? null : aEval;

			MinVal = GarneBex.Values.MinValue(aEval);
			MaxVal = GarneBex.Values.MaxValue(aEval);
			// An unordered scale is extended both ways, clamped to 0 and Scale.Count-1.
			if (aAtt.Scale.Order == DexiOrder.None)
				Result = GarneBex.Values.IntSet(System.Math.Max(MinVal - aSteps, 0), System.Math.Min(MaxVal + aSteps, aAtt.Scale.Count - 1));
			else if (aAtt.Scale.Order == DexiOrder.Ascending ^ aDirection == DexiGenDirection.Degrade)
				Result = GarneBex.Values.IntSet(MinVal, System.Math.Min(MaxVal + aSteps, aAtt.Scale.Count - 1));
			else
				Result = GarneBex.Values.IntSet(System.Math.Max(MinVal - aSteps, 0), MaxVal);

			return Result;
		}
		//! Purpose: Create result of all steps allowed values for attribute and evaluation set.
		//!
		//! Type: query.
		//!
		//! Side-effects: Uses domain value space.
		//!
		//! Date: 5. January 2011; 13. December 2012.
		public static int[] ExtendEval(DexiAttribute aAtt, int[] aEval, int aSteps, bool aZeroStepsIsNil = true)
		{
			int[] Result = default(int[]);

			//! Local variable(s).
			int MinVal;
			int MaxVal;

			if ((aEval == null) || (aEval.Length == 0))
				return null;
			if (aSteps <= 0)
				return aZeroStepsIsNil ? null : aEval;

			MinVal = GarneBex.Values.MinValue(aEval);
			MaxVal = GarneBex.Values.MaxValue(aEval);
			// Extended both ways regardless of order. Example: eval {2}, 1 step, 4 levels:
			// {1,2,3}.
			Result = GarneBex.Values.IntSet(System.Math.Max(MinVal - aSteps, 0), System.Math.Min(MaxVal + aSteps, aAtt.Scale.Count - 1));

			return Result;
		}

		public virtual bool IsPruned(DexiAttribute aAttribute)
		{
			return fPrune != null ? fPrune.Contains(aAttribute) : false;
		}
		public DexiAttribute Goal { get { return fGoal; } }
		public int NodeCount { get { return fNodes != null ? fNodes.Count : 0; } }

		public void ClearAlternative()
		{
			fAlternative = null;
		}
		public void SetAlternative(DexiAlternative aAlternative)
		{
			// A copy is stored, so later changes made by the caller do not affect the search.
			fAlternative = aAlternative.Copy();
		}

		public DexiList<DexiAttribute> Constants { get { return fConstants; } set { fConstants = value; } }
		public int MaxSteps { get { return fMaxSteps; } set { fMaxSteps = value; } }
		public DexiAlternative Alternative { get { return fAlternative; } set { SetAlternative(value); } }
		public void ClearAdmissible()
		{
			fAdmissible = null;
		}
		public void SetAdmissible(DexiAlternative aValues)
		{
			DexiValue v;

			fAdmissible = new System.Collections.Generic.Dictionary<DexiAttribute, int[]>();
			if (fNodes != null)
			{
				foreach (DexiGenNode node in fNodes)
				{
					v = aValues[node.Attribute];
					// Undefined values leave the attribute out, so automatic admissible rules
					// still apply to it.
					if (DexiValue.MetaClass.Instance.ValueIsDefined(v))
					{
						fAdmissible[node.Attribute] = v.AsIntSet;
					}
				}
			}
		}

		public void SetAdmissible(DexiAttribute aAttribute, int[] aValues)
		{
			// Null or empty values remove the override, and the automatic rules in SetupAdmissible
			// apply again.
			if ((aValues == null) || (aValues.Length == 0))
			{
				if ((fAdmissible != null) && fAdmissible.ContainsKey(aAttribute))
					fAdmissible.Remove(aAttribute);
			}
			else
			{
				if (fAdmissible == null)
					fAdmissible = new System.Collections.Generic.Dictionary<DexiAttribute, int[]>();
				if (fAdmissible.ContainsKey(aAttribute))
					fAdmissible[aAttribute] = aValues;
				else
				{
					fAdmissible[aAttribute] = aValues;
				}
			}
		}
		public System.Collections.Generic.Dictionary<DexiAttribute, int[]> Admissible { get { return fAdmissible; } }
		public string StructureToString()
		{
			string Result = default(string);

			DexiGenerator.StructureContext context = default(DexiGenerator.StructureContext);
			context.sb = new System.Text.StringBuilder();
			WriteStructure(ref context, Root, 0);
			Result = context.sb.ToString();

			return Result;
		}

		//! Purpose: Evaluate an alternative.
		//!
		//! Type: Command.
		//!
		//! Side-effects: Modifies aAlternative.
		public void EvaluateAlternative(DexiAlternative aAlternative)
		{
			DexiGenerator.EvaluateContext context = default(DexiGenerator.EvaluateContext);
			context.aAlternative = aAlternative;
			context.Generator = this;
			EvaluateNode(ref context, Root);
		}

		//! Purpose: Generates output.
		//!
		//! Type: Query.
		//!
		//! Date: 20. September 2009; 18. December 2009.
		public void DoEmit(int[] aAssignment, List<int[]> aFound)
		{
			int lTargetDistV;
			int lTargetDistO;
			int lEvaluatedCount;
			int currentNodeIndex;
			int nodeIndex;
			bool allTerminal;
			DexiGenNode node;
			int currentValue;
			int[] attValue;
			DexiOrder order;
			int minAttNextValue;
			int maxAttNextValue;
			int pt;
			int t;
			int[] lAssignment;

			//! Compute composite distance from target.
			lTargetDistV = 0;
			lTargetDistO = 0;
			lEvaluatedCount = 0;
			allTerminal = true;
			// Walks fNodes from the end; MakeSequence puts terminals after the dependent nodes, so
			// the scan stops at the first non-terminal.
			for (currentNodeIndex = NodeCount - 1; currentNodeIndex >= 0; currentNodeIndex--)
			{
				node = fNodes[currentNodeIndex];
				//! Only the terminal nodes at the end of the sequence are taken into account.
				if (!node.IsTerminal)
				{
					allTerminal = false;
					break;
				}
				// Uses fNodeToIndex, built in MakeSequence; indexes into aAssignment follow the
				// order of fNodes.
				fNodeToIndex.TryGetValue(node, out nodeIndex);
				currentValue = aAssignment[nodeIndex];
				if (currentValue < 0)
					continue;
				lEvaluatedCount = lEvaluatedCount + 1;
				attValue = node.CurrentValues;
				order = node.Attribute.Scale.Order;
				// An unordered scale has no direction, so the distance is the gap to the nearest
				// current value and it counts on both sides. Example: current {0,3}, assigned 2:
				// gap 1.
				if (order == DexiOrder.None)
				{
					minAttNextValue = 0;
					if ((attValue != null) && (attValue.Length > 0))
					{
						minAttNextValue = Int32.MaxValue;
						foreach (int value in attValue)
						{
							if (value == currentValue)
							{
								minAttNextValue = 0;
								break;
							}
							if (System.Math.Abs(value - currentValue) < minAttNextValue)
								minAttNextValue = System.Math.Abs(value - currentValue);
						}
					}
					lTargetDistV = lTargetDistV + minAttNextValue;
					lTargetDistO = lTargetDistO + minAttNextValue;
				}
				else
				{
					minAttNextValue = GarneBex.Values.MinValue(attValue);
					maxAttNextValue = GarneBex.Values.MaxValue(attValue);
					pt = 0;
					t = 0;
					// The XOR picks the "better" end of the scale: ascending when improving or
					// descending when degrading means higher values are wanted. Example:
					// ascending, Improve, CurrentValues {1,2}, assigned 4: pt = 4-2 = 2 goes to
					// the in-direction distance, t = 1-4 = -3 adds nothing.
					if ((order == DexiOrder.Ascending) ^ (fDirection == DexiGenDirection.Degrade))
					{
						// pt counts how far the assigned value moved past the current values in
						// the wanted direction, t how far it moved against it.
						pt = currentValue - maxAttNextValue;
						t = minAttNextValue - currentValue;
					}
					else
					{
						pt = minAttNextValue - currentValue;
						t = currentValue - maxAttNextValue;
					}

					// Only positive parts are added, so a value within the current range costs
					// nothing on either side.
					if (pt > 0)
						lTargetDistV = lTargetDistV + pt;
					if (t > 0)
						lTargetDistO = lTargetDistO + t;
				}
			}

			// When only terminals were checked and none is assigned yet, the distance is made
			// maximal so this assignment cannot win over any real one.
			if (allTerminal && (lEvaluatedCount == 0))
				lTargetDistV = Int32.MaxValue;

			//! Clear the list if better assignment has been found.
			if ((lTargetDistV < CurrentDistanceInDir) || ((lTargetDistV == CurrentDistanceInDir) && (lTargetDistO < CurrentDistanceOpDir)))
			{
				aFound.Clear();
				CurrentDistanceInDir = lTargetDistV;
				CurrentDistanceOpDir = lTargetDistO;
			}

			//! Store assignment in found if it is the best found so far.
			if ((lTargetDistV == CurrentDistanceInDir) && (lTargetDistO == CurrentDistanceOpDir))
			{
				// Copies the assignment because the search keeps changing the array after
				// emitting.
				lAssignment = GarneBex.Utils.CopyIntArray(aAssignment, 0, -1);
				aFound.Add(lAssignment);
			}
		}

		public long EmitCount { get { return fEmitCount; } }
		public int CurrentDistanceInDir { get { return fCurrentDistanceInDir; } set { fCurrentDistanceInDir = value; } }
		public int CurrentDistanceOpDir { get { return fCurrentDistanceOpDir; } set { fCurrentDistanceOpDir = value; } }
		public bool Terminated { get { return fTerminated; } }
		public OnEmitCheckMethod OnEmitCheck { get { return fOnEmitCheck; } set { fOnEmitCheck = value; } }
		public OnEmitMethod OnEmit { get { return fOnEmit; } set { fOnEmit = value; } }
		public OnCanContinueMethod OnCanContinue { get { return fOnCanContinue; } set { fOnCanContinue = value; } }
		private bool fUnidirectional = true;
		public bool Unidirectional { get { return fUnidirectional; } set { fUnidirectional = value; } }
		private bool fChangeUnordered = true;
		public bool ChangeUnordered { get { return fChangeUnordered; } set { fChangeUnordered = value; } }
		public DexiGenDirection Direction { get { return fDirection; } }

		//! Purpose: Generates all alternatives that have aTarget as the value of the goal attribute and are strictly better then alternative.
		//!
		//! Type: Query.
		//!
		//! Pre: aTarget must be a sensible value for Goal.
		//!
		//! Post(s): for all Alternative in Result: Alternative.Valid.
		//!
		//! Date: 17. September 2009; 20. September 2009.  
		public virtual DexiAlternatives FindTargets(int[] aTargets, DexiGenDirection aDirection)
		{
			DexiAlternatives Result = default(DexiAlternatives);
			// Null or empty targets give null, not an empty list.
			if ((aTargets == null) || (aTargets.Length == 0))
				return null;

			//! local variable(s)
			List<int[]> lFound;

			ValidateAlternative();

			fTargets = aTargets;
			fDirection = aDirection;

			// Setup must run after fTargets and fDirection are set, because SetupAdmissible copies
			// fTargets into the root and uses fDirection.
			SetupFinding();
			lFound = Find();
			Result = AssignmentsToAlternatives(lFound);

			return Result;
		}

		public DexiAlternatives Improve(int aLevels = 0)
		{
			DexiAlternatives Result = default(DexiAlternatives);

			//! Local Variable(s).
			//! Exceptions
			ValidateGenerator();

			// BetterTargets returns null for an unordered goal or when the goal is already at the
			// best value, and FindTargets then returns null.
			Result = FindTargets(BetterTargets(fGoal, fAlternative[fGoal].AsIntSet, aLevels), DexiGenDirection.Improve);

			return Result;
		}

		public DexiAlternatives Degrade(int aLevels = 0)
		{
			DexiAlternatives Result = default(DexiAlternatives);

			//! Local Variable(s).
			//! Exceptions
			ValidateGenerator();

			Result = FindTargets(WorseTargets(fGoal, fAlternative[fGoal].AsIntSet, aLevels), DexiGenDirection.Degrade);

			return Result;
		}

		//! Purpose: Generates alternatives that differ from alternative in single input values and reach aTargets.
		//!
		//! Type: Query.
		//!
		//! Pre: aTarget must be a sensible value for Goal.
		//!
		//! Date: 17. September 2009; 20. September 2009.  
		public virtual DexiAlternatives FindOne(int[] aTargets, DexiGenDirection aDirection, int aSteps = 1)
		{
			DexiAlternatives Result = default(DexiAlternatives);

			if ((aTargets == null) || (aTargets.Length == 0))
				return null;

			ValidateAlternative();

			fTargets = aTargets;
			fDirection = aDirection;

			SetupOne();
			Result = One(aSteps);

			return Result;
		}

		public DexiAlternatives ImproveOne(int aLevels = 0, int aSteps = 1)
		{
			DexiAlternatives Result = default(DexiAlternatives);

			ValidateGenerator();

			Result = FindOne(BetterTargets(fGoal, fAlternative[fGoal].AsIntSet, aLevels), DexiGenDirection.Improve, aSteps);

			return Result;
		}
		public DexiAlternatives DegradeOne(int aLevels = 0, int aSteps = 1)
		{
			DexiAlternatives Result = default(DexiAlternatives);

			ValidateGenerator();

			Result = FindOne(WorseTargets(fGoal, fAlternative[fGoal].AsIntSet, aLevels), DexiGenDirection.Degrade, aSteps);

			return Result;
		}
	}

	partial class DexiGenerator
	{
		//! Fields to maintain information about alternative generation
		DexiAttribute fGoal;
		DexiList<DexiAttribute> fPrune;
		DexiList<DexiAttribute> fConstants;
		System.Collections.Generic.List<DexiGenNode> fNodes;
		System.Collections.Generic.Dictionary<DexiAttribute, DexiGenNode> fAttToNode;
		System.Collections.Generic.Dictionary<DexiGenNode, int> fNodeToIndex;
		DexiAlternative fAlternative;
		int fMaxSteps;
		System.Collections.Generic.Dictionary<DexiAttribute, int[]> fAdmissible;
		DexiGenDirection fDirection;
		int[] fTargets;

		long fEmitCount;                    //! Number of alternatives emitted so far
		int fCurrentDistanceInDir;               //! Nearest encounterred target distance in the fDirection
		int fCurrentDistanceOpDir;               //! Nearest encounterred target distance opposite to the fDirection
		bool fTerminated;                   //! To stop generation
		OnEmitCheckMethod fOnEmitCheck; //! Delegate called at each emit
		OnEmitMethod fOnEmit;           //! Delegate called at each emit
		OnCanContinueMethod fOnCanContinue; //! Delegate called at each continuation

		private struct HierarchyContext
		{
			public DexiList<DexiAttribute> lAttList;
			public DexiList<DexiAttribute> lLinkList;
			public DexiGenerator Generator;
		}

		private struct SequenceContext
		{
			public System.Collections.Generic.List<DexiGenNode> lSequence;
		}

		private struct FindContext
		{
			public DexiGenerator Generator;
			public System.Collections.Generic.List<int[]> lFound;
		}

		private struct OneContext
		{
			public DexiGenerator Generator;
			public DexiAlternative lAlternative;
			public DexiAlternatives lFound;
			public int aSteps;
		}

		private static void CollectAttributes(ref HierarchyContext context, DexiAttribute aAtt)
		{
			if (aAtt == null)
				return;
			// Continuous attributes get no node. A null scale passes on, and CheckHierarchy
			// rejects it later.
			if ((aAtt.Scale != null) && aAtt.Scale.IsContinuous)
				return;
			// Linked attributes are kept apart; ResolveLinks maps them to the node of their
			// target.
			if (aAtt.Link == null)
				context.lAttList.Include(aAtt);
			else
				context.lLinkList.Include(aAtt);
			//! If not pruned then process the inputs
			if ((aAtt.InpCount > 0) && !context.Generator.IsPruned(aAtt))
			{
				int p;
				for (p = 0; p <= aAtt.InpCount - 1; p++)
					CollectAttributes(ref context, aAtt[p]);
			}
		}

		// -----------------------------------------------------------------------------

		//! Purpose: Generate nodes corresponding to fAttList.
		//!
		private static void CreateNodes(ref HierarchyContext context)
		{
			if (context.lAttList != null)
			{
				foreach (DexiAttribute att in context.lAttList)
					context.Generator.NewNode(att);
			}

			//! Now take care of the outputs.
			if (context.Generator.fNodes != null)
			{
				foreach (DexiGenNode node in context.Generator.fNodes)
				{
					DexiGenNode parentNode;
					// The goal's parent has no node, so the goal's output stays null.
					context.Generator.fAttToNode.TryGetValue(node.Attribute.Parent, out parentNode);
					node.AddOutput(parentNode);
				}
			}
		}

		// -----------------------------------------------------------------------------

		//! Purpose: Account for links in fLinkList.
		//!
		private static void ResolveLinks(ref HierarchyContext context)
		{
			if (context.lLinkList != null)
			{
				foreach (DexiAttribute att in context.lLinkList)
				{
					DexiAttribute linkAtt = att.Link;
					DexiGenNode linksToNode;
					DexiGenNode parentNode;
					context.Generator.fAttToNode.TryGetValue(linkAtt, out linksToNode);
					// The linked-to attribute may lie outside the goal's subtree, so its node is
					// created on demand.
					if (linksToNode == null)
					{
						context.Generator.NewNode(linkAtt);
						context.Generator.fAttToNode.TryGetValue(linkAtt, out linksToNode);
					}
					linksToNode.AddLink(att);
					// The link attribute maps to the same node, so every later lookup of it
					// reaches the shared node.
					context.Generator.fAttToNode[att] = linksToNode;
					context.Generator.fAttToNode.TryGetValue(att.Parent, out parentNode);
					linksToNode.AddOutput(parentNode);
				}
			}
		}

		// -----------------------------------------------------------------------------

		//! Purpose: Setup all the hierarchy using the inputs.
		//!
		//! Type: Command.
		//!
		//! Side-effects: Creates a network of nodes.
		//!
		//! Date: 21. October 2009.
		private static void ConnectInputs(ref HierarchyContext context, DexiGenNode aNode)
		{
			if (aNode == null)
				return;
			//! No inputs => nothing to do.
			if (aNode.Attribute.InpCount == 0)
				return;
			//! If any attribute of the node is pruned => don't go on.
			if (aNode.Attributes != null)
			{
				foreach (DexiAttribute TmpAttr in aNode.Attributes)
				{
					// If the node or any attribute linked into it is pruned, its inputs are not
					// connected and it is left as a terminal.
					if (context.Generator.IsPruned(TmpAttr))
						return;
				}
			}
			//! Generate inputs for aAtt
			DexiAttribute lParentAtt;
			int inputIndex;
			for (inputIndex = 0; inputIndex <= aNode.Attribute.InpCount - 1; inputIndex++)
			{
				lParentAtt = aNode.Attribute[inputIndex];
				DexiGenNode lInputNode;
				context.Generator.fAttToNode.TryGetValue(lParentAtt, out lInputNode);
				//!   check if node exists
				if (lInputNode == null)
					continue;
				aNode.AddInput(lInputNode);
				ConnectInputs(ref context, lInputNode);
			}
		}

		// -----------------------------------------------------------------------------

		//! Purpose: Order the nodes from aNode downwards.
		//!
		//! Type: Query.
		//!
		//! Date: 1. November 2009.
		private static void SequenceDependents(ref SequenceContext context, DexiGenNode aNode)
		{
			if (aNode == null)
				return;
			//! No inputs => nothing to do.
			if (aNode.InpCount == 0)
				return;

			//! All outputs must have been processed before an inputs => othwerwise don't go on.
			if (aNode.Outputs != null)
			{
				foreach (DexiGenNode TmpNode in aNode.Outputs)
				{
					if (!context.lSequence.Contains(TmpNode))
						return;
				}
			}

			//! Add aNode to Process list
			if (!context.lSequence.Contains(aNode))
			{
				context.lSequence.Add(aNode);

				//! Walk through inputs and make a recursive call
				if (aNode.Inputs != null)
				{
					foreach (DexiGenNode tmpNode in aNode.Inputs)
						SequenceDependents(ref context, tmpNode);
				}
			}
		}

		// -----------------------------------------------------------------------------

		//! Purpose: Order the ROOT nodes from aNode downwards. This method
		//! only points to any nodes not still included in the sequence and
		//! these include all the flat-rule nodes not being dependant from
		//! the Root.
		//!
		//! Type: Query.
		//!
		//! Date: 4. November 2009.
		private static void SequenceTerminals(ref SequenceContext context, DexiGenNode aNode)
		{
			if (aNode == null)
				return;

			//! NODE IS A TERMINAL => ADD TO SEQ. LIST
			if (aNode.IsTerminal)
			{
				if (!context.lSequence.Contains(aNode))
				{
					context.lSequence.Add(aNode);
				}
			}
			else //! NODE IS NOT FLAT-RULE NODE => FIND TERMINAL !!!
			{
				if (aNode.Inputs != null)
				{
					foreach (DexiGenNode tmpNode in aNode.Inputs)
						SequenceTerminals(ref context, tmpNode);
				}
			}
		}

		// -----------------------------------------------------------------------------

		//! Purpose: Recursive method to find all possible assignments.
		//!
		//! Type: Query.
		//!
		//! Date: 18. September 2009; 20. September 2009.
		private static void FindAssignments(ref FindContext context, int aIdx, int[] aAssignment)
		{
			DexiGenerator generator = context.Generator;
			int j;

			if (generator.fTerminated)
				return;

			// After the goal's rules fix the inputs, reaching a terminal index means every
			// terminal value is decided, so the assignment is complete.
			if (generator.fNodes[aIdx].IsTerminal)
			{
				//! Emit new assignment
				generator.fEmitCount = generator.fEmitCount + 1;

				// A missing OnEmitCheck counts as Proceed. Terminate sets fTerminated, which stops
				// every pending recursion at its next entry.
				switch (generator.OnEmitCheck == null ? DexiGenCheck.Proceed : generator.OnEmitCheck(aAssignment, context.lFound))
				{
					case DexiGenCheck.Skip:
						break;
					case DexiGenCheck.Terminate:
						generator.fTerminated = true;
						break;
					case DexiGenCheck.Proceed:
						//! If OnEmit is attached then this delegate emits the alternative
						//! else the alternative is emitted via DoEmit.
						if (generator.OnEmit != null)
							generator.OnEmit(aAssignment, context.lFound);
						else
							generator.DoEmit(aAssignment, context.lFound);
						break;
				}

				return;
			}

			//! Check whether we should emit solution at this point or keep on going further down the tree.
			//! OnCanContinue overrides the standard check
			bool t;
			int lTargetDistV;
			int lEvaluatedCount;
			int currentNodeIndex;
			int nodeIndex;
			bool allTerminal;
			DexiGenNode node;
			int currentValue;
			int[] attValue;
			DexiOrder order;
			int minAttNextValue;
			int maxAttNextValue;
			int pt;
			// OnCanContinue, when set, fully replaces the built-in distance check.
			if (generator.OnCanContinue != null)
				t = generator.OnCanContinue(aAssignment, context.lFound);
			else
			{
				//! Compute distance from target.
				lTargetDistV = 0;
				lEvaluatedCount = 0;
				allTerminal = true;
				for (currentNodeIndex = generator.NodeCount - 1; currentNodeIndex >= 0; currentNodeIndex--)
				{
					node = generator.fNodes[currentNodeIndex];
					//! Only the terminal nodes at the end of the sequence are taken into account.
					if (!node.IsTerminal)
					{
						allTerminal = false;
						break;
					}
					generator.fNodeToIndex.TryGetValue(node, out nodeIndex);
					currentValue = aAssignment[nodeIndex];
					if (currentValue < 0)
						continue;
					lEvaluatedCount = lEvaluatedCount + 1;
					attValue = node.CurrentValues;
					order = node.Attribute.Scale.Order;
					if (order == DexiOrder.None)
					{
						minAttNextValue = 0;
						if ((attValue != null) && (attValue.Length > 0))
						{
							minAttNextValue = Int32.MaxValue;
							foreach (int value in attValue)
							{
								if (value == currentValue)
								{
									minAttNextValue = 0;
									break;
								}
								if (System.Math.Abs(value - currentValue) < minAttNextValue)
									minAttNextValue = System.Math.Abs(value - currentValue);
							}
						}
						lTargetDistV = lTargetDistV + minAttNextValue;
					}
					else
					{
						minAttNextValue = GarneBex.Values.MinValue(attValue);
						maxAttNextValue = GarneBex.Values.MaxValue(attValue);
						// Same target-side distance as in DoEmit, but only the in-direction part:
						// the opposite-direction credit is not needed to decide whether to prune.
						pt = ((order == DexiOrder.Ascending) ^ (generator.fDirection == DexiGenDirection.Degrade)) ? currentValue - maxAttNextValue : minAttNextValue - currentValue;
						if (pt > 0)
							lTargetDistV = lTargetDistV + pt;
					}
				}

				if (allTerminal && (lEvaluatedCount == 0))
					lTargetDistV = Int32.MaxValue;

				// Prunes the branch once the assigned terminals are already farther from the
				// wanted side than the best distance found so far; equality still continues, so
				// ties are all collected.
				t = lTargetDistV <= generator.CurrentDistanceInDir;
			}
			if (!t)
				return;

			DexiGenNode node1;
			DexiGenNode inputNode;
			int inputIndex;
			int ruleLength;
			int assignment;
			int[] newAssignment;
			System.Collections.Generic.List<int[]> rules;
			node1 = generator.fNodes[aIdx];
			assignment = aAssignment[aIdx];
			// A copy is used so that aAssignment stays the reference for restoring inputs between
			// rules.
			newAssignment = GarneBex.Utils.CopyIntArray(aAssignment, 0, -1);
			// Rules are indexed by the node's assigned output value; FindAssignments reaches a
			// non-terminal node only after its output has been assigned by the goal or by a rule
			// of a node earlier in fNodes.
			rules = node1.Rules[assignment];
			if (rules != null)
			{
				foreach (int[] aRule in rules)
				{
					t = true;
					ruleLength = (aRule != null) ? aRule.Length : 0;
					for (j = 0; j <= ruleLength - 1; j++)
					{
						inputNode = node1.Inputs[j];
						generator.fNodeToIndex.TryGetValue(inputNode, out inputIndex);
						// A rule value below zero does not constrain that input. An unassigned
						// input must accept the value as admissible, and an input already fixed by
						// an earlier rule must match it exactly, which is what keeps shared
						// (linked) nodes consistent.
						if ((aRule[j] >= 0) && ((newAssignment[inputIndex] < 0) ? !inputNode.IsAdmissible(aRule[j]) : (newAssignment[inputIndex] != aRule[j])))
						{
							t = false;
							break;
						}
						// The value is written into the shared newAssignment before the loop knows
						// the whole rule fits, so the restore loop below must always run, even
						// after a failed rule.
						newAssignment[inputIndex] = aRule[j];
					}
					//! Success: set assignment to inputs; go to next node (i.e. +1)
					if (t)
						FindAssignments(ref context, aIdx + 1, newAssignment);

					//! restore [newAssignment] to aAssignment for inputs
					for (j = 0; j <= ruleLength - 1; j++)
					{
						inputNode = node1.Inputs[j];
						generator.fNodeToIndex.TryGetValue(inputNode, out inputIndex);
						newAssignment[inputIndex] = aAssignment[inputIndex];
					}
				}
			}
		}

		// -----------------------------------------------------------------------------

		private struct StructureContext
		{
			public System.Text.StringBuilder sb;
		}

		//! Purpose: Write aNode, indented by aLevel, with the attributes linked to it, then its inputs one level deeper.
		private static void WriteStructure(ref StructureContext context, DexiGenNode aNode, int aLevel)
		{
			if (aNode == null)
				return;
			context.sb.Append(new string(' ', 2 * aLevel));
			context.sb.Append(aNode.Attribute.Name);
			for (int i = 1; i <= aNode.AttCount - 1; i++)
				context.sb.Append(" = " + aNode.Attributes[i].Name);
			context.sb.AppendLine();
			foreach (DexiGenNode inpNode in aNode.Inputs)
				WriteStructure(ref context, inpNode, aLevel + 1);
		}

		// -----------------------------------------------------------------------------

		private static bool CheckTargets(ref OneContext context)
		{
			//! Compute final value and check if target is achieved
			context.Generator.EvaluateAlternative(context.lAlternative);
			// Evaluation may yield a set of goal values; reaching any one of them counts as
			// success.
			int[] goalValue = context.lAlternative[context.Generator.fGoal].AsIntSet;
			bool success = false;
			if (goalValue != null)
				foreach (int val in goalValue)
				{
					if (GarneBex.Values.IntSetMember(context.Generator.fTargets, val))
					{
						success = true;
						break;
					}
				}

			if (success)
			{
				//! Emit the alternative
				context.Generator.fEmitCount = context.Generator.fEmitCount + 1;
				context.lFound.AddAlternative(context.lAlternative);
				//! Create new copy of Alternative
				context.lAlternative = context.Generator.NewAlternative();
			}

			return success;
		}

		// -----------------------------------------------------------------------------

		private static void TryValue(ref OneContext context, DexiGenNode aNode, DexiValue aCurrentValue, int aValue)
		{
			if (!aNode.IsAdmissible(aValue))
				return;
			//! temporarily asign and check value
			context.lAlternative[aNode.Attribute] = new DexiIntSingle(aValue);
			// A successful value stays in the stored alternative, and lAlternative is replaced
			// with a new copy; only failures are undone.
			if (!CheckTargets(ref context))
				//! restore old value
				context.lAlternative[aNode.Attribute] = aCurrentValue;
		}

		// -----------------------------------------------------------------------------

		private static void VaryNode(ref OneContext context, DexiGenNode aNode)
		{
			if (aNode == null)
				return;
			// Constants are never varied.
			if (((context.Generator.fConstants != null) ? context.Generator.fConstants.Contains(aNode.Attribute) : false))
				return;
			DexiValue currentValue = context.Generator.fAlternative[aNode.Attribute];
			int[] values = currentValue.AsIntSet;
			DexiOrder order = aNode.Attribute.Scale.Order;
			int lastValue = aNode.Attribute.Scale.Count - 1;
			// Zero or negative steps allow moving across the whole scale.
			int steps = context.aSteps <= 0 ? lastValue : context.aSteps;
			int j;
			if (order == DexiOrder.None)
			{
				if (!context.Generator.ChangeUnordered)
					return;
				int lowerValue = System.Math.Max(GarneBex.Values.MinValue(values) - steps, 0);
				int upperValue = System.Math.Min(GarneBex.Values.MaxValue(values) + steps, lastValue);
				// Unordered: every value within steps on either side is tried, except values
				// already current.
				for (j = lowerValue; j <= upperValue; j++)
					if (!GarneBex.Values.IntSetMember(values, j))
						TryValue(ref context, aNode, currentValue, j);
			}
			else
			{
				if ((order == DexiOrder.Ascending) ^ (context.Generator.fDirection == DexiGenDirection.Degrade))
				{
					// Moving up: start one past the highest current value. Example: {1}, 2 steps,
					// 5 levels: tries 2 and 3.
					int lowerValue = GarneBex.Values.MaxValue(values) + 1;
					int maxLowerValue = System.Math.Min(lowerValue, lastValue);
					int upperValue = System.Math.Min(GarneBex.Values.MaxValue(values) + steps, lastValue);
					int maxUpperValue = System.Math.Min(upperValue, lastValue);
					for (j = maxLowerValue; j <= maxUpperValue; j++)
						TryValue(ref context, aNode, currentValue, j);
				}
				else
				{
					int upperValue = GarneBex.Values.MinValue(values) - 1;
					int maxUpperValue = System.Math.Max(upperValue, 0);
					int lowerValue = GarneBex.Values.MinValue(values) - steps;
					int maxLowerValue = System.Math.Max(lowerValue, 0);
					// Moving down: from just below the lowest current value, stepping outward.
					for (j = maxUpperValue; j >= maxLowerValue; j += -1)
						TryValue(ref context, aNode, currentValue, j);
				}
			}
		}

		// -----------------------------------------------------------------------------

		//! Purpose: Produce the set of values for an attribute.
		//!
		//! Type: Query.
		//!
		//! Side-effects: Uses attribute value space.
		//!
		//! Date: 18. September 2009.
		private static int[] EvaluateRules(ref EvaluateContext context, DexiGenNode aNode)
		{
			int[] Result = default(int[]);

			int[][] inputValues = null;
			int i;
			int j;
			int ruleCount;
			int ruleLength;
			bool Doable;
			System.Collections.Generic.List<int[]> rules;

			//! This algorithm works as follows:
			//! 1) First determine absolute values of each inputs
			//! 2) Produce Result empty assignment
			//! 3) Sequentialy set next assignment to each rule
			//! and try to Include it to Result set

			//! Local variable(s).

			DexiAttribute inpAtt;
			DexiValue inpValue;
			//! 1) First determine absolute values of each inputs
			inputValues = new int[aNode.InpCount][];
			for (i = 0; i <= aNode.InpCount - 1; i++)
			{
				inpAtt = aNode.Inputs[i].Attribute;
				inpValue = context.aAlternative[inpAtt];

				// If any input is undefined, null is returned, and EvaluateNode stores it as the
				// node value.
				if (!DexiValue.MetaClass.Instance.ValueIsDefined(inpValue))
					return Result;

				inputValues[i] = inpValue.AsIntSet;
			}

			//! 2) Produce Result empty assignment
			Result = new int[0];

			//! 3) Sequentialy set next assignment to each rule
			//! and try to Include it to Result set
			ruleCount = (aNode.Rules != null) ? aNode.Rules.Length : 0;
			for (i = 0; i <= ruleCount - 1; i++)
			{
				rules = aNode.Rules[i];
				if (rules != null)
				{
					foreach (int[] aRule in rules)
					{
						Doable = true;

						ruleLength = (aRule != null) ? aRule.Length : 0;
						for (j = 0; j <= ruleLength - 1; j++)
						{
							// An input matches when its set of values contains the rule value; a
							// set-valued input can therefore produce several outputs.
							if (!Linq.Enumerable.Contains(inputValues[j], aRule[j]))
							{
								Doable = false;
								break;
							}
						}
						if (Doable)
							GarneBex.Values.IntSetInclude(ref Result, i);
					}
				}
			}
			return Result;
		}

		// -----------------------------------------------------------------------------

		private struct EvaluateContext
		{
			public DexiAlternative aAlternative;
			public DexiGenerator Generator;
		}

		// -----------------------------------------------------------------------------

		//! Purpose: Evaluate an alternative.
		//!
		//! Type: Query.
		//!
		//! Side-effects: Modifies alternative.
		//!
		//! Date: 18. September 2009; 20. September 2009.
		private static void EvaluateNode(ref EvaluateContext context, DexiGenNode aNode)
		{
			if (aNode == null)
				return;
			DexiAttribute att = aNode.Attribute;
			DexiValue tmpValue = context.aAlternative[att];

			//! Set the values of all the values to those in alternative.
			int[] values;
			if (aNode.IsTerminal)
				values = !DexiValue.MetaClass.Instance.ValueIsDefined(tmpValue) ? att.FullSet() : tmpValue.AsIntSet;
			else
			{
				if (aNode.Inputs != null)
				{
					// Inputs are evaluated first so EvaluateRules reads values that have already
					// been computed.
					foreach (DexiGenNode inpNode in aNode.Inputs)
						EvaluateNode(ref context, inpNode);
				}
				values = EvaluateRules(ref context, aNode);
			}

			//! The value must be an intval.
			context.aAlternative[att] = new DexiIntSet(values);
		}
	}
}
