/*
 * Evaluates an arithmetic formula given as text by building a binary tree of FormelNode objects
 * and reducing it bottom-up. Loesen walks the tree without recursion. Each node's done field moves
 * from 0 to 1 to 2 as its left subtree and then its right subtree are parsed, and parent links
 * lead back up. BeginParse splits a node's text at an operator outside parentheses. It tries + and
 * - first, then * and /, then ^ and √, so the weakest-binding operator becomes the root. Text
 * without an operator must parse as a number, and EndParse combines the two child results.
 */
using System;

namespace SELTARIX.Library
{
    /// <summary>
    /// Mit dieser Klaßse können komplexe Rechnungen durchgeführt werden.
    /// </summary>
    /// Die Rechenzeichen (wie z.B. +, -, * ´oder ^) sind in einer Zeichenkette enthalten.
    /// Die Rechenzeichen werden an ihrer Stelle im String getrennt, zwischen Zahlen geleset und Wenn Kalmmerteil vorhanden sind
    /// zwischen geklammerten Teilen gelesen.
    public class FormelNode
    {
        private FormelNode parent;
        private FormelNode subs1;
        private FormelNode subs2;

        private String value;
        double result;
        /// <summary>
        /// Kleine Klammer auf, die von FormelNode beahcutect wird.
        /// </summary>
        public static char klammerAuf = '(';
        /// <summary>
        /// Kleine Klammer zu, die von FormelNode beahcutect wird.
        /// </summary>
        public static char klammerZu = ')';
        private Rechnung act;
        private byte done;

        enum Rechnung : uint
        {
            none = 0,
            plus = 1, minus = 2, mal = 3,
            durch = 4, modulo = 5, divabr = 6,
            hoch = 7, wurzel = 8,
            sinus = 9, asinus = 10, cosinus = 11,
            acosinus = 12, tangens = 13, atangens = 14,
            Min = 15, Max = 16,
        };

        /// <summary>
        /// Removes parentheses that wrap the whole text, repeatedly: "((1+2))" becomes "1+2", while
        /// "(1)+(2)" is kept because its first bracket closes before the end.
        /// </summary>
        private FormelNode(String vaalue)
        {
            this.value = vaalue;
            while (value.EndsWith(")") && value.StartsWith("(") && IsEnclosed(value))
            {
                value = value.Substring(1, value.Length - 2);
            }
        }

        /// <summary>
        /// Returns false as soon as the depth falls back to 0 before the last character, meaning
        /// the bracket at index 0 closes early; the last character is not examined.
        /// </summary>
        private static bool IsEnclosed(String s)
        {
            int depth = 0;
            for (int i = 0; i < s.Length - 1; i++)
            {
                if (s[i] == klammerAuf) depth++;
                if (s[i] == klammerZu) depth--;
                if (depth == 0) return false;
            }
            return true;
        }
        /// <summary>
        /// Löst die Formel und berechnet das Ergebnis der als Kommandozeile übergebenen Zeichenkette,
        /// die die beschriebene Notation tragen muss 
        /// </summary>
        /// <param name="p">Die Zeichekette mit der Formel wie sie im Cmd Prompt eingegeben würde.</param>
        /// <returns></returns>
        public static double Loesen(String p)
        {
            // Spaces are removed first, so "1 + 2" and "1+2" build the same tree.
            FormelNode f = new FormelNode(p.Replace(" ", ""));
            f.BeginParse();
            // The walk ends only at a node with done 2 and no parent; a leaf number sets done to 2
            // in BeginParse, so the walk turns back up at once.
            while (f.done < 2 || f.parent != null)
            {
                if (f.done == 0)
                {
                    f.done++;
                    f = f.subs1;
                    f.BeginParse();
                }
                else if (f.done == 1)
                {
                    f.done++;
                    f = f.subs2;
                    f.BeginParse();
                }
                else if (f.done == 2)
                {
                    f.EndParse();
                    f = f.parent;
                }
            }
            // The root's EndParse runs here because the loop exits before handling it.
            f.EndParse();
            return f.result;
        }

