/*
 * Turns filter text such as Price gt 10 and Items/any(Qty ge 2) into a tree of evaluation nodes,
 * then evaluates that tree against an object model using reflection or dictionary lookup. Parse
 * calls parseBlock, which joins conditions with and/or. parseBlock calls parseCondition, which
 * reads one comparison, and parseCondition calls parseOperand, which reads literals, property
 * paths, method calls, parenthesized blocks and geography points. An Expression wraps the root
 * node and runs Execute with an EvalArgs that carries the current model and the found/not-found
 * handlers. Handlers are copied from parser to Expression at parse time and from Expression to
 * EvalArgs on each evaluation, so they can supply values for unknown names, and Validate uses them
 * to report missing properties.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;
using SELTARIX.Library.Tokens;
using SELTARIX.Locale;

using Token = SELTARIX.Library.Tokens.Token;
using TokenType = SELTARIX.Library.Tokens.TokenType;
namespace SELTARIX.Library
{
    /// <summary>
    /// The token helpers and error state this class calls, such as peekNextNonSpacesToken,
    /// setLastError, lastError and ThrowException, come from the Parser base class. The members
    /// declared here hold only the handler lists and the culture, and each Parse call builds a new
    /// tree.
    /// </summary>
    public class ODataExpressionParser : Parser
    {
        /// <summary>
        /// Parse combines these handlers into each new Expression using the invocation lists they
        /// have at that moment. Handlers added or removed later do not reach expressions that were
        /// already parsed.
        /// </summary>
        public event PropertyNotFoundHandler PropertyNotFound;
        public event PropertyHandler PropertyFound;
        public event PropertyNotFoundHandler MethodNotFound;
        public event PropertyHandler MethodFound;
        /// <summary>
        /// Fixed culture for number and date literals, so 1.5 is read with a point as the decimal
        /// separator whatever the thread culture is.
        /// </summary>
        protected CultureInfo enUsCulture = new CultureInfo("en-US");
        #region Public
        /// <summary>
        /// Carries data between evaluation and handlers. A not-found handler fills Value; for
        /// methods, Value must hold a MethodInfo and Parent the target. A found handler may replace
        /// Value, and Found lets a handler mark a missing name as resolved so Validate does not
        /// report it.
        /// </summary>
        public class PropertyArgs
        {
            public object Value { get; set; }
            public object Parent { get; set; }
            public bool Found { get; set; }
            /// <summary>
            /// Holds the model of the EvalArgs that raised the event, not the object the name was
            /// looked up on.
            /// </summary>
            public object Model { get; internal set; }
            public PropertyArgs(object model)
            {
                this.Model = model;
            }
            public PropertyArgs(object model, object value)
            {
                this.Model = model;
                this.Value = value;
            }
        }
        /// <summary>
        /// The not-found and found delegates share one signature, so one handler method can be used
        /// for both kinds of event.
        /// </summary>
        public delegate void PropertyNotFoundHandler(object sender, string propertyName, PropertyArgs args);
        public delegate void PropertyHandler(object sender, string propertyName, PropertyArgs args);
        /// <summary>
        /// State for one evaluation: the object that property paths start from, plus the handler
        /// lists. Collection operators build a child instance for each element, with the element as
        /// Model.
        /// </summary>
        public class EvalArgs
        {
            public event PropertyNotFoundHandler PropertyNotFound;
            public event PropertyHandler PropertyFound;
            public event PropertyNotFoundHandler MethodNotFound;
            public event PropertyHandler MethodFound;
            public EvalArgs() {

            }

            public EvalArgs(object model) {
                this.Model = model;
            }
            /// <summary>
            /// Copies the other instance's current handlers, so names resolved inside any, all or
            /// contains reach the same subscribers as the outer evaluation.
            /// </summary>
            public EvalArgs(EvalArgs other, object model) {
                this.Model = model;
                PropertyFound += other.PropertyFound;
                PropertyNotFound += other.PropertyNotFound;
                MethodFound += other.MethodFound;
                MethodNotFound += other.MethodNotFound;
            }
            public object Model { get; set; }
            /// <summary>
            /// Raises the handlers in subscription order, then returns whatever Value holds
            /// afterwards, which is null when no handler set it. The three methods below follow the
            /// same pattern.
            /// </summary>
            public object OnPropertyNotFound(string propertyName, PropertyArgs args) {
                if (PropertyNotFound != null) PropertyNotFound(this, propertyName, args);
                return args.Value;
            }
            public object OnPropertyFound(string propertyName, PropertyArgs args) {
                if (PropertyFound != null) PropertyFound(this, propertyName, args);
                return args.Value;
            }
            public object OnMethodNotFound(string propertyName, PropertyArgs args) {
                if (MethodNotFound != null) MethodNotFound(this, propertyName, args);
                return args.Value;
            }
            public object OnMethodFound(string propertyName, PropertyArgs args) {
                if (MethodFound != null) MethodFound(this, propertyName, args);
                return args.Value;
            }

        }
        #region EvalNodes
        /// <summary>
        /// Base of every node in a parsed tree. Execute computes the node's value for the model in
        /// args, and Nodes lists the direct children, which may include nulls.
        /// </summary>
        public abstract class EvalNode
        {
            public abstract object Execute(EvalArgs args);
            public EvalNode()
            {
            }
            /// <summary>
            /// Property and method nodes do not report their parent here, which shapes what
            /// AllNodes and the Expression search methods can find.
            /// </summary>
            public abstract EvalNode[] Nodes { get; }
            /// <summary>
            /// Rebuilt on every access as a preorder list of this node and its descendants,
            /// skipping null children. Parent chains are left out, so for a.b eq 1 the list holds
            /// the eq node, the node named b and the literal, but no node named a.
            /// </summary>
            public EvalNode[] AllNodes
            {
                get
                {
                    List<EvalNode> nodeList = new List<EvalNode>();
                    nodeList.Add(this);
                    foreach (EvalNode n in Nodes.Where(m => m != null))
                    {
                        nodeList.AddRange(n.AllNodes);
                    }
                    return nodeList.ToArray();
                }
            }
            /// <summary>
            /// Normalizes integral values so that Equals works across sources: the literal 5,
            /// parsed as int, and a short or int property both become 5L, and an enum becomes its
            /// underlying number. Other types, such as byte, decimal or double, pass through
            /// unchanged.
            /// </summary>
            public object unify(object value)
            {
                if (value != null && value.GetType() == typeof(Int16)) value = Convert.ToInt64(value);
                if (value != null && value.GetType() == typeof(int)) value = Convert.ToInt64(value);
                if (value != null && value.GetType().IsEnum) value = Convert.ToInt64(value);
                return value;
            }
        }
        public abstract class OperatorNode : OperandNode
        {
            /// <summary>
            /// Operators carry no name, so the base call passes null.
            /// </summary>
            public OperatorNode() : base(null)
            {
            }
        }
        public abstract class Operator1Node : OperatorNode
        {
            public EvalNode Operand1 { get; set; }
            public override EvalNode[] Nodes { get { return new EvalNode[] { Operand1 }; } }
        }
        /// <summary>
        /// Each level adds one operand and lists all of them in order through Nodes, so AllNodes
        /// visits the left operand before the right.
        /// </summary>
        public abstract class Operator2Node : Operator1Node
        {
            public EvalNode Operand2 { get; set; }
            public override EvalNode[] Nodes { get { return new EvalNode[] { Operand1, Operand2 }; } }
        }
        public abstract class Operator3Node : Operator2Node
        {
            public EvalNode Operand3 { get; set; }
            public override EvalNode[] Nodes { get { return new EvalNode[] { Operand1, Operand2, Operand3 }; } }
        }

        /// <summary>
        /// Case-insensitive regular expression test: both sides are lowercased, and IsMatch
        /// searches anywhere, so Name like 'an' matches Hans unless the pattern is anchored with ^
        /// or $.
        /// </summary>
        public class OperatorLikeNode : Operator2Node
        {
            Regex regex = null;
            public override object Execute(EvalArgs args)
            {
                // The regex is built from Operand2 on the first call and then kept. Later calls,
                // including calls with other models, reuse it without evaluating Operand2 again. A
                // null operand becomes an empty string through Convert.ToString.
                if (regex == null) regex = new Regex(Convert.ToString(Operand2.Execute(args)).ToLower());
                return regex.IsMatch(Convert.ToString(Operand1.Execute(args)).ToLower());
            }
            public override string ToString()
            {
                return Operand1.ToString() + " like " + Operand2;
            }
        }
        public class OperatorEqualNode : Operator2Node
        {
            /// <summary>
            /// Set by Expression.Ignore to force a fixed outcome. When it is set, Execute returns
            /// it without evaluating either operand, and ToString prints true or false instead of
            /// the comparison.
            /// </summary>
            public bool? Result = null;
            public override object Execute(EvalArgs args)
            {
                if (Result.HasValue) return Result.Value;
                var value1 = Operand1.Execute(args);
                var value2 = Operand2.Execute(args);
                // The order of checks matters: a DateTime on either side takes precedence, then a
                // double on either side selects the tolerance comparison. In both branches, a null
                // operand gives false.
                if (value1 is DateTime || value2 is DateTime)
                    return value1 != null && value2 != null ? (Convert.ToDateTime(value1) == Convert.ToDateTime(value2)) : false;
                // Doubles count as equal when they differ by less than 0.01, so 1.004 eq 1.0 is
                // true. 3L eq 3.0 is also true, because the long is converted to double first.
                if (value1 is double || value2 is double)
                    return value1 != null && value2 != null ? (Math.Abs(Convert.ToDouble(value1) - Convert.ToDouble(value2)) < 0.01) : false;
                // Otherwise object.Equals decides, with int, short and enum values already unified
                // to long. Two nulls give true and one null gives false. An enum value1 is
                // compared through its name string.
                return value1 != null && value2 != null ? value1.GetType().IsEnum ? value1.ToString().Equals(value2) : value1.Equals(value2) : value1 == value2;
            }
            public override string ToString()
            {
                if (Result.HasValue)
                    return Result.ToString().ToLower();
                return Operand1.ToString() + " eq " + Operand2;
            }
        }
        /// <summary>
        /// Evaluates to Operand1 unchanged; Operand2 only supplies the text returned by ToString.
        /// </summary>
        public class OperatorAsNode : Operator2Node
        {
            public override object Execute(EvalArgs args)
            {
                return Operand1.Execute(args);
            }
            public override string ToString()
            {
                // Prints only the evaluated Operand2, such as the alias word that parseCondition
                // stores as a string literal, and not Operand1. Operand2 is run with this node as
                // its model.
                return Convert.ToString(Operand2.Execute(new EvalArgs() { Model = this }));
            }
        }

        /// <summary>
        /// The value passes through unchanged. TypeName, taken from the x !type syntax, is kept for
        /// ToString and for code that inspects the tree.
        /// </summary>
        public class OperatorCastNode : Operator1Node
        {
            public string TypeName { get; set; }
            public OperatorCastNode()
            {
            }

            public override object Execute(EvalArgs args)
            {
                return Operand1.Execute(args);
            }
            public override string ToString()
            {
                return Operand1.ToString() + " !" + TypeName;
            }
        }

        /// <summary>
        /// Unlike eq, there is no numeric conversion or tolerance here: non-date values compare
        /// with Equals, so 3L ne 3.0 is true. With a DateTime on one side and null on the other the
        /// result is false; for other types, one null gives true and two nulls give false.
        /// </summary>
        public class OperatorNotEqualNode : Operator2Node
        {
            public override object Execute(EvalArgs args)
            {
                var value1 = Operand1.Execute(args);
                var value2 = Operand2.Execute(args);
                if (value1 is DateTime || value2 is DateTime)
                    return (value1 != null && value2 != null) ? (Convert.ToDateTime(value1) != Convert.ToDateTime(value2)) : false;
                return value1 != null && value2 != null ? !value1.Equals(value2) : value1 != value2;
            }
            public override string ToString()
            {
                return Operand1.ToString() + " ne " + Operand2;
            }
        }
        public class OperatorSmallerNode : Operator2Node
        {
            protected bool equal;
            /// <summary>
            /// equal selects le instead of lt, and it also controls the text ToString prints.
            /// </summary>
            public OperatorSmallerNode(bool equal)
            {
                this.equal = equal;
            }
            public override object Execute(EvalArgs args)
            {
                var value1 = Operand1.Execute(args);
                var value2 = Operand2.Execute(args);

                if (value1 is DateTime || value2 is DateTime) return value1 != null && value2 != null ? 
                    (equal ? (Convert.ToDateTime(value1) <= Convert.ToDateTime(value2)) : (Convert.ToDateTime(value1) < Convert.ToDateTime(value2))) : false;
                return value1 != null && value2 != null ? (Convert.ToDouble(value1) < Convert.ToDouble(value2) ||
                    (equal && Math.Abs(Convert.ToDouble(value1) - Convert.ToDouble(value2)) < 0.01)) : false;
            }
            public override string ToString()
            {
                return Operand1.ToString() + " l" + (equal ? "e" : "t") + " " + Operand2;
            }
        }
        /// <summary>
        /// Mirror of the lt/le node for gt and ge, with the same date, null and 0.01 rules; 1.995
        /// ge 2 is true.
        /// </summary>
        public class OperatorLargerNode : Operator2Node
        {
            protected bool equal;
            public OperatorLargerNode(bool equal)
            {
                this.equal = equal;
            }

            public override object Execute(EvalArgs args)
            {
                var value1 = Operand1.Execute(args);
                var value2 = Operand2.Execute(args);

                if (value1 is DateTime || value2 is DateTime) return value1 != null && value2 != null ? 
                    (equal ? (Convert.ToDateTime(value1) >= Convert.ToDateTime(value2)) : (Convert.ToDateTime(value1) > Convert.ToDateTime(value2))) : false;
                return value1 != null && value2 != null ? (Convert.ToDouble(value1) > Convert.ToDouble(value2) ||
                    (equal && Math.Abs(Convert.ToDouble(value1) - Convert.ToDouble(value2)) < 0.01)) : false;
            }
            public override string ToString()
            {
                return Operand1.ToString() + " g" + (equal ? "e" : "t") + " " + Operand2;
            }
        }
        public class OperatorAnyNode : Operator2Node
        {

            public override object Execute(EvalArgs args)
            {
                object value1 = Operand1.Execute(args);
                // A null or non-enumerable left side gives false. A string counts as enumerable
                // and is iterated character by character.
                if (!(value1 is IEnumerable))
                    return false;
                foreach (var value0 in (value1 as IEnumerable))
                {
                    // Empty parentheses, as in Items/any(), only test whether the collection has
                    // at least one element, so an empty collection gives false.
                    if (Operand2 is OperandBlockNode && (Operand2 as OperandBlockNode).Empty)
                        return true;
                    // Operand2 runs once per element, with that element as its model, and the loop
                    // stops at the first element that converts to true.
                    if (Convert.ToBoolean(Operand2.Execute(new EvalArgs(args, value0))))
                        return true;
                }
                return false;
            }
            public override string ToString()
            {
                return Operand1.ToString() + " /any" + Operand2;
            }

        }
        public class OperatorContainsNode : Operator2Node
        {
            public override object Execute(EvalArgs args)
            {
                object value1 = Operand1.Execute(args);
                if (!(value1 is IEnumerable))
                    return false;
                // The right side is evaluated once against the current model, not once per
                // element; the child EvalArgs keeps the same model and handlers.
                object value0 = Operand2.Execute(new EvalArgs(args, args.Model));
                // Each element is unified before the Equals test, so an int element matches a
                // number literal, which is already a long: a list of 1 and 2 contains 2 is true.
                foreach (var value in (value1 as IEnumerable))
                    if (Equals(unify(value), value0))
                        return true;
                return false;
            }
            public override string ToString()
            {
                return Operand1.ToString() + " contains " + Operand2;
            }

        }
        public class OperatorNotNullPropertyNode : Operator2Node
        {
            public OperatorNotNullPropertyNode()
            {
            }
            /// <summary>
            /// Both operands are always evaluated, even when the first is non-null, so handlers for
            /// the second side are raised as well.
            /// </summary>
            public override object Execute(EvalArgs args)
            {
                object value1 = Operand1.Execute(args);
                object value2 = Operand2.Execute(args);
                if (value1 == null) value1 = value2;
                return value1;
            }
            public override string ToString()
            {
                return Operand1.ToString() + " ?? " + Operand2.ToString();
            }
        }

        public class OperatorConditionalPropertyNode : Operator3Node
        {
            public OperatorConditionalPropertyNode()
            {
            }
            /// <summary>
            /// All three operands are evaluated before the condition picks one. The condition goes
            /// through Convert.ToBoolean, so a null condition selects Operand3.
            /// </summary>
            public override object Execute(EvalArgs args)
            {
                var condition = Operand1.Execute(args);
                var value1 = Operand2.Execute(args);
                var value2 = Operand3.Execute(args);
                if (!Convert.ToBoolean(condition)) return value2;
                return value1;
            }
            public override string ToString()
            {
                return Operand1.ToString() + " ? " + Operand2.ToString() + " : " + Operand3.ToString();
            }
        }
        public class OperatorNotNullNode : Operator1Node
        {
            public OperatorNotNullNode(EvalNode operand1)
            {
                this.Operand1 = operand1;
            }
            /// <summary>
            /// Truth test for a bare operand. A bool keeps its value, a long is true only when
            /// positive (0 and -3 are false), and any other value is true when not null, so 0.0
            /// counts as true.
            /// </summary>
            public override object Execute(EvalArgs args)
            {
                var value = Operand1.Execute(args);
                if (value is bool) return (Convert.ToBoolean(value));
                if (value is long) return (Convert.ToInt64(value) > 0L);
                return value != null;
            }
            public override string ToString()
            {
                return Operand1.ToString();
            }
        }
        public class OperatorNotNode : Operator1Node
        {
            public OperatorNotNode(EvalNode operand1)
            {
                this.Operand1 = operand1;
            }
            /// <summary>
            /// Exact inverse of the truth test in OperatorNotNullNode: a long is tested with &lt;=
            /// 0, and other non-bool values with a null check.
            /// </summary>
            public override object Execute(EvalArgs args)
            {
                var value = Operand1.Execute(args);
                if (value is bool) return (!Convert.ToBoolean(value));
                if (value is long) return (Convert.ToInt64(value) <= 0L);
                return value == null;
            }
            public override string ToString()
            {
                return "!" + Operand1.ToString();
            }
        }

        public class OperatorAllNode : Operator2Node
        {
            /// <summary>
            /// Gives false for a null or non-enumerable left side, and true for an empty collection
            /// because no element is tested. Otherwise it stops at the first element whose result
            /// converts to false.
            /// </summary>
            public override object Execute(EvalArgs args)
            {
                object value1 = Operand1.Execute(args);
                if (!(value1 is IEnumerable))
                    return false;
                foreach (var value0 in (value1 as IEnumerable))
                {
                    if (!Convert.ToBoolean(Operand2.Execute(new EvalArgs(args, value0))))
                        return false;
                }
                return true;
            }
            public override string ToString()
            {
                return Operand1.ToString() + " all " + Operand2;
            }
        }
        public class OperatorAndNode : Operator2Node
        {
            /// <summary>
            /// parseBlock creates this node with only the left operand and fills in Operand2 once
            /// the next condition has been parsed.
            /// </summary>
            public OperatorAndNode(EvalNode operation)
            {
                this.Operand1 = operation;
            }
            public override object Execute(EvalArgs args)
            {
                // Short-circuits: Operand2 is not evaluated when Operand1 is false, so handlers
                // for names on the right are not raised. Convert.ToBoolean turns null into false
                // and throws on strings other than true or false.
                var value1 = Convert.ToBoolean(Operand1.Execute(args));
                if (!value1) return value1;
                var value2 = Convert.ToBoolean(Operand2.Execute(args));
                return value1 && value2;
            }
            public override string ToString()
            {
                return Operand1.ToString() + " and " + Operand2;
            }
        }
        public class OperatorOrNode : Operator2Node
        {
            public OperatorOrNode(EvalNode operation)
            {
                this.Operand1 = operation;
            }

            /// <summary>
            /// Short-circuits on a true left side, so the right operand and its handlers are
            /// skipped.
            /// </summary>
            public override object Execute(EvalArgs args)
            {
                var value1 = Convert.ToBoolean(Operand1.Execute(args));
                if (value1) return value1;
                var value2 = Convert.ToBoolean(Operand2.Execute(args));
                return value1 || value2;
            }
            public override string ToString()
            {
                return Operand1.ToString() + " or " + Operand2;
            }
        }
        /// <summary>
        /// Name holds the property or method name for reference nodes, and null for literals,
        /// blocks, geography values and operators.
        /// </summary>
        public abstract class OperandNode : EvalNode
        {
            protected string name;
            public string Name { get { return name; } }
            public OperandNode(string name)
            {
                this.name = name;
            }
        }
        /// <summary>
        /// Holds a geography'POINT(x y)' literal. The inner node is the POINT method call built by
        /// parseOperand, so evaluating it needs a POINT method on the model or a MethodNotFound
        /// handler that supplies one.
        /// </summary>
        public class OperandGeographyNode : OperandNode
        {
            protected EvalNode node;
            public OperandGeographyNode(EvalNode node) : base(null)
            {
                this.node = node;
            }
            public override object Execute(EvalArgs args)
            {
                return node.Execute(args);
            }
            public override string ToString()
            {
                return "geography'" + node.ToString() + "'";
            }
            public override EvalNode[] Nodes
            {
                get { return new EvalNode[] { node }; }
            }
            public bool Empty
            {
                get { return node == null; }
            }
        }

        /// <summary>
        /// Parenthesized sub-expression. node is null for empty parentheses; in that case ToString
        /// returns null, and the any operator checks Empty before it would call Execute.
        /// </summary>
        public class OperandBlockNode : OperandNode
        {
            protected EvalNode node;
            public OperandBlockNode(EvalNode node) : base(null)
            {
                this.node = node;
            }
            public override object Execute(EvalArgs args)
            {
                return node.Execute(args);
            }
            public override string ToString()
            {
                return node != null ? "(" + node.ToString() + ")" : null;
            }
            public override EvalNode[] Nodes
            {
                get { return new EvalNode[] { node }; }
            }
            public bool Empty
            {
                get { return node == null; }
            }
        }

        /// <summary>
        /// One segment of a dotted path. parent is the node for the preceding segment, or null when
        /// this segment reads directly from the model.
        /// </summary>
        public class PropertyOperandNode : OperandNode
        {
            protected OperandNode parent;
            public OperandNode Parent
            {
                get
                {
                    return parent;
                }
            }

            public PropertyOperandNode(string name) : base(name)
            {
            }
            public PropertyOperandNode(OperandNode parent, string name) : base(name)
            {
                this.parent = parent;
            }

            public override object Execute(EvalArgs args)
            {
                // A null target ends the path with null without raising any handler, so a.b
                // evaluates to null when a is null.
                object value0 = parent != null ? parent.Execute(args) : args.Model;
                if (value0 == null)
                    return null;
                object value = value0 ?? args.Model;
                // Dictionaries are looked up by key. A missing key raises PropertyNotFound, and
                // the value its handler provides, or null, is then passed through PropertyFound as
                // though the key existed.
                if (value is IDictionary)
                {
                    if (!(value as IDictionary).Contains(name))
                        return unify(args.OnPropertyFound(name, new PropertyArgs(args.Model, args.OnPropertyNotFound(name, new PropertyArgs(args.Model)))));
                    return unify(args.OnPropertyFound(name, new PropertyArgs(args.Model, (value as IDictionary)[name])));
                }
                // The name t yields the target object itself instead of one of its members. The
                // dictionary lookup runs first, so in a dictionary t is still looked up as a key.
                if (name == "t")
                    return unify(args.OnPropertyFound(name, new PropertyArgs(args.Model, value)));
                // Looks up a public property by exact case on the target's runtime type. A missing
                // property follows the same not-found-then-found sequence as a missing key.
                PropertyInfo property = value0.GetType().GetProperty(name);
                if (property == null)
                    return unify(args.OnPropertyFound(name, new PropertyArgs(args.Model, args.OnPropertyNotFound(name, new PropertyArgs(args.Model)))));
                // Every result passes through PropertyFound, which can replace the value before it
                // is unified.
                return unify(args.OnPropertyFound(name, new PropertyArgs(args.Model, property.GetValue(value0, null))));
            }
            public override string ToString()
            {
                StringBuilder s = new StringBuilder();
                if (parent != null)
                    s.Append(parent?.ToString() + ".");
                s.Append(name);
                return s.ToString();
            }

            public override EvalNode[] Nodes
            {
                get { return new EvalNode[0]; }
            }

        }

        public class MethodOperandNode : OperandNode
        {
            /// <summary>
            /// pars stays null for calls parsed with empty parentheses. Execute and Nodes treat
            /// null the same as an empty array.
            /// </summary>
            private OperandNode parent;
            private EvalNode[] pars;
            public OperandNode Parent
            {
                get
                {
                    return parent;
                }
            }

            public MethodOperandNode(string name) : base(name)
            {
            }
            public MethodOperandNode(OperandNode parent, string name) : base(name)
            {
                this.parent = parent;
            }
            public MethodOperandNode(OperandNode parent, string name, params EvalNode[] pars) : base(name)
            {
                this.parent = parent;
                this.pars = pars;
            }

            public override object Execute(EvalArgs args)
            {
                object value0 = parent != null ? parent.Execute(args) : args.Model;
                if (value0 == null)
                    return null;
                // Picks the first method returned by GetMethods that has this name and as many
                // parameters as there are arguments. Overloads with the same parameter count are
                // not told apart by parameter type.
                MethodInfo method = value0.GetType().GetMethods().FirstOrDefault(m => m.Name == name && m.GetParameters().Length == Nodes.Length);
                if (method == null)
                {
                    // A MethodNotFound handler must put a MethodInfo into Value and the target
                    // object into Parent. The target is replaced by Parent even when the handler
                    // leaves it null.
                    PropertyArgs parArgs = new PropertyArgs(args.Model);

                    method = args.OnMethodNotFound(name, parArgs) as MethodInfo;
                    value0 = parArgs.Parent;
                }
                // If no method is found even after the handlers run, evaluation fails with an
                // exception instead of returning false.
                if (method == null)
                    throw new Exception("Method not found: " + name);
                if (pars == null || !pars.Any())
                    return unify(args.OnMethodFound(name, new PropertyArgs(args.Model, method.Invoke(value0, null))));
                ParameterInfo[] infos = method.GetParameters();
                // Arguments are evaluated against the current model and unified. Each IConvertible
                // value that does not fit its parameter type is converted, so the literal 5
                // arrives as 5L and becomes int 5 for an int parameter. The return value passes
                // through MethodFound and is then unified.
                return unify(args.OnMethodFound(name, new PropertyArgs(args.Model, method.Invoke(value0, pars.Select(m => unify(m.Execute(args))).Select((v, i) => v is IConvertible && i < infos.Length && !infos[i].ParameterType.IsInstanceOfType(v) ? Convert.ChangeType(v, infos[i].ParameterType) : v).ToArray()))));
            }

            public override string ToString()
            {
                StringBuilder s = new StringBuilder();
                if (parent != null)
                    s.Append(parent?.ToString() + ".");
                s.Append(name);
                s.Append("(");
                if (pars != null) s.Append(Strings.ListStringCombine(pars, m => m.ToString(), ", "));
                s.Append(")");
                return s.ToString();
            }

            public override EvalNode[] Nodes
            {
                // Arguments count as children, so AllNodes reaches nodes inside a call's arguments
                // but not the nodes of its parent chain.
                get { return pars ?? new EvalNode[0]; }
            }

            /// <summary>
            /// Uses the same lookup and not-found handling as Execute but does not invoke the
            /// method; keep the two copies in step. Returns null when the target is null.
            /// </summary>
            public MethodInfo GetMethod(EvalArgs args) { 
                object value0 = parent != null ? parent.Execute(args) : args.Model;
                if (value0 == null) return null;
                MethodInfo method = value0.GetType().GetMethods().FirstOrDefault(m => m.Name == name && m.GetParameters().Length == Nodes.Length);
                if (method == null)
                {
                    PropertyArgs parArgs = new PropertyArgs(args.Model);

                    method = args.OnMethodNotFound(name, parArgs) as MethodInfo;
                    value0 = parArgs.Parent;

                }
                if (method == null)
                    throw new Exception("Method not found: " + name);
                return method;
            }
        }
        /// <summary>
        /// Stores the raw parsed value. Execute unifies it, so an int literal evaluates as a long,
        /// while ToString shows the raw value, with strings in apostrophes.
        /// </summary>
        public class LiteralOperandNode : OperandNode
        {
            private object value;
            public object Value
            {
                get
                {
                    return value;
                }
            }

            public LiteralOperandNode(object value) : base(null)
            {
                this.value = value;
            }
            public override object Execute(EvalArgs args)
            {
                return unify(value);
            }
            public override string ToString()
            {
                if (value == null) return "null";
                if (value is string) return "'" + value?.ToString() + "'";
                return value.ToString();
            }
            public override EvalNode[] Nodes
            {
                get { return new EvalNode[0]; }
            }
        }
        #endregion
        #region ParseContext
        /// <summary>
        /// Position holder passed through the parse methods; both constructors pass only pos to the
        /// base.
        /// </summary>
        public class ParseContext : Tokens.ParseContext
        {
            public ParseContext(int pos) : base(pos)
            {
            }
            public ParseContext(ParseContext context, int pos) : base(pos)
            {
            }
        }
        #endregion
        /// <summary>
        /// Result of Parse. It owns the root node and its own copy of the handler lists, and builds
        /// a fresh EvalArgs for each Matches, Evaluate or GetMethod call.
        /// </summary>
        public class Expression
        {
            private EvalNode node;
            public event PropertyNotFoundHandler PropertyNotFound;
            public event PropertyHandler PropertyFound;
            public event PropertyNotFoundHandler MethodNotFound;
            public event PropertyHandler MethodFound;
            public Expression(EvalNode node)
            {
                this.node = node;
            }
            public override string ToString()
            {
                return node.ToString();
            }
            public bool Matches(object model)
            {
                EvalArgs args = new EvalArgs(model);
                args.PropertyNotFound += PropertyNotFound;
                args.PropertyFound += PropertyFound;
                args.MethodNotFound += MethodNotFound;
                args.MethodFound += MethodFound;
                // A root that is not an operator, such as a bare property or a parenthesized
                // block, goes through the truth test of OperatorNotNullNode: Active alone matches
                // when Active is true, and Count matches when it is positive. Operator roots are
                // converted with Convert.ToBoolean.
                if (!(node is OperatorNode) ) return Convert.ToBoolean(new OperatorNotNullNode(node).Execute(args));
                return Convert.ToBoolean(node.Execute(args));
            }

            public PropertyOperandNode GetProperty(string name)
            {
                // Single throws when the tree holds no matching node or more than one. Only final
                // path segments can be found, because parent segments are not in AllNodes.
                return AllNodes.Single(m => m is PropertyOperandNode && (m as PropertyOperandNode).Name == name) as PropertyOperandNode;
            }

            public MethodOperandNode GetMethod(string name)
            {
                // Throws the same way as GetProperty when a name occurs more than once; GetMethods
                // returns every occurrence instead.
                return AllNodes.Single(m => m is MethodOperandNode && (m as MethodOperandNode).Name == name) as MethodOperandNode;
            }
            public IEnumerable<T> Get<T>() where T : EvalNode
            {
                return AllNodes.Where(m => m is T).Cast<T>();
            }

            public IEnumerable<MethodOperandNode> GetMethods(string name)
            {
                return AllNodes.Where(m => m is MethodOperandNode && (m as MethodOperandNode).Name == name).Cast<MethodOperandNode>();
            }
            public IEnumerable<PropertyOperandNode> GetProperties()
            {
                return AllNodes.Where(m => m is PropertyOperandNode).Cast<PropertyOperandNode>();
            }
            public bool HasProperty(string name)
            {
                return AllNodes.Any(m => m is PropertyOperandNode && (m as PropertyOperandNode).Name == name);
            }
            public bool HasMethod(string name)
            {
                return AllNodes.Any(m => m is MethodOperandNode && (m as MethodOperandNode).Name == name);
            }

            /// <summary>
            /// Returns the root's raw value without a truth conversion, for example a number or a
            /// collection for a bare path.
            /// </summary>
            public object Evaluate(object model)
            {
                EvalArgs args = new EvalArgs(model);
                args.PropertyNotFound += PropertyNotFound;
                args.PropertyFound += PropertyFound;
                args.MethodFound += MethodFound;
                args.MethodNotFound += MethodNotFound;
                return node.Execute(args);
            }
            /// <summary>
            /// Resolves which MethodInfo a call node would use for this model, raising
            /// MethodNotFound handlers the same way evaluation does, without invoking it.
            /// </summary>
            public MethodInfo GetMethod(object model, MethodOperandNode node) {
                EvalArgs args = new EvalArgs(model);
                args.PropertyNotFound += PropertyNotFound;
                args.PropertyFound += PropertyFound;
                args.MethodFound += MethodFound;
                args.MethodNotFound += MethodNotFound;
                return node.GetMethod(args);
            }
            public EvalNode Node { get { return node; } }
            public EvalNode[] Nodes { get { return node.Nodes; } }
            public EvalNode[] AllNodes { get { return node.AllNodes; } }

            /// <summary>
            /// Forces every eq whose left side is a property with this final name to true, so that
            /// condition no longer filters. It changes this Expression in place and returns it for
            /// chaining. ne and the other operators are not affected, and neither is eq with the
            /// property on the right.
            /// </summary>
            public Expression Ignore(string s) {
                foreach(var op in this.Get<OperatorEqualNode>().Where(m=> m.Operand1 is PropertyOperandNode && (m.Operand1 as PropertyOperandNode).Name == s)){
                    op.Result = true;
                }
                return this;
            }
        }
        #endregion

        /// <summary>
        /// Reads one operand starting at pos and moves pos past it. Returns null after a parse
        /// failure, with the reason in lastError when a helper or this method has set one.
        /// </summary>
        protected EvalNode parseOperand(ParseContext parseContext, string code, ref int pos)
        {
            OperandNode node = null;
            Token t = null;
            // A leading t is consumed together with the colon that follows it, before the operand
            // itself is read.
            if (peekNextNonSpacesTokenGreedy(code, pos, TokenType.LetterOrDigit).s == "t")
            {
                t = getNextNonSpacesToken(code, ref pos);
                jumpOverNextToken(code, ref pos, TokenType.Colon, true);
            }
            // Parentheses: the block is parsed up to the closing bracket. Empty parentheses are
            // accepted and produce a block with a null node.
            if (peekNextNonSpacesToken(code, pos).type == TokenType.OpenBracket)
            {
                t = getNextNonSpacesToken(code, ref pos);
                bool empty = peekNextNonSpacesToken(code, pos).type == TokenType.ClosingBracket;
                EvalNode block = parseBlock(parseContext, code, ref pos, TokenType.ClosingBracket);
                if (block == null && !empty)
                    return null;
                node = new OperandBlockNode(block as OperandNode);
            }
            else
            if (peekNextNonSpacesToken(code, pos).type == TokenType.Apostrophe)
            {
                // A quoted string always becomes a string literal, never a number or a path.
                t = getNextNonSpacesToken(code, ref pos);
                string s = null;
                if (!parseStringApostrophe(parseContext, code, ref pos, out s, true, true))
                    return null;
                node = new LiteralOperandNode(s);
            }
            else
            {
                string test = null;
                // A word may contain letters, digits, underscore, minus, colon and point, so
                // signed numbers, decimals, times and dotted paths all arrive here as one string.
                if (!parseLetterOrDigitsWith(parseContext, code, ref pos, out test, TokenType.Underscore, TokenType.Minus, TokenType.Colon, TokenType.Point))
                    return null;
                if (test == "null")
                    node = new LiteralOperandNode(null);
                else
                if (test == "geography")
                {
                    // Only geography'POINT(x y)' is accepted: after the apostrophe the type must
                    // be POINT, and the coordinates are read as space-separated operands.
                    jumpOverNextToken(code, ref pos, TokenType.Apostrophe, true);
                    t = getNextNonSpacesTokenGreedy(code, ref pos, TokenType.LetterOrDigit);
                    if (t.s != "POINT")
                    {
                        setLastError(t.s + " not supported", code, pos);
                        return null;
                    }
                    jumpOverNextToken(code, ref pos, TokenType.OpenBracket, true);
                    node = new OperandGeographyNode(new MethodOperandNode(null, "POINT", parseOperandsSpaceDelimited(parseContext, code, ref pos, TokenType.ClosingBlock).ToArray()) as OperandNode);
                    jumpOverNextToken(code, ref pos, TokenType.Apostrophe, true);
                }
                else
                {

                    int i = 0;

                    bool b = false;
                    double d = 0;
                    DateTime dt = DateTime.Now;
                    // The order of the attempts decides the type. 42 becomes int, 3000000000
                    // overflows int and becomes double, true and TRUE become bool, and 1.5 and 1e5
                    // become double under en-US. Only then is a date parse tried, with the result
                    // adjusted to UTC.
                    if (Int32.TryParse(test, out i))
                    {
                        node = new LiteralOperandNode(i);
                    }
                    else if (bool.TryParse(test, out b))
                    {
                        node = new LiteralOperandNode(b);
                    }
                    else
                    if (double.TryParse(test, NumberStyles.Any, enUsCulture, out d))
                    {
                        node = new LiteralOperandNode(d);
                    }
                    else
                    if (DateTime.TryParse(test, enUsCulture, DateTimeStyles.AdjustToUniversal, out dt))
                    {
                        node = new LiteralOperandNode(dt);
                    }
                    else
                    if (!string.IsNullOrEmpty(test))
                    {
                        // Anything else is a property path: A.B.C becomes a node named C whose
                        // parent is B, whose parent is A.
                        foreach (string part in test.Split('.'))
                            node = node != null ? new PropertyOperandNode(node as OperandNode, part) : new PropertyOperandNode(part);
                        // A following ( turns the last segment into a method call on the preceding
                        // segments. Name.StartsWith('A') calls StartsWith on the value of Name,
                        // and a bare Count() calls Count on the model.
                        if (peekNextNonSpacesToken(code, pos).type == TokenType.OpenBracket)
                        {
                            getNextNonSpacesToken(code, ref pos);
                            if (peekNextNonSpacesToken(code, pos).type == TokenType.ClosingBracket)
                            {
                                getNextNonSpacesToken(code, ref pos);
                                node = new MethodOperandNode((node as PropertyOperandNode).Parent, node.Name) as OperandNode;
                            }
                            else
                            {
                                List<EvalNode> parList = parseOperands(parseContext, code, ref pos, TokenType.ClosingBlock);
                                node = new MethodOperandNode((node as PropertyOperandNode).Parent, node.Name, parList.ToArray()) as OperandNode;
                            }
                        }
                    }
                }
            }
            return node;
        }
        /// <summary>
        /// Reads operands separated by commas or semicolons and consumes the token that ends the
        /// list, normally the closing bracket of a call. A failed operand is added as null rather
        /// than stopping the list.
        /// </summary>
        protected List<EvalNode> parseOperands(ParseContext parseContext, string code, ref int pos, TokenType endToken)
        {
            Token token = null;
            List<EvalNode> list = new List<EvalNode>();
            do
            {
                list.Add(parseOperand(parseContext, code, ref pos));
                token = getNextNonSpacesToken(code, ref pos);
            } while (token.type == TokenType.Comma || token.type == TokenType.Semicolon);
            return list;
        }

        /// <summary>
        /// Same as parseOperands but with whitespace as the separator, as in POINT(x y). Tokens are
        /// read without skipping spaces, so the spaces themselves act as separators.
        /// </summary>
        protected List<EvalNode> parseOperandsSpaceDelimited(ParseContext parseContext, string code, ref int pos, TokenType endToken)
        {
            Token token = null;
            List<EvalNode> list = new List<EvalNode>();
            do
            {
                list.Add(parseOperand(parseContext, code, ref pos));
                token = getNextToken(code, ref pos);
            } while (token.type == TokenType.Spaces || token.type == TokenType.Semicolon);
            return list;
        }

        /// <summary>
        /// Reads one condition: an optional not, then the left operand. Unless the text ends, a )
        /// follows, or and/or comes next, it then reads an operator and its right operand.
        /// </summary>
        protected EvalNode parseCondition(ParseContext parseContext, string code, ref int pos)
        {
            bool not = false;
            if (peekNextNonSpacesTokenGreedy(code, pos, TokenType.LetterOrDigit).s == "not")
            {
                not = true;
                getNextNonSpacesTokenGreedy(code, ref pos, TokenType.LetterOrDigit);
            }

            EvalNode resultNode = null;
            EvalNode conditionNode = null;

            // first operand
            resultNode = parseOperand(parseContext, code, ref pos);

            if (resultNode == null)
                return null;

            //if last operand return operand
            Token nextToken = peekNextNonSpacesTokenGreedy(code, pos, TokenType.LetterOrDigit);
            // A bare operand, such as Active in Active and Price gt 1, is returned as it is and
            // tested for truth when evaluated.
            if (nextToken.type == TokenType.EndOfString || nextToken.type == TokenType.ClosingBracket || nextToken.s == "and" || nextToken.s == "or")
            {
                if (!not) return resultNode;
                return new OperatorNotNode(resultNode);
            }

            // read operator until next operand
            Token nt = getNextNonSpacesTokenGreedy(code, ref pos, TokenType.LetterOrDigit);
            switch (nt.type)
            {
                // any is the only keyword accepted after a slash; any other word there is an
                // error.
                case TokenType.Slash:
                    nt = getNextNonSpacesTokenGreedy(code, ref pos, TokenType.LetterOrDigit);
                    if (nt.s == "any")
                        conditionNode = new OperatorAnyNode();
                    else
                    {
                        setLastError(nt.s + " not supported", code, pos);
                        return null;
                    }
                    break;
                // x !type records a type name and returns at once, without reading a right
                // operand.
                case TokenType.ExclamationMark:
                    conditionNode = new OperatorCastNode();
                    if (peekNextNonSpacesToken(code, pos).type != TokenType.LetterOrDigit)
                    {
                        setLastError("letter or digit expected", code, pos);
                    }
                    string type = null;
                    if (!parseLetterOrDigitsWith(parseContext, code, ref pos, out type , TokenType.Underscore))
                        return null;
                    (conditionNode as Operator1Node).Operand1 = resultNode;
                    (conditionNode as OperatorCastNode).TypeName = type;
                    return conditionNode;
                case TokenType.LetterOrDigit:
                    switch (nt.s)
                    {
                        case "eq":
                            conditionNode = new OperatorEqualNode();
                            break;
                        case "like":
                            conditionNode = new OperatorLikeNode();
                            break;
                        // When as is followed by a word, that word is stored as a string literal
                        // and the method returns. Otherwise the right side is parsed below as an
                        // ordinary operand.
                        case "as":
                            conditionNode = new OperatorAsNode();
                            if (peekNextNonSpacesToken(code, pos).type == TokenType.LetterOrDigit)
                            {
                                if (!parseLetterOrDigitsWith(parseContext, code, ref pos, out string s , TokenType.Underscore))
                                    return null;
                                (conditionNode as Operator2Node).Operand1 = resultNode;
                                (conditionNode as Operator2Node).Operand2 = new LiteralOperandNode(s);
                                return conditionNode;
                            }
                            break;
                        case "ne":
                            conditionNode = new OperatorNotEqualNode();
                            break;
                        case "lt":
                        case "le":
                            conditionNode = new OperatorSmallerNode(nt.s == "le");
                            break;
                        case "gt":
                        case "ge":
                            conditionNode = new OperatorLargerNode(nt.s == "ge");
                            break;
                        default:
                            // Words other than the listed comparison keywords are reported as not
                            // supported.
                            setLastError(nt.s + " not supported", code, pos);
                            return null;
                    }
                    break;
            }
            (conditionNode as Operator2Node).Operand1 = resultNode;
            (conditionNode as Operator2Node).Operand2 = parseOperand(parseContext, code, ref pos);
            // A missing right operand fails the whole condition. With not, the finished operator
            // is wrapped in OperatorNotNode.
            if ((conditionNode as Operator2Node).Operand2 == null)
                return null;

            if (!not) return conditionNode;
            return new OperatorNotNode(conditionNode);
        }

        /// <summary>
        /// Reports every token type as a one-character token. Where whole words such as eq, any or
        /// not must be read, the parse methods use the Greedy reads with TokenType.LetterOrDigit.
        /// </summary>
        protected override bool isOneCharToken(TokenType type)
        {
            return true;
        }
        protected override TokenType getCharType(char c)
        {
            // Gives ! its own token type, so the cast syntax x !type can be recognized in
            // parseCondition.
            if (c == '!')
                return TokenType.ExclamationMark;
            return base.getCharType(c);
        }
        /// <summary>
        /// Joins conditions with and/or until endToken or the end of the text. and binds tighter
        /// than or, and both associate to the left, so a and b and c becomes And(And(a, b), c).
        /// </summary>
        protected EvalNode parseBlock(ParseContext parseContext, string code, ref int pos, TokenType endToken = TokenType.EndOfString)
        {
            Token token = null;
            EvalNode resultNode = null;
            OperatorOrNode orNode = null;
            do
            {
                EvalNode conditionNode = parseCondition(parseContext, code, ref pos);
                if (conditionNode == null) return null;

                // OR AND
                if (resultNode != null)
                {
                    // A pending node at this point is the and/or node created for the previous
                    // keyword, so it always has an empty right side waiting for this condition.
                    if (!(resultNode is Operator2Node))
                    {
                        setLastError("Should be Operation2Node", code, pos);
                        return null;
                    }
                    (resultNode as Operator2Node).Operand2 = conditionNode;
                    // Trace for a or b and c: after or, resultNode is Or(a), and b completes Or(a,
                    // b). The and then takes b back out of the or as And(b) and puts that node in
                    // the or's place. c completes And(b, c), which gives Or(a, And(b, c)). For a
                    // and b or c, the and is already complete when or wraps it, giving Or(And(a,
                    // b), c).
                    conditionNode = orNode ?? resultNode;
                }
                token = getNextNonSpacesTokenGreedy(code, ref pos, TokenType.LetterOrDigit);
                switch (token.type)
                {
                    case TokenType.LetterOrDigit:
                        switch (token.s)
                        {
                            case "and":
                                // and binds tighter than or: it takes the right operand of a pending or
                                orNode = conditionNode as OperatorOrNode;
                                resultNode = new OperatorAndNode(orNode != null ? orNode.Operand2 : conditionNode);
                                if (orNode != null) orNode.Operand2 = resultNode;
                                break;
                            case "or":
                                orNode = null;
                                resultNode = new OperatorOrNode(conditionNode);
                                break;
                        }
                        break;
                    // A closing bracket or the end of the text ends the chain, and the last
                    // completed top node becomes the result.
                    case TokenType.ClosingBracket:
                    case TokenType.EndOfString:
                        resultNode = conditionNode;
                        break;
                    default:
                        setLastError(token.type.ToString() + "not expected", code, pos);
                        return null;
                }
            } while (token.type != TokenType.EndOfString && token.type != endToken);
            return resultNode;
        }

        public virtual Expression Parse(string s)
        {
            // lastError is reset first so that an earlier failure does not leak into this result.
            lastError = "";
            int pos = 0;
            ParseContext parseContext = new ParseContext(pos);
            EvalNode node = parseBlock(parseContext, s, ref pos, TokenType.EndOfString);
            // A null tree throws an exception carrying the collected error message instead of
            // returning null.
            if (node == null)
                throw new Exception("Error parse expression: " + lastError);
            Expression expression = new Expression(node);
            // Copies the parser's current handlers, so they are raised during every later
            // evaluation of this Expression.
            expression.PropertyNotFound += PropertyNotFound;
            expression.PropertyFound += PropertyFound;
            expression.MethodNotFound += MethodNotFound;
            expression.MethodFound += MethodFound;
            return expression;
        }

        /// <summary>
        /// Switches ThrowException off on this parser and leaves it off. Success means Parse
        /// neither threw nor left text in lastError; the parsed Expression is discarded.
        /// </summary>
        public bool TryParse(string s, out string error) {
            this.ThrowException = false;
            try {
                Parse(s);
            } catch (Exception e) {
                error = e.Message;
                return false;
            }
            error = this.lastError;
            return string.IsNullOrEmpty(error);
        }
        /// <summary>
        /// Parse errors are returned the same way as in TryParse; only after a clean parse is the
        /// expression evaluated against the model.
        /// </summary>
        public bool Validate(object model, string s, out string error) {
            this.ThrowException = false;
            Expression expression;
            try {
                expression = Parse(s);
            } catch (Exception e) {
                error = e.Message;
                return false;
            }
            error = this.lastError;
            if (!string.IsNullOrEmpty(error))
                return false;
            return Validate(model, expression, out error);
        }

        /// <summary>
        /// Checks that every property the expression touches can be resolved on the model, by
        /// evaluating the expression once with extra handlers attached.
        /// </summary>
        public bool Validate(object model, Expression expression, out string error) {
            string propertyError = null;
            // Handlers subscribed before this one run first and may set args.Found to mark a name
            // as resolved. Each unresolved name overwrites the message, so the error names the
            // last missing property.
            PropertyNotFoundHandler notFound = (object sender, string propertyName, ODataExpressionParser.PropertyArgs args) =>
            {
                if (!args.Found)
                    propertyError = Texts.Format("Feld nicht gefunden: {0}", propertyName);
            };
            // An empty collection would make any give false and all give true without evaluating
            // their inner conditions, so properties inside them would never be checked. Such a
            // value is therefore replaced by a one-element collection for this evaluation.
            PropertyHandler found = (object sender, string propertyName, PropertyArgs args) =>
            {
                if (args.Value is IEnumerable && !(args.Value is string)) {
                    int c = 0;
                    foreach (var o in (args.Value as IEnumerable)) c++;
                    if (c == 0) {
                        Type type = args.Value.GetType();
                        // The element type is the array's element type or the first generic
                        // argument, so List<Order> gives Order. Non-generic collections are left
                        // unchanged.
                        Type itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments().FirstOrDefault();
                        if (itemType == null) return;
                        // a copy with one default element, so the model stays unchanged
                        Array items = Array.CreateInstance(itemType, 1);
                        // The single element is a new instance when the type has a public
                        // parameterless constructor; otherwise it keeps its default, which is null
                        // for reference types.
                        if (itemType.GetConstructor(Type.EmptyTypes) != null) items.SetValue(Activator.CreateInstance(itemType), 0);
                        // Arrays are used directly. Other collection types are constructed from
                        // the array, which needs a constructor that takes one collection argument,
                        // as List<T> has.
                        args.Value = type.IsArray ? items : Activator.CreateInstance(type, new object[] { items });
                    }
                }
            };
            expression.PropertyNotFound += notFound;
            expression.PropertyFound += found;
            // The finally block detaches the temporary handlers even when evaluation throws, so
            // the Expression keeps only its own handlers. Such exceptions, for example a missing
            // method, still reach the caller.
            try {
                expression.Evaluate(model);
            } finally {
                expression.PropertyNotFound -= notFound;
                expression.PropertyFound -= found;
            }
            error = propertyError;
            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Throwing variant: returns true, or throws an exception carrying the error message.
        /// </summary>
        public bool Validate(object model, Expression expression) {
            string error = null;
            bool result = Validate(model, expression, out error);
            if(!result)
                throw new Exception(error);
            return result;
        }
    }

}
