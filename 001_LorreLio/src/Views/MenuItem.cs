/*
 * Menu entry: title, icon, id, target page type and constructor arguments for it.
 */
using System;

namespace LorreLio.Views
{
	public class MenuItem
	{
		public string Title { get; set; }

		public string IconSource { get; set; }

		public Type TargetType { get; set; }

		public string Id { get; set; }

		public object[] Args { get; set; }
	}
}