        private void EndParse()
        {
            // Only plus, minus, mal, durch, hoch and wurzel compute a value; a leaf keeps the
            // number parsed in BeginParse, and any other act leaves result unchanged.
            done = 2;
            switch (act)
            {
                default:
                case Rechnung.none:
                    break;
                case Rechnung.plus:
                    result = subs1.result + subs2.result;
                    break;
                case Rechnung.minus:
                    result = subs1.result - subs2.result;
                    break;
                case Rechnung.mal:
                    result = subs1.result * subs2.result;
                    break;
                case Rechnung.durch:
                    result = subs1.result / subs2.result;
                    break;
                case Rechnung.hoch:
                    result = Math.Pow(subs1.result, subs2.result);
                    break;
                // The left operand is the root degree: "3√8" gives Math.Pow(8, 1/3) = 2.
                case Rechnung.wurzel:
                    result = Math.Pow(subs2.result, 1.0/subs1.result);
                    break;
            }
        }
        private void BeginParse()
        {
            int seek = -1;
            // An empty left operand of + or - counts as 0, so "-3" is evaluated as 0-3; an empty
            // operand anywhere else, or an empty formula, throws.
            if (value.Length == 0)
            {
                done = 2;
                if(parent != null)
                {
                    if((parent.act == SELTARIX.Library.FormelNode.Rechnung.plus || parent.act == SELTARIX.Library.FormelNode.Rechnung.minus) )
                    {
                        if(parent.subs1 == this)
                        {
                            result = 0.0;
                            return;
                        }
                        throw new Exception("Zahl erwartet in \"" + parent.value + "\". Hinweise:"+ Environment.NewLine +
                            "1.Doppelte Rechenzeichen sind nicht erlaubt."+Environment.NewLine+
                            "2.Zahlen mit Vorzeichen sollten in Klammern stehen: (-3)");
                    }
                }
                if(parent != null)
                {
                    throw new Exception("Zahl erwartet in \"" + parent.value + "\". Hinweise:" + Environment.NewLine +
                            "1.Doppelte Rechenzeichen sind nicht erlaubt." + Environment.NewLine +
                            "2.Zahlen mit Vorzeichen sollten in Klammern stehen: (-3)");
                }
                throw new Exception("Zahl Erwartet in: \"\"");
            }
            // The order of these searches sets precedence: "2+3*4" is split at + first into "2"
            // and "3*4", so the product is computed below the sum, giving 14.
            seek = Suche("+", "-");
            if (seek == 1)
            {
                this.act = Rechnung.plus;
                return;
            }
            if (seek == 2)
            {
                this.act = Rechnung.minus;
                return;
            }
            seek = Suche("*", "/");
            if (seek == 1)
            {
                this.act = Rechnung.mal;
                return;
            }
            if (seek == 2)
            {
                this.act = Rechnung.durch;
                return;
            }
            seek = Suche("^", '√'.ToString());
            if (seek == 1)
            {
                this.act = Rechnung.hoch;
                return;
            }
            if (seek == 2)
            {
                this.act = Rechnung.wurzel;
                return;
            }
            // A node without a top-level operator is a leaf; double.TryParse uses the current
            // culture's number format, and the parsed number becomes the result.
            if(double.TryParse(this.value, out result))
            {
                done = 2;
                return;
            }
            throw new Exception("Der Ausdruck \"" + value + "\" konnte nich verarbeitet werden.");
            
            
        }
        /// <summary>
        /// Scans from the right end so equal operators group to the left: "8-3-2" splits into "8-3"
        /// and "2", giving 3, and "2^3^2" gives (2^3)^2 = 64. Fills subs1 and subs2 and returns 1
        /// or 2 for the operator matched, or 0 when none lies outside brackets.
        /// </summary>
        private int Suche(String str1, String str2)
        {
            int ccl = 0;
            for (int pos = value.Length - 1; pos >= 0; pos--)
            {
                char v = value[pos];
                // Reading backwards, a closing bracket lowers ccl and an opening one raises it, so
                // ccl is 0 only outside every bracket pair.
                if (v == klammerAuf) ccl++;
                if (v == klammerZu) ccl--;
                if (ccl == 0 && v == str1[0] && value.Substring(pos, str1.Length) == str1)
                {

                    subs1 = new FormelNode( value.Substring(0, pos));
                    subs1.parent = this;
                    subs2 = new FormelNode( value.Substring(pos + str1.Length, value.Length - pos - str1.Length));
                    subs2.parent = this;
                    return 1;
                }
                if (ccl == 0 && v == str2[0] && value.Substring(pos, str2.Length) == str2)
                {
                    subs1 = new FormelNode( value.Substring(0, pos));
                    subs1.parent = this;
                    subs2 = new FormelNode( value.Substring(pos + str2.Length, value.Length - pos - str2.Length));
                    subs2.parent = this;
                    return 2;
                }
            }
            // Reached only when no operator matched; a non-zero count here means the brackets do
            // not balance.
            if (ccl != 0)
            {
                throw new Exception("Falsche Formel!\n Überprüfen sie die Klammern");
            }
            return 0;
        }
        /// <summary>
        /// Works like the two-string Suche for any number of operators, returning the 1-based index
        /// of the one that matched.
        /// </summary>
        private int Suche(String[] strs)
        {
            int ccl = 0;
            for (int pos = value.Length - 1; pos >= 0; pos--)
            {
                char v = value[pos];
                if (v == klammerAuf) ccl++;
                if (v == klammerZu) ccl--;
                for(int i = 0; i < strs.Length; i++)
                {
                    if (ccl == 0 && v == strs[i][0] && value.Substring(pos, strs[i].Length) == strs[i])
                    {

                        subs1 = new FormelNode(value.Substring(0, pos));
                        subs1.parent = this;
                        subs2 = new FormelNode(value.Substring(pos + strs[i].Length, value.Length - pos - strs[i].Length));
                        subs2.parent = this;
                        return i+1;
                    }
                }
            }
            if (ccl != 0)
            {
                throw new Exception("Falsche Formel!"+Environment.NewLine+" Überprüfen sie die Klammern.");
            }
            return 0;
        }
        
    }
}
