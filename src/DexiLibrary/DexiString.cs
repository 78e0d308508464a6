/*
 * Holds the fixed characters and text that the library uses for messages, prompts, report labels
 * and value notation. Most members are compile-time constants. Many are composite format strings
 * with indexed placeholders, meant to be filled by string.Format or a similar call. The type has
 * no logic. Its only mutable member is the settable DexSoftware property, and its only
 * runtime-built value is the SPathSeparators array.
 */
namespace DexiLibrary
{
    using System;

    /// <summary>
    /// A static class, so it cannot be instantiated. Every const here is copied into the code of
    /// any assembly that references it when that assembly is compiled, so changing a value takes
    /// effect elsewhere only after those assemblies are rebuilt.
    /// </summary>
    public static class DexiString
    {
        /// <summary>
        /// The Unicode no-break space U+00A0. It is a different char from ' ', so an equality test
        /// or Split on an ordinary space will not match it.
        /// </summary>
        public const char NonBreakingSpace = '\u00A0';
        /// <summary>
        /// A typographic minus character, not the ASCII hyphen-minus '-'. Text built with it will
        /// not parse back through routines that expect '-'.
        /// </summary>
        public const char MinusSign = '−';
        public const char PlusSign = '+';

        /// <summary>
        /// Placeholders are zero-based, and a call must pass at least as many arguments as the
        /// highest index plus one, or string.Format throws FormatException. For example,
        /// SDexiListIndex with 5 and 3 gives: List index "5" is out of bounds [0,3].
        /// </summary>
        public const string ADexiDestroyingDestroyed = "Trying to destroy an already destroyed object \"{0}\"";
        public const string ADexiObjectNotFreed = "{0} pending objects upon exit";
        public const string SDexiListIndex = "List index \"{0}\" is out of bounds [0,{1}]";

        /// <summary>
        /// Takes three arguments, and {1}{2} are joined with no space between them. For example,
        /// "Model", "*" and "" give "Model [*]".
        /// </summary>
        public const string SDexiCaption = "{0} [{1}{2}]";
        public const string SDexiFileLoad = "Error loading file \"{0}\"";
        public const string SDexiFileFormat = "Unsupported file format: \"{0}\"";
        public const string SDexiListFormat = "Unsupported string format";

        public const string SDexiMainEval = "Evaluation";
        public const string SDexiReadOnly = "[Editing Disabled]";
        /// <summary>
        /// Takes seven arguments, {0} through {6}, in the order shown. The separators are runs of
        /// three spaces around a vertical bar.
        /// </summary>
        public const string SDexiStatistics = "Attributes: {0} ({1} basic, {2} linked, {3} aggregate)   |   Scales: {4}   |   Functions: {5}   |   Options: {6}";

        public const string SDexiNewAttribute = "New";
        public const string SDexiNewAlternative = "New";
        public const string SDexiNewReport = "New Report";

