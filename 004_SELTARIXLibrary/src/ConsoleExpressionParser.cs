/*
 * Turns a console command line into a Command: a lowercased name, positional operand nodes and
 * dash-prefixed switches. Command.Invoke then calls the matching method on a target object by
 * reflection, and Command.Usage builds a help line from the same mapping. An operand is a literal,
 * a quoted string or a bracketed block. A block is parsed into a tree of EvalNode operators
 * (comparison, collection, regex, null-coalescing, conditional and logical). The tree evaluates
 * against a model object passed down in EvalArgs, which also carries the PropertyFound and
 * PropertyNotFound callbacks. Numbers are unified to long on the way, so int literals compare
 * equal to long, int and short values. Parse is the entry point and throws with the base parser's
 * lastError when parsing fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Linq.Expressions;
using System.Reflection;
using SELTARIX.Library.Attributes;
using System.Text.RegularExpressions;
using SELTARIX.Library.Tokens;
using System.ComponentModel;
using System.Globalization;
using SELTARIX.Locale;
using System.Xml.Serialization;

using Token = SELTARIX.Library.Tokens.Token;
using TokenType = SELTARIX.Library.Tokens.TokenType;
namespace SELTARIX.Library
{
    /// <summary>
    /// The token helpers (peek/get token, parseLetterOrDigits, parseString) and
    /// setLastError/lastError used below are not defined in this class and come from the base
    /// Parser.
    /// </summary>
    public class ConsoleExpressionParser : SELTARIX.Library.Tokens.Parser
    {
        #region Definitions
        /// <summary>
        /// Both delegates receive the property or method name and a PropertyArgs; a handler returns
        /// its result by setting args.Value, which EvalArgs hands back to the node.
        /// </summary>
        public delegate void PropertyHandler(object sender, string propertyName, PropertyArgs args);
        public delegate void PropertyNotFoundHandler(object sender, string propertyName, PropertyArgs args);

        /// <summary>
        /// Model is the model of the current evaluation, not the object the member was read from,
        /// so for a chained member it is not the parent's value. Value carries the result both in
        /// and out of the handlers.
        /// </summary>
        public class PropertyArgs
        {
            public object Model { get; internal set; }
            public object Value { get; set; }
            public bool Found { get; set; }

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
        /// Per-evaluation context: the current model plus the two callbacks. Collection operators
        /// create a derived instance for each element instead of mutating this one.
        /// </summary>
        public class EvalArgs
        {
            public event PropertyNotFoundHandler PropertyNotFound;
            public event PropertyHandler PropertyFound;

            public EvalArgs()
            {
            }

            public EvalArgs(object model)
            {
                Model = model;
            }

            /// <summary>
            /// Used by any, all and contains: the element becomes Model, and the handlers
            /// subscribed on the outer args are added here so callbacks still fire while evaluating
            /// inside a collection.
            /// </summary>
            public EvalArgs(EvalArgs other, object model)
            {
                Model = model;
                this.PropertyFound += other.PropertyFound;
                this.PropertyNotFound += other.PropertyNotFound;
            }

            public object Model { get; set; }

            /// <summary>
            /// Returns args.Value after all handlers have run. With no subscriber a fresh
            /// PropertyArgs(model) yields null, which becomes the member's value.
            /// </summary>
            public object OnPropertyNotFound(string propertyName, PropertyArgs args)
            {
                if (PropertyNotFound != null)
                    PropertyNotFound(this, propertyName, args);
                return args.Value;
            }

            /// <summary>
            /// Handlers may overwrite args.Value, so the value read by reflection (or supplied by
            /// PropertyNotFound) can be replaced before it reaches the node.
            /// </summary>
            public object OnPropertyFound(string propertyName, PropertyArgs args)
            {
                if (PropertyFound != null)
                    PropertyFound(this, propertyName, args);
                return args.Value;
            }
        }

        /// <summary>
        /// Base of the expression tree. Execute computes the node's value for the model in
        /// EvalArgs, and Nodes exposes its direct children for traversal.
        /// </summary>
        public abstract class EvalNode
        {
            public EvalNode()
            {
            }

            /// <summary>
            /// Depth-first pre-order list that skips null children. For And(Equal(a, b), c) it
            /// yields [And, Equal, a, b, c].
            /// </summary>
            public EvalNode[] AllNodes
            {
                get
                {
                    List<EvalNode> ret = new List<EvalNode>();
                    ret.Add(this);
                    foreach (EvalNode node in Nodes.Where(m => m != null))
                    {
                        // A child's own AllNodes starts with the child itself.
                        ret.AddRange(node.AllNodes);
                    }
                    return ret.ToArray();
                }
            }

            public abstract EvalNode[] Nodes { get; }

            public abstract object Execute(EvalArgs args);

            /// <summary>
            /// Widens short and int to long so numeric values from literals, properties and method
            /// results compare with Equals. Example: literal 3 (int) and a long property holding 3
            /// both become long 3. Other types such as byte, float or decimal pass through
            /// unchanged.
            /// </summary>
            public object unify(object value)
            {
                if (value != null && value.GetType() == typeof(short))
                    return Convert.ToInt64(value);
                else if (value != null && value.GetType() == typeof(int))
                    return Convert.ToInt64(value);
                return value;
            }
        }

        /// <summary>
        /// Operators carry no name. Expression.Matches tests for this type to decide whether the
        /// root already yields a boolean.
        /// </summary>
        public abstract class OperatorNode : OperandNode
        {
            public OperatorNode() : base(null)
            {   }
        }

        /// <summary>
        /// Nodes always has one slot. An unset operand shows up as null, which AllNodes skips.
        /// </summary>
        public abstract class Operator1Node : OperatorNode
        {
            public EvalNode Operand1 { get; set; }

            public override EvalNode[] Nodes
            {
                get 
                {
                    return new EvalNode[] { Operand1 }; 
                }
            }
        }

        /// <summary>
        /// Operand1 is usually set while parsing the left side; Operand2 is filled once the
        /// right-hand operand or the next condition has been parsed.
        /// </summary>
        public abstract class Operator2Node : Operator1Node
        {
            public EvalNode Operand2 { get; set; }

            public override EvalNode[] Nodes
            {
                get
                {
                    return new EvalNode[] { Operand1, Operand2 };
                }
            }
        }

        /// <summary>
        /// Used only by the conditional operator, which needs a third operand after the ':'.
        /// </summary>
        public abstract class Operator3Node : Operator2Node
        {
            public EvalNode Operand3 { get; set; }

            public override EvalNode[] Nodes
            {
                get
                {
                    return new EvalNode[] { Operand1, Operand2, Operand3 };
                }
            }
        }

        /// <summary>
        /// Project = Project = [criteria]
        /// </summary>
        public class OperatorEqualNode : Operator2Node
        {
            /// <summary>
            /// Both operands are always evaluated. When both are null the result is true; when only
            /// one is null it is false.
            /// </summary>
            public override object Execute(EvalArgs args)
            {
                object p1 = Operand1.Execute(args);
                object p2 = Operand2.Execute(args);
                if (p1 != null && p2 != null)
                    return p1.GetType().IsEnum?p1.ToString().Equals(p2):p1.Equals(p2);
                return p1 == p2;
            }

            public override string ToString()
            {
                return Operand1.ToString() + " == " + Operand2?.ToString();
            }
        }

        /// <summary>
        /// Project != Project != [criteria]
        /// </summary>
        public class OperatorNotEqualNode : Operator2Node
        {
            /// <summary>
            /// Unlike the equality node, there is no enum-to-name step, so an enum compared with
            /// its name as a string is always reported as not equal.
            /// </summary>
            public override object Execute(EvalArgs args)
            {
                object p1 = Operand1.Execute(args);
                object p2 = Operand2.Execute(args);
                if (p1 != null && p2 != null)
                    return !p1.Equals(p2);
                return !(p1 == p2);
            }

            public override string ToString()
            {
                return Operand1.ToString() + " != " + Operand2?.ToString();
            }
        }
        public class OperatorSmallerNode : Operator2Node
        {
            protected bool equal;

            /// <summary>
            /// When equal is true the node implements &lt;= with a tolerance.
            /// </summary>
            public OperatorSmallerNode(bool equal)
            {
                this.equal = equal;
            }

            public override object Execute(EvalArgs args)
            {
                object p1 = Operand1.Execute(args);
                object p2 = Operand2.Execute(args);
                if (p1 != null && p2 != null)
                    return (Convert.ToDouble(p1) < Convert.ToDouble(p2)) || (equal && (Math.Abs(Convert.ToDouble(p1) - Convert.ToDouble(p2)) < 0.01));
                return false;
            }

            public override string ToString()
            {
                return Operand1.ToString() + " <" + (equal ? "=" : "") + " " + Operand2?.ToString();
            }
        }
        public class OperatorLargerNode : Operator2Node
        {
            protected bool equal;

            public OperatorLargerNode(bool equal)
            {
                this.equal = equal;
            }

            /// <summary>
            /// Mirror of the smaller node: a null on either side gives false, values are converted
            /// to double, and the inclusive form accepts a difference below 0.01.
            /// </summary>
            public override object Execute(EvalArgs args)
            {
                object p1 = Operand1.Execute(args);
                object p2 = Operand2.Execute(args);
                if (p1 != null && p2 != null)
                    return (Convert.ToDouble(p1) > Convert.ToDouble(p2)) || (equal && (Math.Abs(Convert.ToDouble(p1) - Convert.ToDouble(p2)) < 0.01));
                return false;
            }

            public override string ToString()
            {
                return Operand1.ToString() + " >" + (equal ? "=" : "") + " " + Operand2?.ToString();
            }
        }

        /// <summary>
        /// Candidates any [Name]=="Me"
        /// </summary>
        public class OperatorAnyNode : Operator2Node
        {
            /// <summary>
            /// True as soon as Operand2 is truthy for one element. An empty collection or a
            /// non-enumerable left side gives false. A string counts as enumerable and is walked
            /// char by char.
            /// </summary>
            public override object Execute(EvalArgs args)
            {
                object p1 = Operand1.Execute(args);
                if (!(p1 is System.Collections.IEnumerable))
                    return false;
                foreach (object o in p1 as System.Collections.IEnumerable)
                {
                    // Each element becomes the model for Operand2, so member lookups inside the
                    // condition read from the element, not from the outer model.
                    if (Convert.ToBoolean(Operand2.Execute(new EvalArgs(args, o))))
                        return true;
                }
                return false;
            }

            public override string ToString()
            {
                return Operand1.ToString() + " any " + Operand2?.ToString();
            }
        }

        /// <summary>
        /// Users contains [user]
        /// </summary>
        public class OperatorContainsNode : Operator2Node
        {
            /// <summary>
            /// Operand2 is evaluated once, with the outer model, and compared with object.Equals
            /// against every element.
            /// </summary>
            public override object Execute(EvalArgs args)
            {
                object p1 = Operand1.Execute(args);
                if (!(p1 is System.Collections.IEnumerable))
                    return false;
                object p2 = Operand2.Execute(new EvalArgs(args, args.Model));
                foreach (object o in p1 as System.Collections.IEnumerable)
                {
                    // Elements are unified like the literal; a null element equals only null.
                    if (Equals(unify(o), p2))
                        return true;
                }
                return false;
            }

            public override string ToString()
            {
                return Operand1.ToString() + " contains " + Operand2?.ToString();
            }
        }

        /// <summary>
        /// Model.Property!="Value"?"Value"
        /// [Name]?"Me"
        /// </summary>
        public class OperatorNotNullPropertyNode : Operator2Node
        {
            public OperatorNotNullPropertyNode()
            {
            }

            /// <summary>
            /// Both operands are evaluated even when the left one is non-null, so any side effects
            /// on the right happen anyway.
            /// </summary>
            public override object Execute(EvalArgs args)
            {
                object p1 = Operand1.Execute(args);
                object p2 = Operand2.Execute(args);
                if (p1 == null)
                    p1 = p2;
                return p1;
            }

            public override string ToString()
            {
                return Operand1.ToString() + " ?? " + Operand2.ToString();
            }
        }

        /// <summary>
        /// Model.Property=="Value"?"Value" : "else"
        /// </summary>
        public class OperatorConditionalPropertyNode : Operator3Node
        {
            public OperatorConditionalPropertyNode()
            {
            }

            /// <summary>
            /// All three operands are evaluated before the choice is made. Convert.ToBoolean treats
            /// null as false, takes "true"/"false" strings, and throws FormatException on other
            /// strings.
            /// </summary>
            public override object Execute(EvalArgs args)
            {
                object p1 = Operand1.Execute(args);
                object p2 = Operand2.Execute(args);
                object p3 = Operand3.Execute(args);
                if (!Convert.ToBoolean(p1))
                    return p3;
                return p2;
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
                Operand1 = operand1;
            }

            /// <summary>
            /// Truthiness used for bare values: a bool is returned as is, a long is true only when
            /// greater than 0 (so 0 and -1 are false), and anything else is true when non-null.
            /// Only long is checked because unify has already widened int and short.
            /// </summary>
            public override object Execute(EvalArgs args)
            {
                object v = Operand1.Execute(args);
                if (v is bool)
                    return Convert.ToBoolean(v);
                else if (v is long)
                    return Convert.ToInt64(v) > 0;
                return v != null;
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
                Operand1 = operand1;
            }

            /// <summary>
            /// Exact negation of the not-null node's truthiness: a bool is inverted, a long &lt;= 0
            /// is true, and any other value is true only when null.
            /// </summary>
            public override object Execute(EvalArgs args)
            {
                object v = Operand1.Execute(args);
                if (v is bool)
                    return !Convert.ToBoolean(v);
                else if (v is long)
                    return Convert.ToInt64(v) <= 0;
                return v == null;
            }

            public override string ToString()
            {
                return "!" + Operand1.ToString();
            }
        }


        /// <summary>
        /// Candidates all [Name]=="Me"
        /// </summary>
        public class OperatorAllNode : Operator2Node
        {
            /// <summary>
            /// Stops at the first element for which the condition is false. An empty collection
            /// gives true, and a non-enumerable left side gives false.
            /// </summary>
            public override object Execute(EvalArgs args)
            {
                object p1 = Operand1.Execute(args);
                if (!(p1 is System.Collections.IEnumerable))
                    return false;
                foreach (object o in p1 as System.Collections.IEnumerable)
                {
                    if (!Convert.ToBoolean(Operand2.Execute(new EvalArgs(args, o))))
                        return false;
                }
                return true;
            }

            public override string ToString()
            {
                return Operand1.ToString() + " all " + Operand2?.ToString();
            }
        }

        /// <summary>
        /// Models.Name ~~ "pattern"
        /// </summary>
        public class OperatorLikeNode : Operator2Node
        {
            /// <summary>
            /// Cached per node instance, so repeated evaluation with the same pattern compiles the
            /// Regex once.
            /// </summary>
            Regex regex;

            /// <summary>
            /// The pattern is unanchored, so it matches anywhere in the text. Example: "ab" matches
            /// "xaby".
            /// </summary>
            public override object Execute(EvalArgs args)
            {
                // The regex is built from the pattern and reused until the pattern text changes.
                string pattern = Convert.ToString(Operand2.Execute(args));
                if (regex == null || regex.ToString() != pattern)
                    regex = new Regex(pattern);
                // Convert.ToString turns a null left value into an empty string, so null is
                // matched as "".
                return regex.IsMatch(Convert.ToString(Operand1.Execute(args)));
            }

            public override string ToString()
            {
                return Operand1.ToString() + " ~~ " + Operand2?.ToString();
            }
        }

        /// <summary>
        /// [criteria1] && [criteria2]
        /// </summary>
        public class OperatorAndNode : Operator2Node
        {
            public OperatorAndNode(EvalNode operation)
            {
                Operand1 = operation;
            }

            /// <summary>
            /// Both sides are always evaluated (no short-circuit), so a failing right side throws
            /// even when the left side is false. A null result counts as false.
            /// </summary>
            public override object Execute(EvalArgs args)
            {
                bool p1 = Convert.ToBoolean(Operand1.Execute(args));
                bool p2 = Convert.ToBoolean(Operand2.Execute(args));
                return p1 && p2;
            }

            public override string ToString()
            {
                return Operand1.ToString() + " && " + Operand2?.ToString();
            }
        }

        /// <summary>
        /// [criteria1] || [criteria2]
        /// </summary>
        public class OperatorOrNode : Operator2Node
        {
            public OperatorOrNode(EvalNode operation)
            {
                Operand1 = operation;
            }

            /// <summary>
            /// Both sides are always evaluated here as well, so the right side runs even when the
            /// left side is already true.
            /// </summary>
            public override object Execute(EvalArgs args)
            {
                bool p1 = Convert.ToBoolean(Operand1.Execute(args));
                bool p2 = Convert.ToBoolean(Operand2.Execute(args));
                return p1 || p2;
            }

            public override string ToString()
            {
                return Operand1.ToString() + " || " + Operand2?.ToString();
            }
        }

        /// <summary>
        /// Name is set for property and method nodes. Literals, blocks and operators pass null.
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
        /// [criteria1]
        /// </summary>
        public class OperandBlockNode : OperandNode
        {
            protected EvalNode node;

            public OperandBlockNode(EvalNode node) : base(null)
            {
                this.node = node;
            }

            /// <summary>
            /// Brackets only group during parsing. Evaluation simply forwards to the inner node
            /// with the same args.
            /// </summary>
            public override object Execute(EvalArgs args)
            {
                return node.Execute(args);
            }

            public override string ToString()
            {
                return "(" + node.ToString() + ")";
            }

            public override EvalNode[] Nodes
            {
                get
                {
                    return new EvalNode[] { node };
                }
            }
        }

        /// <summary>
        /// Property
        /// </summary>
        public class PropertyOperandNode : OperandNode
        {
            protected OperandNode parent;
            protected object value;

            public object Value { get { return value; } set { this.value = value; } }

            public OperandNode Parent
            {
                get { return parent; }
            }

            public PropertyOperandNode(string name) : base(name)
            {   }

            public PropertyOperandNode(OperandNode parent, string name) : base(name)
            {
                this.parent = parent;
            }

            /// <summary>
            /// The target is the parent's value for a chained member, otherwise the current model.
            /// A null target short-circuits to null without raising any callback.
            /// </summary>
            public override object Execute(EvalArgs args)
            {
                object target = null;
                if (parent != null)
                    target = parent.Execute(args);
                else
                    target = args.Model;
                if (target == null)
                    return null;
                // Reflection lookup of a public property by exact case-sensitive name on the
                // runtime type.
                PropertyInfo pi = target.GetType().GetProperty(name);
                if (pi == null)
                    return unify(args.OnPropertyFound(name, new PropertyArgs(args.Model, args.OnPropertyNotFound(name, new PropertyArgs(args.Model)))));
                return unify(args.OnPropertyFound(name, new PropertyArgs(args.Model, pi.GetValue(target, null))));
            }

            /// <summary>
            /// When Value is set it is printed in place of the name, with strings quoted and
            /// doubles in en-US format. Execute reads the live property regardless of Value.
            /// </summary>
            public override string ToString()
            {
                StringBuilder result = new StringBuilder();
                if (parent != null)
                    result.Append(parent?.ToString() + ".");
                if (this.value != null)
                {
                    if (this.value is string)
                        result.Append("\"" + value.ToString() + "\"");
                    else if (this.value is double)
                        result.Append(((double)value).ToString(new CultureInfo("en-US")));
                    else
                        result.Append(this.value.ToString());
                }
                else
                    result.Append(name);
                return result.ToString();
            }

            public override EvalNode[] Nodes
            {
                get
                {
                    // A parent is not listed as a child, so AllNodes and Expression.HasProperty do
                    // not reach nodes in a member's parent chain.
                    return new EvalNode[0];
                }
            }
        }

        /// <summary>
        /// .Method, .DataSet, .DataSet(), .DataSet("Argument")
        /// </summary>
        public class MethodOperandNode : OperandNode
        {
            OperandNode parent;
            EvalNode[] pars;

            public OperandNode Parent
            {
                get { return parent; }
            }
            public MethodOperandNode(string name) : base(name)
            {}
            public MethodOperandNode(OperandNode parent, string name) : base(name)
            {
                this.parent = parent;
            }

            public MethodOperandNode(OperandNode parent, string name, params EvalNode[] pars) : base(name)
            {
                this.parent = parent;
                this.pars = pars;
            }

            /// <summary>
            /// The target is resolved exactly as for properties: the parent's value when chained,
            /// otherwise the model, and null short-circuits to null.
            /// </summary>
            public override object Execute(EvalArgs args)
            {
                object target = null;
                if (parent != null)
                    target = parent.Execute(args);
                else
                    target = args.Model;
                if (target == null)
                    return null;
                // Overloads are told apart by the number of arguments. The name needs an exact
                // case match, unlike command lookup.
                MethodInfo mi = target.GetType().GetMethods().FirstOrDefault(m => m.Name == name && m.GetParameters().Length == Nodes.Length);
                // A method name with no overload of matching arity is handled like a missing
                // property: PropertyNotFound first, then PropertyFound.
                if (mi == null)
                    return unify(args.OnPropertyFound(name, new PropertyArgs(args.Model, args.OnPropertyNotFound(name, new PropertyArgs(args.Model)))));
                // Without arguments the method is called with a null argument array, which
                // reflection accepts for parameterless methods.
                if (pars == null || !pars.Any())
                    return unify(args.OnPropertyFound(name, new PropertyArgs(args.Model, mi.Invoke(target, null))));

                // Arguments are evaluated with the outer args and unified, so int arguments arrive
                // as long and are converted to the parameter's type when they differ.
                ParameterInfo[] infos = mi.GetParameters();
                // Arguments are evaluated with the outer args, unified, and converted with
                // Convert.ChangeType when the value is IConvertible and not already of the
                // parameter's type. Example: literal 3 becomes long 3, then int 3 for an int
                // parameter. An out-of-range value throws OverflowException.
                return unify(args.OnPropertyFound(name, new PropertyArgs(args.Model, mi.Invoke(target, pars.Select(m => unify(m.Execute(args))).Select((v, i) => v is IConvertible && i < infos.Length && !infos[i].ParameterType.IsInstanceOfType(v) ? Convert.ChangeType(v, infos[i].ParameterType) : v).ToArray()))));
            }

            /// <summary>
            /// Parentheses are always printed, so a parameterless call shows as Name().
            /// </summary>
            public override string ToString()
            {
                StringBuilder result = new StringBuilder();
                if (parent != null)
                    result.Append(parent?.ToString() + ".");
                result.Append(name);
                result.Append("(");
                if(pars != null)
                    result.Append(pars.ListStringCombine(m=>m.ToString(),", "));
                result.Append(")");
                return result.ToString();
            }

            public override EvalNode[] Nodes
            {
                get
                {
                    // Nodes is empty when no arguments were given.
                    return pars ?? new EvalNode[0];
                }
            }
        }

        public class LiteralOperandNode : OperandNode
        {
            private object value;
            public object Value { get { return value; } }
            public LiteralOperandNode(object value) : base(null)
            {
                this.value = value;
            }

            /// <summary>
            /// Returns the stored value widened by unify, so an int literal evaluates as long.
            /// </summary>
            public override object Execute(EvalArgs args)
            {
                return unify(value);
            }

            /// <summary>
            /// Doubles are formatted with en-US so the decimal point matches what parseOperand
            /// accepts. null prints as the keyword null, which parses back to a null literal.
            /// </summary>
            public override string ToString()
            {
                if (value == null)
                    return "null";
                if (value is double)
                    return ((double)value).ToString(new CultureInfo("en-US"));
                if (value is string)
                    return "\"" + value?.ToString() + "\"";
                return value.ToString();
            }

            public override EvalNode[] Nodes
            {
                get
                {
                    return new EvalNode[0];
                }
            }
        }

        /// <summary>
        /// Passes the start position to the base context.
        /// </summary>
        public class ParseContext : SELTARIX.Library.Tokens.ParseContext
        {
            public ParseContext(int pos) : base(pos)
            {}
            public ParseContext(ParseContext context,int pos) : base(pos)
            {
            }
}

        /// <summary>
        /// Wraps a root node for repeated evaluation. Subscribers to its events are attached to a
        /// fresh EvalArgs on each call.
        /// </summary>
        public class Expression
        {
            public event PropertyNotFoundHandler PropertyNotFound;
            public event PropertyHandler PropertyFound;

            private EvalNode node;

            public Expression(EvalNode node)
            {
                this.node = node;
            }

            public override string ToString()
            {
                return node.ToString();
            }

            /// <summary>
            /// A root that is not an operator (a bare property, method or literal) is wrapped in
            /// the not-null node. A bool root is then used as is, a long root is true when &gt; 0,
            /// and any other root is true when non-null.
            /// </summary>
            public bool Matches(object model)
            {
                EvalArgs args = new EvalArgs(model);
                args.PropertyNotFound += PropertyNotFound;
                args.PropertyFound += PropertyFound;
                if(!(node is OperatorNode))
                    return Convert.ToBoolean(new OperatorNotNullNode(node).Execute(args));
                return Convert.ToBoolean(node.Execute(args));
            }

            public bool HasProperty(string name)
            {
                // Checks by exact name over AllNodes. Properties reached only as a parent of a
                // chained member are not found.
                return AllNodes.Any(m => m is PropertyOperandNode && (m as PropertyOperandNode).Name == name);
            }

            public object Evaluate(object model)
            {
                EvalArgs args = new EvalArgs(model);
                args.PropertyNotFound += PropertyNotFound;
                args.PropertyFound += PropertyFound;
                // Returns the raw result without truthiness conversion, unlike Matches.
                return node.Execute(args);
            }

            public PropertyOperandNode GetProperty(string name)
            {
                // Single throws when no property, or more than one, carries the name, so callers
                // must know the name occurs exactly once.
                return AllNodes.Single(m => m is PropertyOperandNode && (m as PropertyOperandNode).Name == name) as PropertyOperandNode;
            }
            public MethodOperandNode GetMethod(string name)
            {
                // Throws like GetProperty when the count is not exactly one. Use GetMethods when a
                // name can occur several times.
                return AllNodes.Single(m => m is MethodOperandNode && (m as MethodOperandNode).Name == name) as MethodOperandNode;
            }
            public IEnumerable<MethodOperandNode> GetMethods(string name)
            {
                return AllNodes.Where(m => m is MethodOperandNode && (m as MethodOperandNode).Name == name).Cast<MethodOperandNode>();
            }

            /// <summary>
            /// Only the root's direct children. AllNodes gives the whole tree.
            /// </summary>
            public EvalNode[] Nodes
            {
                get
                {
                    return node.Nodes;
                }
            }

            public EvalNode[] AllNodes
            {
                get
                {
                    return node.AllNodes;
                }
            }
        }

        /// <summary>
        /// Help data for one command: per-parameter details taken from ParameterAttribute, and a
        /// one-line usage string.
        /// </summary>
        public class Usage
        {
            public class ParameterUsage
            {
                public string Name { get; set; }
                public string Title { get; set; }
                public string Description { get; set; }
                public Type Type { get; set; }
                public bool IsOptional { get; set; }
                public bool Named { get; set; }
            }
            public Command Command { get; internal set; }
            public List<ParameterUsage> Parameters { get; internal set; }
            public MethodInfo Method { get; internal set; }
            public string UsageInfo { get; internal set; }
            public string Description { get; internal set; }
            /// <summary>
            /// The keys of the mapping supply the parameter list; its EvalNode values are not used
            /// here.
            /// </summary>
            public Usage(Command command, MethodInfo method, Dictionary<ParameterInfo, EvalNode> parameters)
            {
                this.Command = command;
                Method = method;

                Parameters = new List<ParameterUsage>();
                var parameterAttributes = method.GetCustomAttributes(typeof(ParameterAttribute), true).Cast<ParameterAttribute>();
                foreach (ParameterInfo param in parameters.Select(m => m.Key).ToList())
                {
                    // Attributes are matched by exact parameter name. Two ParameterAttribute
                    // entries with the same Name make SingleOrDefault throw.
                    ParameterAttribute attrib = parameterAttributes.SingleOrDefault(m => m.Name == param.Name);
                    Parameters.Add(new ParameterUsage() { Name = param.Name, Title = attrib?.Title, Description = attrib?.Description, Type = param.ParameterType, IsOptional = param.IsOptional, Named = attrib?.Named == true });
                }

                StringBuilder usageInfo = new StringBuilder();
                // Example: a method Copy(string source, bool force = false) whose force attribute
                // has Named set gives "copy <source> [-force]". A bool optional shows no value
                // placeholder.
                usageInfo.Append(method.Name.ToLower());
                foreach (ParameterUsage paramUsage in Parameters)
                {
                    usageInfo.Append(" ");
                    if(paramUsage.IsOptional)
                    {
                        usageInfo.Append("[");
                        if (paramUsage.Named)
                            usageInfo.Append("-" + paramUsage.Name);
                        // Non-bool optionals get a value placeholder from the attribute Title, or
                        // a localized default text when no Title is set.
                        if (paramUsage.Type != typeof(bool))
                        {
                            usageInfo.Append(" ");
                            usageInfo.Append("<" + (paramUsage.Title??Texts._("wert")) + ">");
                        }
                        usageInfo.Append("]");
                    }
                    else
                    {
                        // A required parameter shows its Title, or its lowercased name when no
                        // Title is set.
                        usageInfo.Append("<" + (paramUsage.Title ?? paramUsage.Name.ToLower()) + ">");
                    }
                }

                UsageInfo = usageInfo.ToString();
                Description = getDescription(Method);
            }

            /// <summary>
            /// Returns the Description of the first ParameterAttribute whose Name equals the
            /// parameter's name, or null when none matches.
            /// </summary>
            private string getDescription(MethodInfo method, ParameterInfo parameter)
            {
                var descrAttribs = method.GetCustomAttributes(typeof(ParameterAttribute), true).Cast<ParameterAttribute>();
                if (descrAttribs.Any(m => m.Name == parameter.Name))
                    return descrAttribs.First(m => m.Name == parameter.Name).Description;
                return null;
            }
            /// <summary>
            /// Takes the first DescriptionAttribute found, including inherited ones, or null when
            /// none is present.
            /// </summary>
            private string getDescription(MethodInfo method)
            {
                var attribs = method.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), true);
                if (attribs.Any())
                    return (attribs.First() as System.ComponentModel.DescriptionAttribute).Description;
                return null;
            }
        }

        /// <summary>
        /// Parsed command line: Parameters keeps positional operands in order, and Optionals maps
        /// lowercased switch names to their values.
        /// </summary>
        public class Command
        {
            public List<EvalNode> Parameters { get; internal set; }
            public Dictionary<string, EvalNode> Optionals { get; internal set; }
            public string Name { get; internal set; }

            public Command()
            {
                Parameters = new List<EvalNode>();
                Optionals = new Dictionary<string, EvalNode>();
            }

            /// <summary>
            /// Sets only Name. Parameters and Optionals stay null with this constructor.
            /// </summary>
            public Command(MethodInfo method)
            {
                this.Name = method.Name;
            }

            /// <summary>
            /// Example: name "copy", parameter "a" and switch force stored as literal true print as
            /// copy "a" -force True. The bool is formatted by ToString.
            /// </summary>
            public override string ToString()
            {
                StringBuilder result = new StringBuilder();
                result.Append(Name);
                foreach (EvalNode node in Parameters)
                {
                    result.Append(" ");
                    result.Append(node.ToString());
                }
                foreach(var opt in Optionals)
                {
                    result.Append(" ");
                    result.Append("-" + opt.Key);
                    if(opt.Value!=null)
                        result.Append(" " + opt.Value.ToString());
                }
                return result.ToString();
            }

            /// <summary>
            /// The method is matched by case-insensitive name, and its AuthorizeCommandAttribute
            /// entries are read without inherited ones.
            /// </summary>
            public IEnumerable<AuthorizeCommandAttribute> Authorize(object instance)
            {
                // SingleOrDefault throws InvalidOperationException when several methods share the
                // name ignoring case, including overloads.
                MethodInfo method = instance.GetType().GetMethods().SingleOrDefault(m => m.Name.ToLower() == Name.ToLower());
                if (method == null)
                    throw new Exception(Texts.Format("Befehl nicht gefunden: {0}",Name));
                return method.GetCustomAttributes(typeof(AuthorizeCommandAttribute), false).Cast<AuthorizeCommandAttribute>();
            }

            /// <summary>
            /// Argument values are built in required-then-optional order. C# requires optional
            /// parameters to follow required ones, so this matches the method's parameter order.
            /// </summary>
            public object Invoke(object instance)
            {
                MethodInfo method = instance.GetType().GetMethods().SingleOrDefault(m => m.Name.ToLower() == Name.ToLower());
                if (method == null)
                    throw new Exception(Texts.Format("Befehl nicht gefunden: {0}",Name));
                List<object> parameters = new List<object>();
                int p = 0;
                // Parameters are evaluated with the target instance as model.
                EvalArgs eval = new EvalArgs(instance);
                // unify turns int literals into long, so each value is converted to its
                // parameter's type when they differ.
                Func<object, ParameterInfo, object> convert = (value, info) => value is IConvertible && !info.ParameterType.IsInstanceOfType(value) ? Convert.ChangeType(value, info.ParameterType) : value;
                // Required parameters consume positional operands from the left. Running out
                // throws with the missing parameter's name, and extra operands are left for the
                // optional parameters.
                foreach (ParameterInfo parameterInfo in method.GetParameters().Where(m => !m.IsOptional))
                {
                    if (p >= Parameters.Count)
                        throw new Exception(Texts.Format("Parameter fehlt: {0}",parameterInfo.Name));
                    parameters.Add(convert(Parameters[p].Execute(eval), parameterInfo));
                    p++;
                }
                // Each optional parameter takes, in this order: the next unused positional
                // operand, the switch with its lowercased name, or its declared default. Example:
                // for Foo(string a, int b = 1, bool c = false) and "foo x -c", a is "x", b is 1
                // and c is true.
                foreach (ParameterInfo parameterInfo in method.GetParameters().Where(m => m.IsOptional))
                {
                    if (p < Parameters.Count)
                        parameters.Add(convert(Parameters[p].Execute(eval), parameterInfo));
                    else if (Optionals.ContainsKey(parameterInfo.Name.ToLower()))
                        parameters.Add(convert(Optionals[parameterInfo.Name.ToLower()].Execute(eval), parameterInfo));
                    else
                        parameters.Add(parameterInfo.DefaultValue);
                }
                return method.Invoke(instance, parameters.ToArray());
            }


            /// <summary>
            /// Builds the same parameter mapping as Invoke without evaluating anything. Parameters
            /// with no value map to null.
            /// </summary>
            public Usage Usage(object instance)
            {
                var method = instance.GetType().GetMethods().SingleOrDefault(m => m.Name.ToLower() == Name.ToLower());
                if (method == null)
                    throw new Exception("Method not found: " + Name);
                Dictionary<ParameterInfo, EvalNode> parameters = new Dictionary<ParameterInfo, EvalNode>();
                int p = 0;
                EvalArgs eval = new EvalArgs(instance);

                // Unlike Invoke, missing required operands do not throw; they map to null.
                foreach (ParameterInfo parameterInfo in method.GetParameters().Where(m => !m.IsOptional))
                {
                    parameters.Add(parameterInfo, p >= Parameters.Count ? null : Parameters[p]);
                    p++;
                }
                foreach (ParameterInfo parameterInfo in method.GetParameters().Where(m => m.IsOptional))
                {
                    if (Parameters != null && p < Parameters.Count)
                        parameters.Add(parameterInfo, Parameters[p]);
                    else if (Optionals != null && Optionals.ContainsKey(parameterInfo.Name.ToLower()))
                        parameters.Add(parameterInfo, Optionals[parameterInfo.Name.ToLower()]);
                    else
                        parameters.Add(parameterInfo, null);
                }
                return new Usage(this, method, parameters);
            }
        }

        #endregion
        #region Parser

        /// <summary>
        /// Reads one operand: a bracketed block, a quoted string, or a word. A word becomes null,
        /// an int, a double, a bool or a string literal. No property or method nodes are produced
        /// here.
        /// </summary>
        protected ConsoleExpressionParser.EvalNode parseOperand(ParseContext parseContext, string code, ref int pos)
        {
            ConsoleExpressionParser.OperandNode operand = null;
            Token token;

            // "("
            if (peekNextNonSpacesToken(code, pos).type == TokenType.OpenBracket)
            {
                token = getNextNonSpacesToken(code, ref pos);
                ConsoleExpressionParser.EvalNode block = parseBlock(parseContext, code, ref pos, TokenType.ClosingBracket);
                if (block == null)
                    return null;
                // Every node type declared in this file derives from OperandNode, so the cast
                // keeps the parsed block.
                operand = new ConsoleExpressionParser.OperandBlockNode(block as OperandNode);
            }
            // "\""
            else if (peekNextNonSpacesToken(code, pos).type == TokenType.QuotationMarks)
            {
                token = getNextNonSpacesToken(code, ref pos);
                string s = null;
                if (!parseString(parseContext, code, ref pos, out s, true,true))
                    return null;
                operand = new ConsoleExpressionParser.LiteralOperandNode(s);
            }
            // word, literale, attributes, .,.(...), ...
            else
            {
                string s = null;
                if (!parseLetterOrDigitsWith(parseContext, code, ref pos, out s, new TokenType[]{TokenType.Minus}))
                    return null;
                // Only the exact lowercase word null becomes a null literal. "Null" stays a
                // string.
                if (s == "null")
                    return new LiteralOperandNode((object)null);
                int i = 0;
                bool b = false;
                double d = 0.0;
                // int.TryParse decides numbers, so a value beyond the int range, such as
                // 3000000000, fails here and ends up as a string literal.
                if (int.TryParse(s, out i))
                {
                    // A Point right after an integer starts a fraction. Example: "3", ".", "14"
                    // rebuild "3.14", which is parsed with en-US into the double 3.14.
                    if (peekNextNonSpacesToken(code, pos).type == TokenType.Point)
                    {
                        getNextToken(code, ref pos);
                        s += ".";
                        string s2 = null;
                        if (!parseLetterOrDigits(parseContext, code, ref pos, out s2))
                            return null;
                        s += s2;
                        if(double.TryParse(s, NumberStyles.Any, enUsCulture,out d))
                            operand = new ConsoleExpressionParser.LiteralOperandNode(d);
                        else
                            operand = new ConsoleExpressionParser.LiteralOperandNode(i);
                    }
                    else
                        operand = new ConsoleExpressionParser.LiteralOperandNode(i);
                }
                else if (bool.TryParse(s, out b))
                {
                    operand = new ConsoleExpressionParser.LiteralOperandNode(b);
                }
                else
                {
                    operand = new ConsoleExpressionParser.LiteralOperandNode(s);
                }
            }
            return operand;
        }

        /// <summary>
        /// Parses a comma-separated operand list. The token that ends the list is consumed without
        /// being checked.
        /// </summary>
        protected List<EvalNode> parseOperands(ParseContext parseContext, string code, ref int pos, TokenType endToken)
        {
            Token token = null;
            List<EvalNode> result = new List<EvalNode>();
            do
            {
                result.Add(parseOperand(parseContext, code, ref pos));
                token = getNextNonSpacesToken(code, ref pos);
            }
            while (token.type == TokenType.Comma);
            return result;
        }

        /// <summary>
        /// Parses one condition: an optional leading '!', a left operand, and an optional binary or
        /// ternary operator with its right side. The '!' negates the whole condition, not only the
        /// left operand.
        /// </summary>
        protected ConsoleExpressionParser.EvalNode parseCondition(ParseContext parseContext,string code, ref int pos)
        {
            bool not = false;
            Token token;
            ConsoleExpressionParser.EvalNode operation = null;
            if (peekNextNonSpacesToken(code, pos).type == TokenType.ExclamationMark)
            {
                not = true;
                getNextNonSpacesToken(code, ref pos);
            }
            ConsoleExpressionParser.EvalNode operand1 = null;
            ConsoleExpressionParser.EvalNode operand2 = null;

            operand1 = parseOperand(parseContext, code, ref pos);
            if (operand1 == null)
                return null;

            // EndOfLine
            Token tokenPeek = peekNextNonSpacesToken(code, pos);
            // A lone operand is returned when the condition ends here (end of text, ')' or the
            // start of && or ||), so a bare value can take part in a block.
            if (tokenPeek.type == TokenType.EndOfString || tokenPeek.type == TokenType.ClosingBracket || tokenPeek.type == TokenType.Ampersand || tokenPeek.type == TokenType.Score)
            {
                if(!not)
                    return operand1;
                return new ConsoleExpressionParser.OperatorNotNode(operand1);
            }

            string s = null;
            // Only peeks, so the word operators are consumed inside the matching case and other
            // operators go on to the token switch.
            peekLetterOrDigits(parseContext, code, pos, out s);
            switch (s)
            {
                // The right side is a single operand, so a condition on that side needs brackets.
                case "contains":
                    parseLetterOrDigits(parseContext, code, ref pos, out s);
                    operation = new ConsoleExpressionParser.OperatorContainsNode();
                    (operation as ConsoleExpressionParser.OperatorContainsNode).Operand1 = operand1;
                    break;
                case "any":
                case "all":
                    parseLetterOrDigits(parseContext, code, ref pos, out s);
                    switch (s)
                    {
                        case "any":
                            operation = new ConsoleExpressionParser.OperatorAnyNode();
                            break;
                        case "all":
                            operation = new ConsoleExpressionParser.OperatorAllNode();
                            break;
                    }
                    (operation as ConsoleExpressionParser.Operator2Node).Operand1 = operand1;
                    break;
                default:
                    // Operators are read as single tokens here. ==, ??, ~~ and != are each two
                    // tokens, and a lone ? starts the ternary form.
                    token = getNextNonSpacesToken(code, ref pos);
                    switch (token.type)
                    {
                        case TokenType.Equal:
                        case TokenType.Question:
                        case TokenType.ExclamationMark:
                        case TokenType.Tilde:
                            // check for conditional property operator
                            if (token.type == TokenType.Question && peekNextNonSpacesToken(code, pos).type != TokenType.Question)
                            {
                                // conditional property operation
                                operation = new ConsoleExpressionParser.OperatorConditionalPropertyNode();
                            }
                            else
                            {
                                TokenType type = token.type;
                                token = getNextNonSpacesToken(code, ref pos);
                                // ! followed by = yields !=. Any other mismatched pair, such as
                                // =!, is an error with the first token's type.
                                if (type == TokenType.ExclamationMark && token.type == TokenType.Equal)
                                {
                                    operation = new ConsoleExpressionParser.OperatorNotEqualNode();
                                }
                                else if (token.type != type)
                                {
                                    setLastError(type, code, pos);
                                    return null;
                                }
                                else
                                {
                                    // A doubled ! reaches the default case and is rejected as not
                                    // supported.
                                    switch (type)
                                    {
                                        case TokenType.Equal:
                                            operation = new ConsoleExpressionParser.OperatorEqualNode();
                                            break;
                                        case TokenType.Question:
                                            operation = new ConsoleExpressionParser.OperatorNotNullPropertyNode();
                                            break;
                                        case TokenType.Tilde:
                                            operation = new ConsoleExpressionParser.OperatorLikeNode();
                                            break;
                                        default:
                                            setLastError(token.s + " not supported", code, pos);
                                            return null;
                                    }
                                }
                            }
                            (operation as ConsoleExpressionParser.Operator2Node).Operand1 = operand1;
                            break;
                        case TokenType.Smaller:
                        case TokenType.Larger:
                            {
                                // Only an Equal token directly after < or > counts, so "< ="
                                // leaves the '=' for the right operand.
                                bool equal = peekNextToken(code, pos).type == TokenType.Equal;
                                if (equal)
                                    getNextToken(code, ref pos);
                                switch (token.type)
                                {
                                    case TokenType.Smaller:
                                        operation = new ConsoleExpressionParser.OperatorSmallerNode(equal);
                                        break;
                                    case TokenType.Larger:
                                        operation = new ConsoleExpressionParser.OperatorLargerNode(equal);
                                        break;
                                }
                                (operation as ConsoleExpressionParser.Operator2Node).Operand1 = operand1;
                            }
                            break;
                        default:
                            setLastError(token.s + " not supported", code, pos);
                            return null;
                    }
                    break;
            }
            (operation as ConsoleExpressionParser.Operator2Node).Operand2 = parseOperand(parseContext, code, ref pos);
            if ((operation as ConsoleExpressionParser.Operator2Node).Operand2 == null)
                return null;
            // The ternary form needs ': else' after the true branch. Example: flag ? "a" : "b"
            // fills Operand2 with "a" and Operand3 with "b".
            if (operation is ConsoleExpressionParser.Operator3Node)
            {
                token = getNextNonSpacesToken(code, ref pos);
                if (token.type != TokenType.Colon)
                {
                    setLastError("':' expected", code, pos);
                    return null;
                }
                (operation as ConsoleExpressionParser.Operator3Node).Operand3 = parseOperand(parseContext, code, ref pos);
                if ((operation as ConsoleExpressionParser.Operator3Node).Operand3 == null)
                    return null;
            }

            if (!not)
                return operation;
            return new ConsoleExpressionParser.OperatorNotNode(operation);
        }

        /// <summary>
        /// Returns true for every token type. The parsers here read two-character operators such as
        /// == and &amp;&amp; as two successive tokens.
        /// </summary>
        protected override bool isOneCharToken(Tokens.TokenType type)
        {
            return true;
        }

        /// <summary>
        /// Maps '!' to ExclamationMark and defers to the base for all other characters.
        /// </summary>
        protected override TokenType getCharType(char c)
        {
            if (c == '!')
                return TokenType.ExclamationMark;
            return base.getCharType(c);
        }


        /// <summary>
        /// Chains conditions with &amp;&amp; and || from left to right, with equal precedence.
        /// Example: a &amp;&amp; b || c builds Or(And(a, b), c), and a || b &amp;&amp; c builds
        /// And(Or(a, b), c).
        /// </summary>
        protected ConsoleExpressionParser.EvalNode parseBlock(ParseContext parseContext, string code, ref int pos,TokenType endToken=TokenType.EndOfString)
        {
            Token token = null;
            ConsoleExpressionParser.EvalNode result = null;
            do
            {
                ConsoleExpressionParser.EvalNode operand = parseCondition(parseContext, code, ref pos);
                if (operand == null)
                    return null;
                // The pending And or Or from the previous round takes this condition as its right
                // operand, and the combined node becomes the new left side.
                if (result != null)
                {
                    if (!(result is ConsoleExpressionParser.Operator2Node))
                    {
                        setLastError("Should be Operation2Node", code, pos);
                        return null;
                    }
                    (result as ConsoleExpressionParser.Operator2Node).Operand2 = operand;
                    operand = result;
                }
                // This consumes the separator, or the closing token, so a bracketed block leaves
                // pos after its ')'.
                token = getNextNonSpacesToken(code, ref pos);
                switch (token.type)
                {
                    case TokenType.Ampersand:
                        {
                            // Two Ampersands need to follow
                            token = getNextNonSpacesToken(code, ref pos);
                            if (token.type != TokenType.Ampersand)
                            {
                                setLastError(TokenType.Ampersand, code, pos);
                                return null;
                            }
                            // The left side is stored now. Its right side arrives with the next
                            // condition on the following loop round.
                            result = new ConsoleExpressionParser.OperatorAndNode(operand);
                        }
                        break;
                    case TokenType.Score:
                        {
                            // Two Scores need to follow
                            token = getNextNonSpacesToken(code, ref pos);
                            if (token.type != TokenType.Score)
                            {
                                setLastError(TokenType.Score, code, pos);
                                return null;
                            }
                            result = new ConsoleExpressionParser.OperatorOrNode(operand);
                        }
                        break;
                    // ')' and end of text both finish the current chain, but the loop stops only
                    // at end of text or at endToken.
                    case TokenType.ClosingBracket:
                    case TokenType.EndOfString:
                        result = operand;
                        break;
                    default:
                        setLastError(token.type.ToString() + "not expected", code, pos);
                        return null;
                }
            }
            while (token.type != TokenType.EndOfString && token.type!=endToken);
            // Null is returned after any error, with the message already stored through
            // setLastError.
            return result;
        }

        public event ConsoleExpressionParser.PropertyNotFoundHandler PropertyNotFound;
        public event ConsoleExpressionParser.PropertyHandler PropertyFound;

        /// <summary>
        /// Called after the leading '-' has been consumed. It reads the switch name and its
        /// optional value.
        /// </summary>
        protected bool parseSwitch(ParseContext parseContext, Command command, string code, ref int pos)
        {
            string name = null;
            parseLetterOrDigits(parseContext, code, ref pos, out name);
            if (string.IsNullOrEmpty(name))
            {
                setLastError("empty command found", code, pos);
                return false;
            }

            // A switch with no value (followed by another switch or the end) is stored as the
            // literal true, which Invoke then passes to a bool parameter.
            Token token = peekNextNonSpacesToken(code, pos);
            if (!(token.type == TokenType.Minus || token.type == TokenType.EndOfLine || token.type == TokenType.EndOfString))
            {
                ConsoleExpressionParser.EvalNode sw = parseOperand(parseContext, code, ref pos);
                if (sw == null)
                {
                    setLastError("error parse switch: " + lastError, code, pos);
                    return false;
                }
                // Names are lowercased to match Invoke's lookup by lowercased parameter name.
                // Repeating a switch makes Dictionary.Add throw ArgumentException.
                command.Optionals.Add(name.ToLower(), sw);
            }
            else
                command.Optionals.Add(name.ToLower(), new ConsoleExpressionParser.LiteralOperandNode(true));
            return true;
        }

        /// <summary>
        /// Reads the command word, then operands until end of text. A token starting with '-' is
        /// always taken as a switch, never as a positional operand.
        /// </summary>
        protected ConsoleExpressionParser.Command parseCommand(ParseContext parseContext,string code, ref int pos)
        {
            // command
            string cmd = null;
            parseLetterOrDigits(parseContext,code, ref pos, out cmd);
            if (string.IsNullOrEmpty(cmd))
            {
                setLastError("empty command found", code, pos);
                return null;
            }

            // operands
            Command command = new Command();
            // The name is lowercased for display. Method lookup in Command compares names ignoring
            // case anyway.
            command.Name = cmd.ToLower();
            while (peekNextNonSpacesToken(code, pos).type != TokenType.EndOfString)
            {
                if (peekNextNonSpacesToken(code, pos).type == TokenType.Minus)
                {
                    getNextNonSpacesToken(code, ref pos);
                    if(!parseSwitch(parseContext, command, code, ref pos))
                    {
                        return null;
                    }
                }
                else
                {
                    // A failed operand reports the inner lastError prefixed with context, and the
                    // whole command is discarded.
                    ConsoleExpressionParser.EvalNode parameter = parseOperand(parseContext, code, ref pos);
                    if (parameter == null)
                    {
                        setLastError("error parse parameters: " + lastError, code, pos);
                        return null;
                    }
                    command.Parameters.Add(parameter);
                }
            }
            return command;
        }
        #endregion

        /// <summary>
        /// Decimal literals are parsed with this culture, so '.' is the separator whatever the
        /// current culture is.
        /// </summary>
        protected CultureInfo enUsCulture = new CultureInfo("en-US");

        public ConsoleExpressionParser() : base()
        { }

        /// <summary>
        /// Parses a whole command line from position 0. Conditions appear only inside bracketed
        /// operands.
        /// </summary>
        public ConsoleExpressionParser.Command Parse(string code)
        {
            // Null or empty input returns null instead of throwing, so callers must check for
            // null.
            if (string.IsNullOrEmpty(code))
                return null;
            int pos = 0;
            ParseContext parseContext = new ParseContext(pos);
            ConsoleExpressionParser.Command ret = parseCommand(parseContext, code, ref pos);
            // Parse errors surface as an Exception carrying the parser's lastError text.
            if (ret == null)
                throw new Exception("Error parse expression: " + lastError);
            return ret;
        }
    }
}
