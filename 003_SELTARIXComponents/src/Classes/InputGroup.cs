/*
 * Describes a titled, collapsible group of inputs with an optional image, description and link.
 * Visibility comes from the IsVisible delegate when one is set and from a stored flag otherwise. A
 * group that is not visible always reads as collapsed.
 */
using System;
using System.Drawing;

namespace SELTARIX.Components.Classes
{
	public class InputGroup
	{
		protected bool matched = false;
		protected bool collapsed = true;

		protected Image image;
		protected Func<bool> isVisible;
		public EventHandler LinkClicked;

		public string Name { get; set; }
		public string Caption { get; set; }
		public string Text { get; set; }
		public string Description { get; set; }

		public bool Matched
		{
			get { return matched; }
			set { matched = value; }
		}
		public bool Collapsed
		{
			// Example: a hidden group whose stored collapsed is false still returns true, and the
			// stored false shows again once the group is visible.
			get { return Visible ? collapsed : true; }
			set { collapsed = value; }
		}
		public void setCollapsed(bool collapsed)
		{
			this.collapsed = collapsed;
		}
		public Image Image
		{
			get { return image; }
			set { image = value; }
		}
		public Func<bool> IsVisible
		{
			get { return isVisible; }
			set { isVisible = value; }
		}
		public bool Visible
		{
			get { return isVisible != null ? isVisible() : visible; }
			set { visible = value; }
		}
		protected bool visible = true;

		public InputGroup() : base()
		{
			Collapsed = true;
		}

		public InputGroup(string name, string caption)
		{
			Name = name;
			Caption = caption;
			Collapsed = true;
		}
		public string LinkText { get; set; }
	}
}