        /// <summary>
        /// The '\r' is a lone carriage return, not "\r\n". It splits the message into a statement
        /// line and a question line.
        /// </summary>
        public const string SDexiAddBasic = "Adding a new attribute will delete the function \"{0}\".\rDo you still want to add a new attribute?";
        public const string SDexiDelBasic = "Do you want to delete basic attribute \"{0}\"?";
        public const string SDexiCutAtt = "Do you want to cut attribute \"{0}\"?";
        public const string SDexiDelOpt = "Do you want to delete option \"{0}\"?";
        public const string SDexiDelChildren = "Do you want to delete subtree \"{0}\"?";
        public const string SDexiDeletingFunction = "This will also delete the function of the attribute.";
        public const string SDexiDeletingAttFunction = "This will also delete the function of attribute \"{0}\".";
        /// <summary>
        /// Shares the two-part layout of SDexiAddBasic: {0} is the function named in the statement,
        /// followed by a carriage return and the question.
        /// </summary>
        public const string SDexiCuttingAttFunction = "Cutting this subtree will delete the function \"{0}\".\rDo you still want to cut the subtree?";
        public const string SDexiPastingAttFunction = "Pasting this subtree will delete the function \"{0}\".\rDo you still want to paste the subtree?";
        public const string SDexiMovingAttFunction = "Moving subtree \"{0}\" to \"{1}\" will delete the function of \"{2}\".\rMove anyway?";
        /// <summary>
        /// Takes four arguments: the moved subtree, the destination, then the two attributes whose
        /// functions are lost.
        /// </summary>
        public const string SDexiMovingAttFunctions = "Moving subtree \"{0}\" to \"{1}\" will delete the functions of \"{2}\" and \"{3}\".\rMove anyway?";
        public const string SDexiDelScaleFunction = "Deleting the scale of \"{0}\" will also delete the function of \"{1}\".\rDelete anyway?";
        /// <summary>
        /// Unlike {1}, {2} is not wrapped in quotes, so the caller's argument appears exactly as
        /// passed.
        /// </summary>
        public const string SDexiDelScaleFunctions = "Deleting the scale of \"{0}\" will also delete the functions of \"{1}\" and {2}.\rDelete anyway?";
        public const string SDexiReverseScaleFunction = "Reversing the scale of \"{0}\" will affect the function of \"{1}\".\rReverse anyway?";
        public const string SDexiReverseScaleFunctions = "Reversing the scale of \"{0}\" will affect the functions of \"{1}\" and {2}.\rReverse anyway?";
        public const string SDexiEditScaleFunction = "Editing the scale of \"{0}\" may affect the function of \"{1}\".\rEdit anyway?";
        public const string SDexiEditScaleFunctions = "Editing the scale of \"{0}\" may affect the functions of \"{1}\" and {2}.\rEdit anyway?";
        public const string SDexiFileExists = "File \"{0}\" already exists. Do you want to overwrite this file?";
        public const string SDexiFileSave = "Do you want to save the model \"{0}\" to file \"{1}\"?";
        public const string SDexiNewFileSave = "Do you want to save the model \"{0}\" to a file?";

        public const string SDexiUndefValueOperation = "Attempted operation on an undefined value: \"{0}\"";

        /// <summary>
        /// The same '?' character is also SUndefValueShort and SPrefNone below. Code reading a '?'
        /// must tell these meanings apart from context.
        /// </summary>
        public const char SDexiUndefValue = '?';
        /// <summary>
        /// Equal to SUndefValueLongLeft + SUndefValueLong + SUndefValueLongRight, that is '&lt;' +
        /// "undefined" + '&gt;'.
        /// </summary>
        public const string SDexiUndefinedValue = "<undefined>";
        public const string SDexiUndefined = "Undefined";
        /// <summary>
        /// Same text as SDexiUndefined and SDexiNullFunct. They are separate constants, so each can
        /// be changed without affecting the others.
        /// </summary>
        public const string SDexiNullScale = "Undefined";
        public const string SDexiNullFunct = "Undefined";
        public const string SDexiUnsupportedScale = "Unsupported scale: {0}";
        public const string SDexiNewScaleValue = "new";
        public const string SDexiScaleValue1 = "value1";
        public const string SDexiScaleValue2 = "value2";

        /// <summary>
        /// {0} is the function name that could not be resolved.
        /// </summary>
        public const string SDexiJDexFunctName = "Unknown function \"{0}\"";
        public const string SDexiJDexAttrList = "Error in function parameters \"{0}\": \"{1}\"";
        public const string SDexiJDexCannotCreate = "Cannot create function \"{0}\"";
        /// <summary>
        /// Takes two arguments: {0} names the attribute and {1} is the value text that was not
        /// recognised.
        /// </summary>
        public const string SDexiJDexUnknownScaleValue = "Unknown attribute value \"{0}\": \"{1}\"";

        /// <summary>
        /// This message and the next two end with a carriage return, so several warnings can be
        /// concatenated one per line.
        /// </summary>
        public const string SDexiDaxChainWarning = "Input file contains chain attributes, which will not be automatically linked by DEXi.\r";
        public const string SDexiDaxGrpWarning = "Input file contains more than one group of functions. DEXi will use only the first one.\r";
        public const string SDexiDaxValWarning = "Input file includes distributions, which are anly partially supported by DEXi. Some data may be lost.\r";

