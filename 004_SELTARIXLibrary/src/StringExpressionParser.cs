/*
 * Turns an expression written as text into a tree of evaluation nodes, then evaluates that tree by
 * reflection against an object model. Parse calls parseBlock, which joins conditions from
 * parseCondition with && and ||; parseCondition reads its operands through parseOperand, and the
 * root node is wrapped in an Expression. During evaluation one EvalArgs travels down the tree.
 * Property and method nodes read members of its Model, the collection operators make a child
 * EvalArgs for each element, and unify widens short and int values to long so that comparisons see
 * one integer type. PropertyFound and PropertyNotFound handlers pass from the parser to each
 * Expression and from there to every EvalArgs, where they can replace looked-up values; Validate
 * uses them to report unknown fields.
 */
using System;
using System.Linq;
using System.Web;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Collections.Generic;
using SELTARIX.Locale;
using SELTARIX.Library.Tokens;

using Token = SELTARIX.Library.Tokens.Token;
using TokenType = SELTARIX.Library.Tokens.TokenType;
namespace SELTARIX.Library {

    //
    // StringExpressionParser
    //
    //
    public class StringExpressionParser: Parser {

        //
        // EvalArgs
        //
        //
        public class EvalArgs {

            //
            // PropertyNotFound
            //
            //
            public event PropertyNotFoundHandler PropertyNotFound;

            //
            // PropertyFound
            //
            //
            public event PropertyHandler PropertyFound;

            //
            // EvalArgs
            //
            //
            public EvalArgs() {
            }

            //
            // EvalArgs
            //
            //
            public EvalArgs(object model) {
                // No handlers are attached here; Expression.Matches and Evaluate add them after
                // construction.
                this.Model = model;
            }

            //
            // EvalArgs
            //
            //
            public EvalArgs(EvalArgs other, object model) {
                // Used for each element visited by any, all and where, and for the right side of
                // contains. The element becomes the model, and the same handlers keep receiving
                // lookups. Adding the other instance's events copies the handlers it holds now, so
                // handlers added to it later are not seen here.
                this.Model = model;
                this.PropertyFound += other.PropertyFound;
                this.PropertyNotFound += other.PropertyNotFound;
            }

            //
            // Model
            //
            //
            public object Model { get; set; }

            //
            // OnPropertyNotFound
            //
            //
            public object OnPropertyNotFound(string propertyName, PropertyArgs args) {
                // Handlers may set args.Value and Found. If no handler is attached, or none sets
                // Value, the Value passed in is returned, which is null on the not-found path, so
                // an unknown member evaluates to null.
                if (this.PropertyNotFound != null) this.PropertyNotFound(this, propertyName, args);
                return args.Value;
            }

            //
            // OnPropertyFound
            //
            //
            public object OnPropertyFound(string propertyName, PropertyArgs args) {
                // Runs for every resolved member and also after the not-found path, so a handler
                // here sees, and may replace, both real and substituted values. Validate relies on
                // this to swap out empty collections.
                if (this.PropertyFound != null) this.PropertyFound(this, propertyName, args);
                return args.Value;
            }
        }

        //
        // PropertyHandler
        //
        //
        public delegate void PropertyHandler(object sender, string propertyName, PropertyArgs args);

        //
        // PropertyNotFoundHandler
        //
        //
        public delegate void PropertyNotFoundHandler(object sender, string propertyName, PropertyArgs args);

        //
        // EvalNode
        //
        //
        public abstract class EvalNode {

            //
            // Nodes
            //
            //
            public abstract EvalNode[] Nodes { get; }

            //
            // AllNodes
            //
            //
            public EvalNode[] AllNodes {
                get {
                    // Pre-order: a node comes before its descendants, and siblings keep the order
                    // of Nodes, so for a == b the list is the == node, then a, then b.
                    List<EvalNode> nodes = new List<EvalNode>();
                    nodes.Add(this);
                    // Null children are skipped. A child's own AllNodes starts with the child itself.
                    foreach (EvalNode node in Nodes.Where(m => m != null)) {
                        nodes.AddRange(node.AllNodes);
                    }
                    return nodes.ToArray();
                }
            } 

            //
            // Execute
            //
            //
            public abstract object Execute(EvalArgs args);

            //
            // unify
            //
            //
            public object unify(object value) {
                // Only short and int are widened. For example, int 5 becomes long 5 so it equals
                // the literal 5, which is widened the same way. Byte, float, decimal, double and
                // all other types pass through unchanged, and null stays null.
                if (value != null && value.GetType() == typeof(short)) return Convert.ToInt64(value);
                else if (value != null && value.GetType() == typeof(int)) return Convert.ToInt64(value);
                else return value;
            }
        }
        /// <summary>
        /// Carries one member lookup to the handlers. Model is the model of the current EvalArgs,
        /// which inside any, all or where is the current element, not necessarily the object that
        /// owns the member. Value is the lookup result and a handler may replace it. Found is set
        /// only by handlers, and Validate reports a missing field only while it is false.
        /// </summary>
        public class PropertyArgs {
            public object Model { get; internal set; }
            public object Value { get; set; }
            public bool Found { get; set; }
            public PropertyArgs(object model) {
                this.Model = model;
            }
            public PropertyArgs(object model, object value) {
                this.Model = model;
                this.Value = value;
            }
        }

        //
        // OperatorNode
        //
        //
        public abstract class OperatorNode : OperandNode {

            //
            // OperatorNode
            //
            //
            public OperatorNode() : base(null) { }
        }

        //
        // Operator1Node
        //
        //
        public abstract class Operator1Node : OperatorNode {

            //
            // Operand1
            //
            //
            public EvalNode Operand1 {
                // Filled after construction by the parser. Nodes lists it even while it is null,
                // and AllNodes skips nulls.
                get;
                set;
            }

            //
            // Nodes
            //
            //
            public override EvalNode[] Nodes { get { return new EvalNode[] { Operand1 }; } }
        }

        //
        // Operator2Node
        //
        //
        public abstract class Operator2Node : Operator1Node {

