/*
 * Holds the parser's state at a position: the enclosing namespace, class, generic parameter and
 * method, the region nesting, several flags, and the texts collected on the current line. A
 * context can be cloned at a new position. The clone copies the string and flag fields, but it
 * shares the region stack and the line-text list with its source, so a push or a NewLine through
 * either object affects both.
 */
using System.Collections.Generic;

namespace SELTARIX.Locale
{
    public class ParseContext
    {
        public string currentNamespace;
        public string currentClass;
        public string currentGenericClassParameter;
        public string currentMethod;
        public Stack<string> currentRegion;
        public bool inRemark;
        public bool inNoTx;
        public bool inDesigner;
        public bool initializeComponent;
        public int Pos;
        public List<SourceText> currentLineTexts { get; set; }
        public ParseContext(int pos)
        {
            currentNamespace = "";
            currentRegion = new Stack<string>();
            currentClass = "";
            currentGenericClassParameter = "";
            currentMethod = "";
            inRemark = false;
            inDesigner = false;
            initializeComponent = false;
            currentLineTexts = new List<SourceText>();
            this.Pos = pos;
        }
        /// <summary>
        /// The strings and flags are copied by value, so a later change to the clone's class or
        /// method does not reach the source context; inNoTx is not copied and starts false.
        /// </summary>
        public ParseContext(ParseContext context , int pos)
        {
            currentNamespace = context.currentNamespace;
            currentClass = context.currentClass;
            currentGenericClassParameter = context.currentGenericClassParameter;
            currentMethod = context.currentMethod;
            currentRegion = context.currentRegion;
            inRemark = context.inRemark;
            inDesigner = context.inDesigner;
            initializeComponent = context.initializeComponent;
            this.Pos = pos;
            this.currentLineTexts = context.currentLineTexts;
        }
        public override string ToString()
        {
            // A fresh context gives "." because both names are empty, while namespace "A" and
            // class "B" give "A.B".
            return currentNamespace + "." + currentClass;
        }
        public void NewLine()
        {
            // Clears the list in place, so every context that shares it through the copy
            // constructor also sees it empty.
            currentLineTexts.Clear();
        }
    }
}