        /// <summary>
        /// Takes three arguments: attribute, option, and then the raw value text.
        /// </summary>
        public const string SSetTextError = "Data read error: [Attribute {0}, Option {1}] Value \"{2}\"";

        /// <summary>
        /// Both counts are passed as {0} and {1}. The paste variant two lines down uses the same
        /// argument order.
        /// </summary>
        public const string SDexiTabFncImport = "Import function: imported rules: {0}; changed values: {1}";
        public const string SDexiDiscrFncImport = "Import function: bounds: {0}; intervals: {1}";
        public const string SDexiTabFncPaste = "Paste function: imported rules: {0}; changed values: {1}";

        public const string SDexiAttNotFound = "Attribute not found: {0}";
        public const string SDexiRuleNotFound = "Rule not found: {0}";

        /// <summary>
        /// The percent sign is literal text after {0}. For example, 75 gives "Function is not fully
        /// determined: 75%".
        /// </summary>
        public const string SDexiFrptDetermined = "Function is not fully determined: {0}%";
        public const string SDexiFrptNoMap = "Function does not map to value(s): {0}";
        public const string SDexiFrptInconsistent = "Function has {0} inconsistent rule(s)";
        public const string SDexiFrptDescending = "Function space uses {0} descending scales; scale reversal is advised";
        public const string SDexiFrptNotAffects = "Attribute {0} does not influence function value";
        /// <summary>
        /// Takes three arguments: the attribute in double quotes, then two values in single quotes.
        /// </summary>
        public const string SDexiFrptPairEqual = "Attribute \"{0}\": values '{1}' and '{2}' equally affect function value";
        
        public const string SDexiValueError = "Errorneous value(s): \"{0}\"";
        public const string SDexiIntValueError = "Errorneous Integer value(s): \"{0}\"";
        public const string SDexiFltValueError = "Errorneous Float value(s): \"{0}\"";
        public const string SDexiIntervalValueError = "Errorneous interval value(s): \"{0}\"";

        /// <summary>
        /// Each parse message puts the whole input text in {0}. The Int and Flt variants add the
        /// offending part as {1}.
        /// </summary>
        public const string SDexiValueParseError = "Error parsing \"{0}\"";
        public const string SDexiValueParseNullScale = "Undefined scale context for parsing \"{0}\"";
        public const string SDexiValueParseOutOfBounds = "Error parsing \"{0}\": Value is out of bounds";
        public const string SDexiValueParseInt = "Error parsing \"{0}\": Undefined discrete value \"{1}\"";
        public const string SDexiValueParseFlt = "Error parsing \"{0}\": Float value expected instead \"{1}\"";

        public const string SValueOutOfAttBounds = "Value \"{0}\" is out of bounds of attribute \"{1}\"";

        /// <summary>
        /// The placeholders appear out of order: argument 0 is the attribute and argument 1 is the
        /// alternative, even though the alternative is printed first.
        /// </summary>
        public const string SDexiEvaluationArguments = "Erroneous function arguments while evaluating alternative \"{1}\" at attribute \"{0}\"";

        public const string SDexiFeatureEval = "Extended evaluation-control settings";
        public const string SDexiFeatureContScales = "Continuous scales: {0}";
        public const string SDexiFeatureNonTabFuncts = "Non-tabular functions: {0}";
        public const string SDexiFeatureExtFuncts = "Functions using extended value types: {0}";
        public const string SDexiFeatureContData = "Continuous data about alternatives";

        public const string SDexiDynSource = "Duplicate dynamic link source: \"{0}\"";
        public const string SDexiDynIncompatible = "Incompatible dynamic link scales: \"{0}\" and \"{1}\"";
        public const string SDexiDynCannotEvaluate = "Dynamic evaluator cannot be used for static evaluation of alternatives";