            //
            // Operand2
            //
            //
            public EvalNode Operand2 {
                // For binary operators parseCondition sets Operand1 before reading the operator's
                // right side and Operand2 after it; && and || get Operand1 through their
                // constructor instead.
                get;
                set;
            }

            //
            // Nodes
            //
            //
            public override EvalNode[] Nodes { get { return new EvalNode[] { Operand1, Operand2 }; } }
        }

        //
        // Operator3Node
        //
        //
        public abstract class Operator3Node : Operator2Node {

            //
            // Operand3
            //
            //
            public EvalNode Operand3 {
                // Only the ?: node has a third operand; parseCondition fills it after reading ':'.
                get;
                set;
            }

            //
            // Nodes
            //
            //
            public override EvalNode[] Nodes { get { return new EvalNode[] { Operand1, Operand2, Operand3 }; } }
        }

        //
        // OperatorEqualNode
        //
        //
        public class OperatorEqualNode: Operator2Node {

            //
            // Execute
            //
            //
            public override object Execute(EvalArgs args) {
                // Both sides are always evaluated. When both are non-null, an enum on the left is
                // compared by its name with the right value, so Status == "Open" matches the enum
                // member Open. Other values use Equals, which also compares types: after widening,
                // Count == 3 compares two longs, but a double 3.0 never equals long 3. If either
                // side is null, the result is reference equality, which is true only when both are
                // null.
                object x = Operand1.Execute(args);
                object y = Operand2.Execute(args);
                return x != null && y != null ? (x.GetType().IsEnum ? x.ToString().Equals(y) : x.Equals(y)) : (x == y);
            }

            //
            // ToString
            //
            //
            public override string ToString() {
                // Renders the operator between the two operand texts; the ?. guards a right side
                // that has not been set yet.
                return Operand1.ToString() + " == " + Operand2?.ToString();
            }
        }

        //
        // OperatorNotEqualNode
        //
        //
        public class OperatorNotEqualNode : Operator2Node {

            //
            // Execute
            //
            //
            public override object Execute(EvalArgs args) {
                // Exact negation of ==: null != null is false and null != 5 is true.
                object x = Operand1.Execute(args);
                object y = Operand2.Execute(args);
                // For enums only the name is compared, as in ==.
                return (x != null && y != null ? !(x.GetType().IsEnum ? x.ToString().Equals(y) : x.Equals(y)) : (x != y));
            }

            //
            // ToString
            //
            //
            public override string ToString() {
                return Operand1.ToString() + " != " + Operand2?.ToString();
            }
        }

        //
        // OperatorSmallerNode
        //
        //
        public class OperatorSmallerNode : Operator2Node {

            //
            // equal
            //
            //
            protected bool equal;

            //
            // OperatorSmallerNode
            //
            //
            public OperatorSmallerNode(bool equal) {
                // equal is true for <=. parseCondition sets it when '=' comes directly after '<'.
                this.equal = equal;
            }

            //
            // Execute
            //
            //
            public override object Execute(EvalArgs args) {
                object x = Operand1.Execute(args);
                object y = Operand2.Execute(args);
                return (x != null && y != null ? (Convert.ToDouble(x) < Convert.ToDouble(y) || (equal && Math.Abs(Convert.ToDouble(x) - Convert.ToDouble(y)) < 0.01)) : false);
            }

            //
            // ToString
            //
            //
            public override string ToString() {
                return Operand1.ToString() + " <" + (equal ? "=" : "")  + " " + Operand2?.ToString() + "";
            }
        }

        //
        // OperatorLargerNode
        //
        //
        public class OperatorLargerNode : Operator2Node {

            //
            // equal
            //
            //
            protected bool equal;

            //
            // OperatorLargerNode
            //
            //
            public OperatorLargerNode(bool equal) {
                this.equal = equal;
            }

            //
            // Execute
            //
            //
            public override object Execute(EvalArgs args) {
                object x = Operand1.Execute(args);
                object y = Operand2.Execute(args);
                // Mirror of <: 2.995 >= 3 is true through the 0.01 tolerance, 2.98 >= 3 is false,
                // and a null on either side gives false.
                return (x != null && y != null ? (Convert.ToDouble(x) > Convert.ToDouble(y) || (equal && Math.Abs(Convert.ToDouble(x) - Convert.ToDouble(y)) < 0.01)) : false);
            }

            //
            // ToString
            //
            //
            public override string ToString() {
                return Operand1.ToString() + " >" + (equal ? "=" : "") + " " + Operand2?.ToString() + "";
            }
        }

        //
        // OperatorAnyNode
        //
        //
        public class OperatorAnyNode : Operator2Node {

            //
            // Execute
            //
            //
            public override object Execute(EvalArgs args) {
                // The left side must evaluate to something enumerable, otherwise the result is
                // false. Each element becomes the model for the right side, so in Items any Price
                // > 10 the name Price is read from each item. Evaluation stops at the first
                // element whose result converts to true, and an empty collection gives false. A
                // string counts as enumerable, with its characters becoming the models.
                object operand1 = Operand1.Execute(args);
                if (!(operand1 is System.Collections.IEnumerable)) return false;
                foreach (object model in (operand1 as System.Collections.IEnumerable)) {
                    if (Convert.ToBoolean(Operand2.Execute(new EvalArgs(args, model)))) return true;
                }
                return false;
            }

            //
            // ToString
            //
            //
            public override string ToString() {
                return Operand1.ToString() + " any " + Operand2?.ToString() + "";
            }
        }

        //
        // OperatorWhereNode
        //
        //
        public class OperatorWhereNode : Operator2Node {

            //
            // Execute
            //
            //
            public override object Execute(EvalArgs args) {
                // Unlike the other collection operators, this returns the matching elements as a
                // new List<object> in source order rather than a bool. Every element is visited,
                // and a non-enumerable left side still gives false.
                object operand1 = Operand1.Execute(args);
                if (!(operand1 is System.Collections.IEnumerable)) return false;
                List<object> objects = new List<object>();
                foreach (object model in operand1 as System.Collections.IEnumerable) {
                    if (Convert.ToBoolean(Operand2.Execute(new EvalArgs(args, model)))) objects.Add(model);
                }
                return objects;
            }

