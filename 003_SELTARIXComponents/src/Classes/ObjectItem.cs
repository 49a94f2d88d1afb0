/*
 * Pairs a value with an optional display text, so lists show Text when it is set and the value's
 * own text otherwise.
 */
using System;
using System.Windows.Forms;

namespace SELTARIX.Components.Classes
{
	public abstract class ObjectItem
	{
		public abstract object GetValue();
		public string Text { get; set; }
	}

	public class ObjectItem<T> : ObjectItem
	{
		public T Value { get; set; }
		public ObjectItem( T value, string text = null) : base()
		{
			Value = value;
			Text = text;
		}

		public override string ToString()
		{
			return Text ?? Value.ToString();
		}

		public override bool Equals(object obj)
		{
			// A null value equals only an item whose value is null.
			if (Value == null)
				return obj is ObjectItem<T> && (obj as ObjectItem<T>).Value == null;

			// Items compare by their values through Value.Equals; any other object falls back to
			// reference equality.
			if (obj is ObjectItem<T>)
				return Value.Equals((obj as ObjectItem<T>).Value);
			return base.Equals(obj);
		}

		public override object GetValue()
		{
			return Value;
		}
	}
}