        /// <summary>
        /// This group and the two that follow (QQ and multilinear) are plain sentences. The only
        /// ones that take arguments are those containing {0}.
        /// </summary>
        public const string SDexiGenNilAttribute = "Attempted to add a NULL attribute";
        public const string SDexiGenLinkedAttribute = "Attempted to add a linked attribute: \"{0}\"";
        public const string SDexiGenScale = "Attempted to add an attribute with an inappropriate scale: \"{0}\"";
        public const string SDexiGenFunct = "Attempted to add an attribute with an inappropriate function: \"{0}\"";
        public const string SDexiGenNilScales = "Attribute hierarchy contains {0} attribute(s) with undefined or inappropriate scales";
        public const string SDexiGenNilFuncts = "Attribute hierarchy contains {0} attribute(s) with undefined or inappropriate functions";
        public const string SDexiGenNoAlternative = "No alternative defined";
        public const string SDexiGenUndefGoal = "The current alternative has undefined value(s) of the goal attribute";

        public const string SDexiQQOutValues = "At least two output values required for QQ evaluation";
        public const string SDexiQQArgs = "At least one function argument required for QQ evaluation";

        public const string SDexiMultilinFunct = "Function is not fully determined and is thus unsuitable for multilinear interpolation";

        /// <summary>
        /// {0} is the table size. The text is a statement and a question separated by a lone
        /// carriage return.
        /// </summary>
        public const string SDexiCreateFunctionWarning = "You are about to create a decision table of size {0}, which is a lot.Editing can be slow and difficult.\rAre you sure to create such a decision table?";

        /// <summary>
        /// Also the first entry of SPathSeparators, and the same character as SDistrSeparator.
        /// </summary>
        public const char SPathSeparator = '/';
        /// <summary>
        /// Cannot be const because arrays are reference values. It is built once when the type is
        /// initialized, with the first element converted from the SPathSeparator char by string
        /// interpolation. It holds 19 single-character strings. Several of them, such as ";", ":",
        /// "+", "?" and "=", are also used as value or preference characters below.
        /// </summary>
        public static readonly string[] SPathSeparators = new string[] { $"{SPathSeparator}", "|", "\\", "#", "&", "@", "$", "_", ";", ":", ".", ",", "?", "!", "=", "*", "+", "^", "%" };

        /// <summary>
        /// The same '+' as PlusSign and SOffsetPlus.
        /// </summary>
        public const char SConcatenateValue = '+';
        public const char SUndefValueShort = '?';
        public const string SUndefValueLong = "undefined";
        /// <summary>
        /// The '&lt;' here is also SPrefWorse and SCategoryLeft, and the '&gt;' on the next line is
        /// also SPrefBetter and SCategoryRight.
        /// </summary>
        public const char SUndefValueLongLeft = '<';
        public const char SUndefValueLongRight = '>';
        public const char SPrefEq = '=';
        public const char SPrefWorse = '<';
        public const char SPrefBetter = '>';
        public const char SPrefNone = '?';
        /// <summary>
        /// Equal to SPrefWorse followed by SPrefEq. SBetterEq likewise pairs SPrefBetter with
        /// SPrefEq.
        /// </summary>
        public const string SWorseEq = "<=";
        public const string SBetterEq = ">=";
        public const char SListSeparator = ';';
        /// <summary>
        /// ':' and the '*' on the next line are single characters. SFullInterval is the same
        /// character as the "*" entry in SPathSeparators.
        /// </summary>
        public const char SIntervalSeparator = ':';
        public const char SFullInterval = '*';
        public const char SDistrSeparator = '/';
        public const char SImprecise = '~';
        /// <summary>
        /// Lower-case keywords. They differ in case from the report labels RContinuous and
        /// RDiscrete, so an ordinal comparison between the two sets will not match.
        /// </summary>
        public const string SContinuous = "continuous";
        public const string SAscending = "ascending";
        public const string SDescending = "descending";
        public const string SUnordered = "unordered";
        public const string SDiscrete = "discrete";
        /// <summary>
        /// Unit delimiters use square brackets. Category delimiters below use angle brackets.
        /// </summary>
        public const char SUnitLeft = '[';
        public const char SUnitRight = ']';
        public const char SCategoryLeft = '<';
        public const char SCategoryRight = '>';
        /// <summary>
        /// An ordinary space, not NonBreakingSpace.
        /// </summary>
        public const char SScaleSeparator = ' ';
        public const char SOffsetPlus = '+';