            //
            // ToString
            //
            //
            public override string ToString() {
                return Operand1.ToString() + " where " + Operand2?.ToString() + "";
            }
        }
        
        //
        // OperatorContainsNode
        //
        //
        public class OperatorContainsNode: Operator2Node {

            //
            // Execute
            //
            //
            public override object Execute(EvalArgs args) {
                // Looks for a value in the left collection, as in Tags contains "x"; a
                // non-enumerable left side gives false.
                object operand1 = Operand1.Execute(args);
                if (!(operand1 is System.Collections.IEnumerable)) return false;
                // The right side is evaluated against the same model, not each element. Elements
                // are unified like the literal, and a null element equals only null.
                object operand2 = Operand2.Execute(new EvalArgs(args, args.Model));
                foreach (object o in (operand1 as System.Collections.IEnumerable)) {
                    // The static object.Equals applies the same type-sensitive comparison as ==: a
                    // list of int matches the literal 3 because both sides are widened to long.
                    if (Equals(unify(o), operand2)) return true;
                }
                return false;
            }

            //
            // ToString
            //
            //
            public override string ToString() {
                return Operand1.ToString() + " contains " + Operand2?.ToString() + "";
            }
        }

        //
        // OperatorNotNullPropertyNode
        //
        //
        public class OperatorNotNullPropertyNode : Operator2Node {

            //
            // OperatorNotNullPropertyNode
            //
            //
            public OperatorNotNullPropertyNode() { }

            //
            // Execute
            //
            //
            public override object Execute(EvalArgs args) {
                // Both sides are evaluated even when the left one is non-null, so a missing member
                // on the right still reaches the handlers. The left value is returned unless it is
                // null.
                object op1 = Operand1.Execute(args);
                object op2 = Operand2.Execute(args);
                return op1 != null ? op1 : op2;
            }

            //
            // ToString
            //
            //
            public override string ToString() {
                return Operand1.ToString() + " ?? " + Operand2.ToString();
            }
        }

        //
        // OperatorConditionalPropertyNode
        //
        //
        public class OperatorConditionalPropertyNode : Operator3Node {

            //
            // OperatorConditionalPropertyNode
            //
            //
            public OperatorConditionalPropertyNode() { }

            //
            // Execute
            //
            //
            public override object Execute(EvalArgs args) {
                // The condition and both branches are evaluated before the choice is made, so
                // handlers see members of both branches. The condition goes through
                // Convert.ToBoolean: a null condition picks otherwise, and a long picks then when
                // it is nonzero.
                object condition = Operand1.Execute(args);
                object then = Operand2.Execute(args);
                object otherwise = Operand3.Execute(args);
                return Convert.ToBoolean(condition) ? then : otherwise;
            }

            //
            // ToString
            //
            //
            public override string ToString() {
                return Operand1.ToString() + " ? " + Operand2.ToString() + " : " + Operand3.ToString();
            }
        }

        //
        // OperatorNotNullNode
        //
        //
        public class OperatorNotNullNode: Operator1Node {

            //
            // OperatorNotNullNode
            //
            //
            public OperatorNotNullNode(EvalNode operand1) {
                this.Operand1 = operand1;
            }

            //
            // Execute
            //
            //
            public override object Execute(EvalArgs args) {
                object value = Operand1.Execute(args);
                // Gives the truth value of a single operand. A bool counts as it is, a long counts
                // as true when greater than zero, and anything else counts as true when non-null.
                // Because property values are widened, an int count of 0 is false and -1 is false
                // too. A double 0.0 or an empty string is true, since neither is a bool or a long.
                return value is bool ? Convert.ToBoolean(value) : (value is long ? Convert.ToInt64(value) > 0 : value != null);
            }

            //
            // ToString
            //
            //
            public override string ToString() {
                return Operand1.ToString();
            }
        }

        //
        // OperatorNotNode
        //
        //
        public class OperatorNotNode : Operator1Node {

            //
            // OperatorNotNode
            //
            //
            public OperatorNotNode(EvalNode operand1) {
                this.Operand1 = operand1;
            }

            //
            // Execute
            //
            //
            public override object Execute(EvalArgs args) {
                object value = Operand1.Execute(args);
                // Exact opposite of the not-null rules: a long is false when zero or negative, so
                // !Count is true for both 0 and -2, and any other value is negated through its
                // null check.
                return value is bool ? !Convert.ToBoolean(value) : (value is long ? Convert.ToInt64(value) <= 0 : value == null);
            }

            //
            // ToString
            //
            //
            public override string ToString() {
                return "!" + Operand1.ToString();
            }
        }

        //
        // OperatorAllNode
        //
        //
        public class OperatorAllNode : Operator2Node {

            //
            // Execute
            //
            //
            public override object Execute(EvalArgs args) {
                // An empty collection gives true, because no element fails. The loop stops at the
                // first element whose right side is false, and a non-enumerable left side gives
                // false, not true.
                object operand1 = Operand1.Execute(args);
                if (!(operand1 is System.Collections.IEnumerable)) return false;
                foreach (object model in (operand1 as System.Collections.IEnumerable)) {
                    if (!Convert.ToBoolean(Operand2.Execute(new EvalArgs(args, model)))) return false;
                }
                return true;
            }

            //
            // ToString
            //
            //
            public override string ToString() {
                return Operand1.ToString() + " all " + Operand2?.ToString() + "";
            }
        }
        
        //
        // OperatorLikeNode
        //
        //
        public class OperatorLikeNode : Operator2Node {
            /// <summary>
            /// Cache held per node, so one node evaluated for many models reuses the compiled
            /// pattern while the right side keeps yielding the same text.
            /// </summary>
            private Regex regex;
            public override object Execute(EvalArgs args) {
                // The pattern is compiled and cached until its text changes.
                string pattern = Convert.ToString(Operand2.Execute(args));
                if (this.regex == null || this.regex.ToString() != pattern) this.regex = new Regex(pattern);
                // IsMatch is not anchored, so Name ~~ "an" matches Hannah; a full match needs ^
                // and $ in the pattern.
                return this.regex.IsMatch(Convert.ToString(Operand1.Execute(args)));
            }
            public override string ToString() {
                return Operand1.ToString() + " ~~ " + Operand2?.ToString() + "";
            }
        }

