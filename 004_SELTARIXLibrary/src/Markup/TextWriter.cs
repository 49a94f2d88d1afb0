/*
 * Renders a markup document as plain text by walking the element tree depth-first: it writes a
 * prefix for each element, recurses into its children, then writes a suffix. List items are
 * indented and marked with numbers or asterisks, and headlines are wrapped in asterisks. Bold text
 * is uppercased unless RawFormat or IgnoreBold is set. The string overload parses the markup with
 * MarkupParser first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SELTARIX.Library.Markup
{
	public class TextWriter
	{
		/// <summary>
		/// Tracks how many items each ordered list has printed so far; Execute clears it before
		/// each run.
		/// </summary>
		protected Dictionary<Element, int> elementCounter = new Dictionary<Element, int>();

		public bool RawFormat { get; set; }

		public bool IgnoreBold { get; set; }

		protected void executeInt(Element element, StringBuilder sb)
		{
			// A list nested inside an item starts on a new line, so its items don't run on after
			// the parent item's text.
			if (element is List && element.Parent is ListItem)
			{
				sb.Append(Environment.NewLine);
			}
			if (element is ListItem)
			{
				var levels = "";
				// Adds one space per enclosing List or ListItem: an item in a top-level list gets
				// one space, and an item in a list nested inside another item gets three.
				var p = element.Parent; while (p is List || p is ListItem) { levels += " "; p = p.Parent; }
				if (element.Parent is OrderedList)
				{
					if (!elementCounter.ContainsKey(element.Parent))
					{
						elementCounter.Add(element.Parent, 0);
					}
					// The count is keyed by the list object, so each ordered list numbers from 1
					// on its own; its third item prints "3. ".
					elementCounter[element.Parent]++;
					sb.Append(levels + string.Format("{0}. ", elementCounter[element.Parent]));
				}
				else
				{
					sb.Append(levels + "* ");
				}
			}
			// A headline with Index 2 renders as "** title **" on its own line.
			if (element is Headline)
			{
				sb.AppendLine();
				var levels = "";
				for (var i = 0; i < (element as Headline).Index; i++)
				{
					levels += "*";
				}
				sb.Append(levels + " ");
			}
			if (element is Text)
			{
				var t = element as Text;
				if (!RawFormat)
				{
					if (t.Bold && !IgnoreBold)
					{
						sb.Append(t.Value.ToUpper());
					}
					else
					{
						sb.Append(t.Value);
					}
				}
				else
				{
					sb.Append(t.Value);
				}
			}
			if (element is LineBreak)
			{
				sb.Append(Environment.NewLine);
			}
			if (element is HorizontalLine)
			{
				sb.AppendLine();
				sb.AppendLine("-----------------------------------------------");
			}
			if (element is Paragraph)
			{
				sb.Append(Environment.NewLine);
			}

			foreach (var child in element.Elements)
			{
				executeInt(child, sb);
			}

			if (element is Headline)
			{
				var levels = "";
				for (var i = 0; i < (element as Headline).Index; i++)
				{
					levels += "*";
				}
				sb.Append(" " + levels);
			}
			if (element is ListItem || element is Headline)
				sb.Append(Environment.NewLine);
		}

		public string Execute(Document document)
		{
			if (document == null) return null;

			elementCounter.Clear();
			StringBuilder sb = new StringBuilder();
			foreach (var element in document.Elements)
			{
				executeInt(element, sb);
			}

			return sb.ToString();
		}

		public string Execute(string text)
		{
			if (text == null) return null;

			var parser = new MarkupParser();
			return Execute(parser.Parse(text));
		}
	}
}