        /// <summary>
        /// A period followed by one space, placed after a level number. For example, "2" becomes
        /// "2. ".
        /// </summary>
        public const string SLevelText = ". ";


        /// <summary>
        /// The M-prefixed group is plain labels with no placeholders. MStrFunctionUndef has the
        /// same text as SDexiUndefined.
        /// </summary>
        public const string MStrFunctionUndef = "Undefined";
        public const string MStrFunctionRule = "Rules:";
        public const string MStrFunctionInterval = "Intervals:";
        public const string MStrFunctionDef = "determined:";
        public const string MStrRootName = "Root";

        /// <summary>
        /// The only settable member in the type. It is a static auto-property that starts as an
        /// empty string and is shared by every reader in the process, so one assignment changes it
        /// everywhere. Being a property rather than a const, it is read at run time and is not
        /// copied into callers.
        /// </summary>
        public static string DexSoftware { get; set; } = "";

        /// <summary>
        /// The R-prefixed group holds report captions. Apart from RFunctionWithName, none of them
        /// takes arguments.
        /// </summary>
        public const string RReport = "Report";
        /// <summary>
        /// Ends with a trailing space so that a number can be appended directly. For example, RPage
        /// + 3 gives "Page 3".
        /// </summary>
        public const string RPage = "Page ";
        public const string RModDesc = "Model description";
        public const string RModStat = "Model statistics";
        public const string RModName = "Model name";
        public const string RSclName = "Scale name";
        public const string RFncName = "Function name";
        public const string RModDim = "Model dimensions";
        public const string RModDepth = "Depth";
        public const string RAverageWidth = "Average width";
        public const string RMin = "Min";
        public const string RMax = "Max";
        public const string RAttributes = "Attributes";
        public const string RBasic = "Basic";
        public const string RAggregate = "Aggregate";
        public const string RLinked = "Linked";
        public const string RTree = "Attribute tree";
        public const string RDescriptions = "Attribute descriptions";
        public const string REvaluationResults = "Evaluation results";
        public const string REvaluationTable = "Evaluation table";
        public const string RQQEvaluationResults = "Qualitative-Quantitative evaluation results";
        public const string RAlternatives = "Alternatives";
        public const string RScale = "Scale";
        public const string RScales = "Scales";
        public const string RDiscrete = "Discrete";
        public const string RContinuous = "Continuous";
        public const string RUndefined = "Undefined";
        public const string RFunction = "Function";
        public const string RTabular = "Tabular";
        public const string RDiscretize = "Discretize";
        /// <summary>
        /// One placeholder: the function's name follows the word "Function" after a single space.
        /// </summary>
        public const string RFunctionWithName = "Function {0}";
        public const string RFunctions = "Functions";
        public const string RAverageSize = "Average size";
        public const string RDescription = "Description";
        public const string RAlternative = "Alternative";
        public const string RAttribute = "Attribute";
        /// <summary>
        /// Same text as RDescriptions. RAttScales and RAttFunctions likewise repeat RScales and
        /// RFunctions.
        /// </summary>
        public const string RAttDescription = "Attribute descriptions";
        public const string RAttScales = "Scales";
        public const string RAttFunctions = "Functions";
        public const string RAttFncInformation = "Function information";
        public const string RAttInformation = "Attribute information";
        public const string RSclUndefined = "Undefined scale";
        public const string RFncUndefined = "Undefined function";
        public const string RFncParentUndefined = "Undefined parent function";
        public const string RFncFrom = "From";
        public const string RFncTo = "To";
        public const string RLinear = "Linear";
        public const string RQQ1 = "QQ1";
        public const string RQQ2 = "QQ2";
        public const string RItems = "Items";
        public const string RInconsistentRules = "Inconsistent rules";
        public const string RDefined = "Defined";
        public const string RDetermined = "Determined";
        public const string RConsistent = "Consistent";
        public const string RLinearity = "Linearity";
        public const string RSymmetric = "Symmetric";
        public const string RYes = "Yes";
        public const string RNo = "No";
        public const string RLowerBounds = "Lower bounds";
        public const string RUpperBounds = "Upper bounds";
        public const string RStatus = "Status";
        public const string RValue = "Value";
        public const string RValues = "Values";
        public const string RAttFncSummary = "Function summary";
        public const string RSelectiveExplanation = "Selective explanation";
        public const string RWeakPoints = "Weak points";
        public const string RStrongPoints = "Strong points";
        public const string RProperty = "Property";
        public const string RNumArguments = "Number of inputs";
        public const string RNumOutValues = "Number of classes";
        public const string RSpace = "Space";
        public const string RSpaceSize = "Space size";