        //
        // OperatorAndNode
        //
        //
        public class OperatorAndNode : Operator2Node {

            //
            // OperatorAndNode
            //
            //
            public OperatorAndNode(EvalNode operation) {
                // parseBlock builds this node as soon as && is read, passing the left condition
                // here; Operand2 is filled on the next loop pass.
                this.Operand1 = operation;
            }

            //
            // Execute
            //
            //
            public override object Execute(EvalArgs args) {
                // Both sides are always evaluated, without short-circuiting, so handlers see
                // lookups on the right even when the left is false. Each side goes through
                // Convert.ToBoolean: null counts as false and a long counts as true when nonzero.
                bool operand1 = Convert.ToBoolean(Operand1.Execute(args));
                bool operand2 = Convert.ToBoolean(Operand2.Execute(args));
                return operand1 && operand2;
            }

            //
            // ToString
            //
            //
            public override string ToString() {
                return Operand1.ToString() + " && " + Operand2?.ToString() + "";
            }
        }

        //
        // OperatorOrNode
        //
        //
        public class OperatorOrNode: Operator2Node {

            //
            // OperatorOrNode
            //
            //
            public OperatorOrNode(EvalNode operation) {
                this.Operand1 = operation;
            }

            //
            // Execute
            //
            //
            public override object Execute(EvalArgs args) {
                // Same evaluation rules as &&: both sides always run, and each is converted to
                // bool on its own.
                bool operand1 = Convert.ToBoolean(Operand1.Execute(args));
                bool operand2 = Convert.ToBoolean(Operand2.Execute(args));
                return operand1 || operand2;
            }

            //
            // ToString
            //
            //
            public override string ToString() {
                return Operand1.ToString() + " || " + Operand2?.ToString() + "";
            }
        }

        //
        // OperandNode
        //
        //
        public abstract class OperandNode: EvalNode {

            //
            // name
            //
            //
            protected string name;

            //
            // Name
            //
            //
            public string Name { get { return name; } }

            //
            // OperandNode
            //
            //
            public OperandNode(string name) {
                // name is null for literals, blocks and operators, which pass null here. Property
                // and method nodes keep the member name that their reflection lookups use.
                this.name = name;
            }
        }

        //
        // OperandBlockNode
        //
        //
        public class OperandBlockNode: OperandNode {

            //
            // node
            //
            //
            protected EvalNode node;

            //
            // OperandBlockNode
            //
            //
            public OperandBlockNode(EvalNode node): base(null) {
                // Holds a bracketed sub-expression: Execute and Nodes pass straight through to it,
                // and ToString puts the brackets back.
                this.node = node;
            }

            //
            // Execute
            //
            //
            public override object Execute(EvalArgs args) {
                return this.node.Execute(args);
            }
            public override string ToString() {
                return "(" + this.node.ToString() + ")";
            }
            public override EvalNode[] Nodes { get { return new EvalNode[] { this.node }; } }
        }

        //
        // PropertyOperandNode
        //
        //
        public class PropertyOperandNode: OperandNode {

            //
            // parent
            //
            //
            protected OperandNode parent;

            //
            // value
            //
            //
            protected object value;

            //
            // Value
            //
            //
            public object Value {
                // Execute never reads this; only ToString uses it, printing the value in place of
                // the name.
                get { return this.value; }
                set { this.value = value; }
            }

            //
            // Parent
            //
            //
            public OperandNode Parent { get { return parent; } }

            //
            // PropertyOperandNode
            //
            //
            public PropertyOperandNode(string name): base(name) { }

            //
            // PropertyOperandNode
            //
            //
            public PropertyOperandNode(OperandNode parent, string name) : base(name) {
                this.parent = parent;
            }

            //
            // Execute
            //
            //
            public override object Execute(EvalArgs args) {
                // Without a parent, the member is read from the current model; with one, it is
                // read from the parent's result. So a.b.c resolves from left to right, and a null
                // along the way returns null without calling any handler.
                object target = parent != null ? parent.Execute(args) : args.Model;
                if (target == null) return null;
                // GetProperty matches the public property name exactly, including case. Only
                // properties are looked up, not fields.
                System.Reflection.PropertyInfo prop = target.GetType().GetProperty(name);
                // A missing property first asks the not-found handlers for a value, then passes
                // that value through the found handlers, and then widens it; with no handlers the
                // result is null.
                if (prop == null) return unify(args.OnPropertyFound(name, new PropertyArgs(args.Model, args.OnPropertyNotFound(name, new PropertyArgs(args.Model)))));
                // The found handlers may replace the real value before it is widened.
                return unify(args.OnPropertyFound(name, new PropertyArgs(args.Model, prop.GetValue(target, null))));
            }
            public override string ToString() {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // A set Value takes the place of the name: a string is quoted and a double is
                // written with '.' as the decimal separator, which is the form parseOperand reads
                // back.
                if (parent != null) sb.Append(parent?.ToString() + ".");
                if (this.value != null) {
                    if (value is string) sb.Append("\"" + value.ToString() + "\"");
                    else if (value is double) sb.Append(((double)value).ToString(new CultureInfo("en-US")));
                    else sb.Append(value.ToString());
                }
                else sb.Append(name); 
                return sb.ToString();
            }
            /// <summary>
            /// The parent is not listed, so AllNodes does not reach a property's parent chain; for
            /// a.b only the node for b appears.
            /// </summary>
            public override EvalNode[] Nodes { get { return new EvalNode[0] { }; } }
        }

        //
        // MethodOperandNode
        //
        //
        public class MethodOperandNode : OperandNode {

            //
            // parent
            //
            //
            private OperandNode parent;

            //
            // pars
            //
            //
            private EvalNode[] pars;

            //
            // Parent
            //
            //
            public OperandNode Parent { get { return parent; } }

            //
            // MethodOperandNode
            //
            //
            public MethodOperandNode(string name) : base(name) { }

            //
            // MethodOperandNode
            //
            //
            public MethodOperandNode(OperandNode parent, string name) : base(name) {
                this.parent = parent;
            }

