/*
 * Splits a written phone number into country code, area code, telephone and direct-dial parts, and
 * formats them back into one string. Parse sets a default CountryCode, normalizes the text, then
 * hands it to parseBlock, which walks the tokens with the ParserEx helpers and writes the
 * properties as it goes. Parse resets only CountryCode, so the other properties keep their values
 * until parseBlock assigns them.
 */
using System;
using System.Text;

using SELTARIX.Library.Tokens;

namespace SELTARIX.Library
{
    public class PhoneParser : ParserEx
    {
        /// <summary>
        /// Holds "00" plus the country digits, e.g. "0049"; ToString drops the first two characters
        /// to print "+49".
        /// </summary>
        public string CountryCode { get; internal set; } = null;
        public string Telephone { get; internal set; } = null;
        public string DirectDial { get; internal set; } = null;
        public string AreaCode { get; internal set; } = null;

        public PhoneParser() : base()
        {

        }

        public class ParseContext : SELTARIX.Library.Tokens.ParseContext
        {
            public ParseContext(int pos) : base(pos)
            {
            }

            public StringBuilder CurrentText = new StringBuilder();

         }

        protected virtual bool parseBlock(ParseContext parseContext, string code, ref int pos, TokenType endToken)
        {
            Token token;
            bool isUSA = false;

            token = getNextNonSpacesToken(code, ref pos);
            if (token.type == TokenType.Plus)
            {
                // After a plus, the next digits are the country code; one more single token is
                // added only when spaces follow it, and that space token is then consumed.
                token = getNextNonSpacesTokenGreedy(code, ref pos, 2);
                this.CountryCode = "00" + token.s;

                if (this.peekNextToken(code, pos).type == TokenType.LetterOrDigit &&
                    this.peekNextToken(code, pos+1).type == TokenType.Spaces)
                {
                    token = getNextNonSpacesTokenGreedy(code, ref pos, 2);
                    this.CountryCode += token.s;
                    getNextToken(code, ref pos);
                }

                // Marks that an international prefix was read, which turns on the "(0)" skipping
                // below and keeps the first digit from being read again.
                isUSA = true;
            }

            // A leading "00" is another way to write an international prefix; the second zero is
            // consumed and the following digits become the country code, stored with "00" as above.
            if (token.s == "0" && this.peekNextNonSpacesToken(code, pos).s == "0")
            {
                token = this.getNextNonSpacesToken(code, ref pos);

                token = getNextNonSpacesTokenGreedy(code, ref pos, 2);
                this.CountryCode = "00" + token.s;

                isUSA = true;
            }

            // Without a prefix only a trunk zero is skipped; any other first digit is read again.
            if (isUSA == false && token.s != "0") pos = token.pos;

            // Accepts forms like "+49 (0) 30…" by skipping an optional "(", "0" and ")" in that
            // order, each only when present.
            if (isUSA == true)
            {
                token = this.peekNextNonSpacesToken(code, pos);
                if (token.s == "(")
                {
                    token = this.getNextNonSpacesToken(code, ref pos);
                    token = this.peekNextNonSpacesToken(code, pos);
                }
                if (token.s == "0")
                {
                    token = this.getNextNonSpacesToken(code, ref pos);
                    token = this.peekNextNonSpacesToken(code, pos);
                }
                if (token.s == ")")
                {
                    token = this.getNextNonSpacesToken(code, ref pos);
                    token = this.peekNextNonSpacesToken(code, pos);
                }
            }

            // Space-separated groups are joined onto the first group only while a minus or slash
            // still appears later on the line.
            token = getNextNonSpacesTokenGreedy(code, ref pos, 100);
            while (this.peekNextToken(code, pos).type == TokenType.Spaces &&
                (findTokenInLine(code, pos, TokenType.Minus) != null || findTokenInLine(code, pos, TokenType.Slash) != null))
            {
                token.s += getNextNonSpacesTokenGreedy(code, ref pos, 100)?.ToString();
            }

            // A slash, minus or space after the group marks it as the area code; a slash or minus
            // is consumed here, a space is left for the greedy reads.
            if (this.peekNextNonSpacesToken(code, pos).type == TokenType.Slash ||
                this.peekNextNonSpacesToken(code, pos).type == TokenType.Minus ||
                this.peekNextToken(code, pos).type == TokenType.Spaces)
            {
                if (this.peekNextToken(code, pos).type != TokenType.Spaces)
                {
                    this.getNextNonSpacesToken(code, ref pos);
                }

                AreaCode = token.s;
                token = getNextNonSpacesTokenGreedy(code, ref pos, 10);
                // Later groups are appended to the telephone; a group after a minus is also stored
                // alone, so groups "12345" and "67" joined by a minus give Telephone "1234567" and
                // DirectDial "67".
                while (this.peekNextToken(code, pos).type == TokenType.Spaces || this.peekNextToken(code, pos).type == TokenType.Minus)
                {
                    if (this.peekNextToken(code, pos).type == TokenType.Minus)
                    {
                        this.getNextToken(code, ref pos); //dump the minus
                        DirectDial = getNextNonSpacesTokenGreedy(code, ref pos, 100).s;
                        token.s += DirectDial;
                    }
                    else
                    {
                        token.s += getNextNonSpacesTokenGreedy(code, ref pos, 100)?.ToString();
                    }
                }
                Telephone = token.s;
            }
            else
            {
                Telephone = token.s;
            }

            // Any leftover token fails the parse with an error before the length checks run.
            token = getNextNonSpacesToken(code, ref pos);
            if (token.type != TokenType.EndOfString)
            {
                this.setLastError("Not expected: " + token.s, code, pos);
                return false;
            }
            // CountryCode must have length 4 or 5 ("0049" passes, "001" fails), an area code needs
            // two or more characters, and the telephone four or more; the default in Parse lets
            // national numbers pass.
            if (!String.IsNullOrEmpty(CountryCode) &&
                !String.IsNullOrEmpty(Telephone))
            {
                if (CountryCode.Length == 4 || CountryCode.Length == 5)
                {
                    if (String.IsNullOrEmpty(AreaCode) || AreaCode.Length >= 2)
                    {
                        if (Telephone.Length >= 4)
                            return true;
                    }
                }
            }
            return false;
        }

        public bool Parse(string code, string country = "0049")
        {
            int pos = 0;
            CountryCode = country;
            ThrowException = false;
            // Unifies line breaks, turns en dashes into minus, and tightens " / " so a spaced
            // slash reads as one separator.
            code = code.Replace(Environment.NewLine, "\n").Replace("\n", Environment.NewLine).Replace("–", "-").Replace(" / ", "/"); // fix for windows
            var parseContext = new ParseContext(pos);

            return parseBlock(parseContext, code, ref pos, TokenType.EndOfString);
        }

        /// <summary>
        /// CountryCode "0049", AreaCode "30", Telephone "123456" give "+49 (0) 30/123456"; " (0) "
        /// is written even without a country code.
        /// </summary>
        public override string ToString()
        {
            return (!String.IsNullOrEmpty(CountryCode) ? "+" + CountryCode.Substring(2) : "") + " (0) " +
                (!String.IsNullOrEmpty(AreaCode) ? AreaCode + "/" : "") +
                this.Telephone;
        }
    }
}