        public const string REnteredRules = "Entered rules";
        public const string RAllWeightsEntered = "Weights (entered rules)";
        public const string RAllWeightsAll = "Weights (all rules)";
        public const string RActualWeights = "Actual";
        public const string RNormalizedWeights = "Normalized";
        public const string RInfGain = "Inf.Gain";
        public const string RGainRatio = "GainRatio";
        public const string RGiniGain = "GiniGain";
        public const string RChiSquare = "Chi2";
        public const string RNormalizedMarginalValues = "Normalized marginal values";
        public const string RMarginalValues = "Marginal values";
        public const string RAverageWeights = "Average weights";
        public const string RWeightsTree = "Weights tree";
        public const string RLocal = "Local";
        public const string RGlobal = "Global";
        /// <summary>
        /// Abbreviated forms of RLocal and RGlobal, each ending with a period. The two constants
        /// after them also end with periods.
        /// </summary>
        public const string RLoc = "L.";
        public const string RGlob = "G.";
        public const string RLocNorm = "Loc.norm.";
        public const string RGlobNorm = "Glob.norm.";

        public const string RAltCompare = "Compare alternatives";
        public const string RNone = "None";
        public const string RPlusMinus = "Plus/Minus analysis";
        public const string RTarget = "Target analysis";
        public const string RAltGenNoResults = "No results found";
        public const string RRooted = "All model subtrees";

        public const string RChart = "Chart";
        public const string RImageUndefined = "Undefined image";

        public const string RTreeView = "Tree view";

        /// <summary>
        /// The C-prefixed pair are plain labels with no placeholders.
        /// </summary>
        public const string CUndefinedScale = "Undefined scale";
        public const string CUndefinedScaleBorders = "Undefined scale borders";

        /// <summary>
        /// The J-prefixed messages report Json reading problems. Where {0} appears inside escaped
        /// quotes, it is filled with the Json key or attribute name.
        /// </summary>
        public const string JObjectExpected = "Json object expected with key \"{0}\"";
        public const string JArrayExpected = "Json array expected with key \"{0}\"";
        public const string JArrayExpectedSet = "Array expected for set-type values of attribute \"{0}\"";
        public const string JDistrExpected = "Value distribution expected at attribute \"{0}\"";
        public const string JStringExpected = "String value expected with Json key \"{0}\"";
        public const string JBooleanExpected = "Boolean value expected with Json key \"{0}\"";
        public const string JIntegerExpected = "Integer value expected with Json key \"{0}\"";
        public const string JFloatExpected = "Float value expected with Json key \"{0}\"";
        /// <summary>
        /// {0} identifies the alternative and {1} is the list of attributes. The next two messages
        /// use the same order.
        /// </summary>
        public const string JUnresolvedAttributes = "Input attributes missing in Json document with alternative {0}: {1}";
        public const string JDuplicateAttributes = "Duplicate attributes found in Json document with alternative {0}: {1}";
        public const string JIgnoredAttributes = "Attributes ignored while reading data of alternative {0}: {1}";
        public const string JUnknownAttribute = "Attribute not found: \"{0}\"";
        public const string JUndefinedScale = "Undefined attribute scale: \"{0}\"";
        /// <summary>
        /// Placeholders are reversed: argument 1 is the attribute and argument 0 is the category
        /// text.
        /// </summary>
        public const string JUndefinedCategory = "Undefined category for attribute \"{1}\": \"{0}\"";
        /// <summary>
        /// Also reversed: argument 0 is the attribute and argument 1 is the value, which is printed
        /// without quotes.
        /// </summary>
        public const string JAttValueOutOfRange = "Value {1} is out of range for attribute \"{0}\"";
    }
}