            //
            // MethodOperandNode
            //
            //
            public MethodOperandNode(OperandNode parent, string name, params EvalNode[] pars) : base(name) {
                this.parent = parent;
                this.pars = pars;
            }
            public override object Execute(EvalArgs args) {
                // The target is resolved as for a property: the parent's result or the current
                // model, and a null target ends in null.
                object target = parent != null ? parent.Execute(args) : args.Model;
                if (target == null) return null;
                // Overloads are told apart by the number of arguments.
                System.Reflection.MethodInfo method = target.GetType().GetMethods().FirstOrDefault(m => m.Name == name && m.GetParameters().Length == Nodes.Length);
                // An unknown method takes the same not-found path as an unknown property, and the
                // method name is handed to the handlers.
                if (method == null) return unify(args.OnPropertyFound(name, new PropertyArgs(args.Model, args.OnPropertyNotFound(name, new PropertyArgs(args.Model)))));
                else if (pars == null || !pars.Any()) return unify(args.OnPropertyFound(name, new PropertyArgs(args.Model, method.Invoke(target, null))));
                // Arguments are unified, so int arguments arrive as long and are converted to the
                // parameter's type when they differ.
                System.Reflection.ParameterInfo[] infos = method.GetParameters();
                // Worked case: M(int) called as M(5) receives long 5, which is not an int, so
                // Convert.ChangeType turns it back into int 5; a string parameter given a long
                // receives its text. Values that already fit, and values that are not convertible,
                // such as lists, are passed as they are. The return value then goes through the
                // found handlers and is widened.
                return unify(args.OnPropertyFound(name, new PropertyArgs(args.Model, method.Invoke(target, pars.Select(m => unify(m.Execute(args))).Select((v, i) => v is IConvertible && i < infos.Length && !infos[i].ParameterType.IsInstanceOfType(v) ? Convert.ChangeType(v, infos[i].ParameterType) : v).ToArray()))));
            }
            public override string ToString() {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                if (parent != null) sb.Append(parent?.ToString() + ".");
                sb.Append(name);
                sb.Append("(");
                if (pars != null) sb.Append(pars.ListStringCombine(m => m.ToString(), ", "));
               sb.Append(")");
                return sb.ToString();
            }
            /// <summary>
            /// Empty when no arguments were given.
            /// </summary>
            public override EvalNode[] Nodes { get { return pars ?? new EvalNode[0] { }; } }
        }

        //
        // LiteralOperandNode
        //
        //
        public class LiteralOperandNode : OperandNode {

            //
            // value
            //
            //
            private object value;

            //
            // Value
            //
            //
            public object Value { get { return value; } }

            //
            // LiteralOperandNode
            //
            //
            public LiteralOperandNode(object value) : base(null) {
                // Holds the parsed null, string, int, double or bool. An int is stored as int and
                // widened to long only when executed.
                this.value = value;
            }
            public override object Execute(EvalArgs args) {
                return unify(this.value);
            }
            public override string ToString() {
                // Mirrors the literal forms parseOperand reads: null as the word null, doubles
                // with '.' as the separator, and strings in quotes.
                if (this.value == null) return "null";
                else if (value is double) return ((double)this.value).ToString(new CultureInfo("en-US"));
                else if (this.value is string) return "\"" + this.value?.ToString() + "\"";
                else return this.value.ToString();
            }
            public override EvalNode[] Nodes { get { return new EvalNode[0] { }; } }
        }

        //
        // ParseContext
        //
        //
        public class ParseContext: Tokens.ParseContext {
            /// <summary>
            /// Both constructors pass only the position on to the base context.
            /// </summary>
            public ParseContext(int pos): base(pos) { }
            public ParseContext(ParseContext context, int pos) : base(pos) { }
        }

        //
        // Expression
        //
        //
        public class Expression {

            //
            // node
            //
            //
            private EvalNode node;

            //
            // PropertyNotFound
            //
            //
            public event PropertyNotFoundHandler PropertyNotFound;

            //
            // PropertyFound
            //
            //
            public event PropertyHandler PropertyFound;
            public Expression(EvalNode node) {
                this.node = node;
            }
            public override string ToString() {
                return this.node.ToString();
            }
            public bool Matches(object model) {
                // The expression's handlers are read at each call, so handlers added after parsing
                // take part.
                EvalArgs args = new EvalArgs(model);
                args.PropertyNotFound += this.PropertyNotFound;
                args.PropertyFound += this.PropertyFound;
                // A root that is not an operator, such as a lone property or a bracketed block, is
                // wrapped in a not-null node so the truth-value rules apply. Matches on IsActive
                // is true when that property is true, and on Count when it is above zero. Operator
                // results go straight to Convert.ToBoolean.
                return Convert.ToBoolean(((this.node is OperatorNode) ? this.node : new OperatorNotNullNode(this.node)).Execute(args));
            }
            public bool HasProperty(string name) {
                // Searches the whole tree by exact name. A property reached only as a parent, like
                // a in a.b, is not found, because AllNodes does not follow parents.
                return this.AllNodes.Any(m => m is PropertyOperandNode && (m as PropertyOperandNode).Name == name);
            }

            //
            // Evaluate
            //
            //
            public object Evaluate(object model) {
                EvalArgs args = new EvalArgs(model);
                args.PropertyNotFound += this.PropertyNotFound;
                args.PropertyFound += this.PropertyFound;
                // Returns the raw result of the root: a bool for comparisons, a List<object> for
                // where, or the widened value of a lone operand.
                return this.node.Execute(args);
            }
            public PropertyOperandNode GetProperty(string name) {
                // Single throws unless exactly one property node has that name, so an expression
                // that uses the same field twice cannot be queried this way.
                return this.AllNodes.Single(m => m is PropertyOperandNode && (m as PropertyOperandNode).Name == name) as PropertyOperandNode;
            }
            public MethodOperandNode GetMethod(string name) {
                // Same exactly-one rule as GetProperty; GetMethods below returns every match
                // instead.
                return this.AllNodes.Single(m => m is MethodOperandNode && (m as MethodOperandNode).Name == name) as MethodOperandNode;
            }
            public IEnumerable<MethodOperandNode> GetMethods(string name) {
                return this.AllNodes.Where(m => m is MethodOperandNode && (m as MethodOperandNode).Name == name).Cast<MethodOperandNode>();
            }
            /// <summary>
            /// Only the root's direct children; AllNodes gives the whole tree.
            /// </summary>
            public EvalNode[] Nodes { get { return this.node.Nodes; } }
            public EvalNode[] AllNodes { get { return this.node.AllNodes; } }
        }

        //
        // PropertyNotFound
        //
        //
        public event PropertyNotFoundHandler PropertyNotFound;

        //
        // PropertyFound
        //
        //
        public event PropertyHandler PropertyFound;

        //
        // enUsCulture
        //
        //
        protected CultureInfo enUsCulture = new CultureInfo("en-US");

        //
        // StringExpressionParser
        //
        //
        public StringExpressionParser() : base() {
        }

        //
        // parseOperand
        //
        //
        protected EvalNode parseOperand(ParseContext parseContext, string code, ref int pos) {
            // Reads one operand at pos and moves pos past it, or returns null when a sub-parse
            // fails. The first non-space token decides the form: '(' starts a nested block ending
            // at the closing bracket, a quotation mark starts a string literal, and anything else
            // is read as a word that may contain '-'.
            OperandNode operand = null;
            if (peekNextNonSpacesToken(code, pos).type == TokenType.OpenBracket) {
                getNextNonSpacesToken(code, ref pos);
                EvalNode block = parseBlock(parseContext, code, ref pos, TokenType.ClosingBracket);
                if (block == null) return null;
                // parseBlock only yields operand or operator nodes, and both derive from
                // OperandNode.
                operand = new OperandBlockNode(block as OperandNode);
            }
            else if (peekNextNonSpacesToken(code, pos).type == TokenType.QuotationMarks) {
                getNextNonSpacesToken(code, ref pos);
                string literal = null;
                // The string text becomes the literal without any conversion, so "5" stays a
                // string and never equals the number 5.
                if (!parseString(parseContext, code, ref pos, out literal, true, true)) return null;
                operand = new LiteralOperandNode(literal);
            }
            else {
                string name = null;
                if (!parseLetterOrDigitsWith(parseContext, code, ref pos, out name, TokenType.Minus)) return null;
                // The word null gives a null literal, so a property named null cannot be
                // referenced.
                if (name == "null") {
                    operand = new LiteralOperandNode(null);
                }
                else {
                    int literal = 0;
                    bool bLiteral = false;
                    double dLiteral = 0;
                    // Words are tried in order as an integer, a boolean, then a member path.
                    // Because '-' is allowed in words, -5 is read as the int -5.
                    if (int.TryParse(name, out literal)) {
                        // A point after an integer makes a decimal. For 3.14 the word 3 is read,
                        // then the point, then 14, and the text 3.14 is parsed with the en-US
                        // culture, so the separator is always '.'. If the joined text is not a
                        // valid number, only the integer part is kept.
                        if (peekNextNonSpacesToken(code, pos).type == TokenType.Point) {
                            getNextToken(code, ref pos);
                            name += ".";
                            string digits = null;
                            if (!parseLetterOrDigits(parseContext, code, ref pos, out digits)) return null;
                            name += digits;
                            if (double.TryParse(name, NumberStyles.Any, this.enUsCulture, out dLiteral)) {
                                operand = new LiteralOperandNode(dLiteral);
                            }
                            else {
                                operand = new LiteralOperandNode(literal);
                            }
                        } 
                        else {
                            operand = new LiteralOperandNode(literal);
                        }
                    }
                    else if (bool.TryParse(name, out bLiteral)) {
                        operand = new LiteralOperandNode(bLiteral);
                    }
                    else {
                        // Any other word starts a member path. Each '.' and the word after it wrap
                        // the previous node as parent, so a.b.c becomes c with parent b, which has
                        // parent a.
                        operand = new PropertyOperandNode(name);
                        while (peekNextNonSpacesToken(code, pos).type == TokenType.Point) {
                            getNextNonSpacesToken(code, ref pos);
                            if (!parseLetterOrDigits(parseContext, code, ref pos, out name)) return null;
                            operand = new PropertyOperandNode(operand, name);
                        }
                        // A '(' after the path turns its last segment into a method call on the
                        // rest: for a.b.M(1), M is called on the result of a.b. An empty pair of
                        // brackets gives a call without arguments.
                        if (peekNextNonSpacesToken(code, pos).type == TokenType.OpenBracket) {
                            getNextNonSpacesToken(code, ref pos);
                            if (peekNextNonSpacesToken(code, pos).type == TokenType.ClosingBracket) {
                                getNextNonSpacesToken(code, ref pos);
                                operand = new MethodOperandNode((operand as PropertyOperandNode).Parent, operand.Name);
                            }
                            else {
                                // Arguments are single operands separated by commas.
                                var pars = parseOperands(parseContext, code, ref pos, TokenType.ClosingBlock);
                                operand = new MethodOperandNode((operand as PropertyOperandNode).Parent, operand.Name, pars.ToArray());
                            }
                        }
                    }
                }
            }
            return operand;
        }

        //
        // parseOperands
        //
        //
        protected List<EvalNode> parseOperands(ParseContext parseContext, string code, ref int pos, TokenType endToken) {
            // Collects at least one operand. The loop ends at the first token after an operand
            // that is not a comma, and that token is consumed.
            Token token = null;
            List<EvalNode> operands = new List<EvalNode>();
            do {
                operands.Add(parseOperand(parseContext, code, ref pos));
                token = getNextNonSpacesToken(code, ref pos);
            } while (token.type == TokenType.Comma);
            return operands;
        }

        //
        // parseCondition
        //
        //
        protected EvalNode parseCondition(ParseContext parseContext, string code, ref int pos) {
            // Parses one condition: an optional leading '!', an operand, then either nothing or a
            // single operator with its right side. A leading '!' negates the whole condition, so
            // !a == 1 means not (a == 1).
            bool not = false;
            if (peekNextNonSpacesToken(code, pos).type == TokenType.ExclamationMark) {
                not = true;
                getNextNonSpacesToken(code, ref pos);
            }
            EvalNode operand1 = null;
            EvalNode operation = null;
            operand1 = parseOperand(parseContext, code, ref pos);
            if (operand1 == null) return null;
            Token token = peekNextNonSpacesToken(code, pos);
            // The condition ends after one operand when the next token closes a block, ends the
            // text, or starts && or ||; the operand is then returned as it is, or negated.
            if (token.type == TokenType.EndOfString || token.type == TokenType.ClosingBracket || token.type == TokenType.Ampersand || token.type == TokenType.Score) { 
                if (!not) return operand1;
                return new OperatorNotNode(operand1);
            }
            string idf = null;
            // The next word is peeked without moving pos, so keyword operators are told apart from
            // symbols before anything is consumed; only the keyword branches consume the word.
            peekLetterOrDigits(parseContext, code, pos, out idf);
            switch (idf) {
                case "contains":
                    parseLetterOrDigits(parseContext, code, ref pos, out idf);
                    operation = new OperatorContainsNode();
                    (operation as OperatorContainsNode).Operand1 = operand1;
                    break;
                case "any":
                case "where":
                case "all":
                    // For any, where and all the right side is a single operand evaluated for each
                    // element, so a compound test needs brackets, as in Items any (Price > 10 &&
                    // Stock > 0).
                    parseLetterOrDigits(parseContext, code, ref pos, out idf);
                    switch (idf) {
                        case "any":
                            operation = new OperatorAnyNode();
                            break;
                        case "where":
                            operation = new OperatorWhereNode();
                            break;
                        case "all":
                            operation = new OperatorAllNode();
                            break;
                    }
                    (operation as Operator2Node).Operand1 = operand1;
                    break;
                default:
                    // Symbol operators: each character is its own token, so two-character
                    // operators are built here from consecutive tokens.
                    token = getNextNonSpacesToken(code, ref pos);
                    switch (token.type) {
                        case TokenType.Smaller:
                        case TokenType.Larger:
                            // peekNextToken does not skip spaces, so only an '=' directly after
                            // '<' or '>' gives <= or >=.
                            bool equal = peekNextToken(code, pos).type == TokenType.Equal;
                            if (equal) getNextToken(code, ref pos); 
                            switch (token.type) {
                                case TokenType.Smaller:
                                    operation = new OperatorSmallerNode(equal);
                                    (operation as OperatorSmallerNode).Operand1 = operand1;
                                    break;
                                case TokenType.Larger:
                                    operation = new OperatorLargerNode(equal);
                                    (operation as OperatorLargerNode).Operand1 = operand1;
                                    break;
                            }
                            break;
                        case TokenType.Equal:
                        case TokenType.ExclamationMark:
                        case TokenType.Question:
                        case TokenType.Tilde:
                            // A lone '?' starts the conditional a ? b : c, while '??' goes on to
                            // the pair check below.
                            if (token.type == TokenType.Question && peekNextNonSpacesToken(code, pos).type != TokenType.Question) {
                                operation = new OperatorConditionalPropertyNode();
                            }
                            else {
                                TokenType type = token.type;
                                // The second character may come after spaces. '!=' is the only
                                // mixed pair; otherwise both characters must match, giving ==, ??
                                // or ~~. A mismatch such as =! records an error, and !! is
                                // reported as not supported.
                                token = getNextNonSpacesToken(code, ref pos);
                                if (type == TokenType.ExclamationMark && token.type == TokenType.Equal) {
                                    operation = new OperatorNotEqualNode();
                                }
                                else if (token.type != type) {
                                    setLastError(type, code, pos);
                                    return null;
                                }
                                else {
                                    switch (token.type) {
                                        case TokenType.Equal:
                                            operation = new OperatorEqualNode();
                                            break;
                                        case TokenType.Question:
                                            operation = new OperatorNotNullPropertyNode();
                                            break;
                                        case TokenType.Tilde:
                                            operation = new OperatorLikeNode();
                                            break;
                                        default:
                                            setLastError(token.s + " not supported", code, pos);
                                            return null;
                                    }
                                }
                            }
                            (operation as Operator2Node).Operand1 = operand1;
                            break;
                        default:
                            setLastError(token.s + " not supported", code, pos);
                            return null;
                    }
                    break;
            }
            (operation as Operator2Node).Operand2 = parseOperand(parseContext, code, ref pos);
            if ((operation as Operator2Node).Operand2 == null) return null;
            // For ?: the branches are single operands, with ':' required between them.
            if (operation is Operator3Node) {
                if (getNextNonSpacesToken(code, ref pos).type != TokenType.Colon) {
                    setLastError("':' expected", code, pos);
                    return null;
                }
                (operation as Operator3Node).Operand3 = parseOperand(parseContext, code, ref pos);
                if ((operation as Operator3Node).Operand3 == null) return null;
            }
            if (!not) return operation;
            return new OperatorNotNode(operation);
        }

        //
        // isOneCharToken
        //
        //
        protected override bool isOneCharToken(TokenType type) {
            // Every token type counts as one character, which is why ==, &&, || and ?? have to be
            // assembled from two tokens.
            return true;
        }
        protected override TokenType getCharType(char c) {
            // '!' gets its own type so it can serve both as negation and as the first half of !=.
            if (c == '!') return TokenType.ExclamationMark;
            return base.getCharType(c);
        }

        //
        // parseBlock
        //
        //
        protected EvalNode parseBlock(ParseContext parseContext, string code, ref int pos, TokenType endToken = TokenType.EndOfString) {
            // Joins conditions with && and || until endToken or the end of the text, consuming the
            // end token. operation holds the node still waiting for its right side, and orNode
            // holds the pending || whose right side an && chain is growing.
            Token token = null;
            EvalNode operation = null;
            OperatorOrNode orNode = null;
            do {
                EvalNode op = parseCondition(parseContext, code, ref pos);
                if (op == null) return null;

                // Trace for a || b && c: after a, || makes Or(a); b fills Or's right side; && then
                // takes b out as And(b) and puts that back into Or; c fills And's right side,
                // giving Or(a, And(b, c)). For a && b || c, the || wraps the finished And instead.
                if (operation != null) {
                    if (!(operation is Operator2Node)) {
                        setLastError("Should be Operation2Node", code, pos);
                        return null;
                    }
                    (operation as Operator2Node).Operand2 = op;
                    // op becomes the top of the tree built so far: the pending || if there is one,
                    // otherwise the node just completed.
                    op = orNode ?? operation;
                }

                token = getNextNonSpacesToken(code, ref pos);
                switch (token.type) {
                    case TokenType.Ampersand:
                        token = getNextNonSpacesToken(code, ref pos);
                        if (token.type != TokenType.Ampersand) {
                            setLastError(TokenType.Ampersand, code, pos);
                            return null;
                        }
                        // && binds tighter than ||: it takes the right operand of a pending ||
                        orNode = op as OperatorOrNode;
                        operation = new OperatorAndNode(orNode != null ? orNode.Operand2 : op);
                        if (orNode != null) orNode.Operand2 = operation;
                        break;
                    case TokenType.Score:
                        token = getNextNonSpacesToken(code, ref pos);
                        if (token.type != TokenType.Score) {
                            setLastError(TokenType.Score, code, pos);
                            return null;
                        }
                        // || makes the tree so far the left side of a new node and drops any
                        // pending ||, so a || b || c groups as (a || b) || c.
                        orNode = null;
                        operation = new OperatorOrNode(op);
                        break;
                    case TokenType.ClosingBracket:
                    case TokenType.EndOfString:
                        // At the end of the block the finished tree becomes the result.
                        operation = op;
                        break;
                    default:
                        setLastError(token.type.ToString() + "not expected", code, pos);
                        return null;
                }
            } while (token.type != TokenType.EndOfString && token.type != endToken);
            return operation;
        }

        //
        // Parse
        //
        //
        public virtual Expression Parse(string s) {
            // lastError is cleared first so an error from an earlier parse does not carry over. On
            // success, the parser's handlers present at this moment are copied onto the new
            // Expression; handlers added to the parser later do not reach it.
            this.lastError = "";
            int pos = 0;
            ParseContext parseContext = new ParseContext(pos);
            EvalNode node = parseBlock(parseContext, s, ref pos);
            if (node == null) throw new Exception("Error parse expression: " + this.lastError);
            Expression expression = new Expression(node);
            expression.PropertyNotFound += this.PropertyNotFound;
            expression.PropertyFound += this.PropertyFound;
            return expression;
        }

        //
        // TryParse
        //
        //
        public bool TryParse(string s, out string error) {
            // After this the error is read from lastError; a failed parse throws from Parse and
            // gives its message.
            this.ThrowException = false;
            // The parsed expression is discarded; only success and the error text are returned.
            try {
                this.Parse(s);
            } catch (Exception e) {
                error = e.Message;
                return false;
            }
            error = this.lastError;
            return string.IsNullOrEmpty(error);
        }

        //
        // Validate
        //
        //
        public bool Validate(object model, string s, out string error) {
            // Parses as TryParse does, then checks member names against model by evaluating the
            // expression.
            this.ThrowException = false;
            Expression expression;
            try {
                expression = this.Parse(s);
            } catch (Exception e) {
                error = e.Message;
                return false;
            }
            error = this.lastError;
            if (!string.IsNullOrEmpty(error)) return false;
            return this.Validate(model, expression, out error);
        }

        //
        // Validate
        //
        //
        public bool Validate(object model, Expression expression, out string error) {
            // Evaluates the expression once with temporary handlers to find member names the model
            // lacks. Handlers already on the expression stay attached and run first.
            string propertyError = null;
            PropertyNotFoundHandler notFound = (object sender, string propertyName, PropertyArgs args) => {
                // A handler attached earlier can set Found to suppress this message. When several
                // members are missing, the message names the last one met.
                if (!args.Found) propertyError = Texts.Format("Feld nicht gefunden: {0}", propertyName);
            };
            PropertyHandler found = (object sender, string propertyName, PropertyArgs args) => {
                // Strings are excluded even though they are enumerable. Elements are counted by
                // looping, since only IEnumerable is known here.
                if (args.Value is System.Collections.IEnumerable && !(args.Value is string)) {
                    int retVal = 0;
                    foreach (object o in args.Value as System.Collections.IEnumerable) retVal++;
                    if (retVal == 0) {
                        Type type = args.Value.GetType();
                        // An empty list or array is replaced, for this evaluation only, by a copy
                        // with one default element so the right side of any/all/where is still
                        // evaluated once and missing fields inside it get reported. The model is
                        // not changed. A non-generic collection has no element type and stays
                        // empty; an element type without a parameterless constructor gives null.
                        Type itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments().FirstOrDefault();
                        if (itemType == null) return;
                        Array items = Array.CreateInstance(itemType, 1);
                        if (itemType.GetConstructor(Type.EmptyTypes) != null) items.SetValue(Activator.CreateInstance(itemType), 0);
                        // For a list type this calls a constructor that takes a collection, for
                        // example a List<Item> built from a one-element Item[]. A type without
                        // such a constructor makes Activator throw, and the exception leaves
                        // Validate after the finally below has run.
                        args.Value = type.IsArray ? items : Activator.CreateInstance(type, new object[] { items });
                    }
                }
            };
            // The result is not used. Evaluation only drives the two handlers above, which are
            // detached again afterwards.
            expression.PropertyNotFound += notFound;
            expression.PropertyFound += found;
            try {
                expression.Evaluate(model);
            } finally {
                expression.PropertyNotFound -= notFound;
                expression.PropertyFound -= found;
            }
            error = propertyError;
            // Only missing members make the result false; any exception thrown by the model during
            // evaluation, such as from a called method, still propagates.
            return string.IsNullOrEmpty(error);
        }

        //
        // Validate
        //
        //
        public bool Validate(object model, Expression expression) {
            // Throwing form: returns true, or throws with the message that names the missing
            // field.
            string error = null;
            bool valid = this.Validate(model, expression, out error);
            if (!valid) throw new Exception(error);
            return valid;
        }
    }
}
