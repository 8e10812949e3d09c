// The phone's screen as text: the current page's visible views, one a line, numbered where they can be
// tapped or typed into, then any open dialog; Tap and Type find their target by its text or number.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;

public static partial class Phone
{
	class Target
	{
		public string[] Names;
		public Action Tap;
		public Action<string> Type;
	}

	static List<Target> targets = new List<Target>();

	/// <summary>Prints the screen.</summary>
	public static string Screen()
	{
		var text = "app crashed\n";
		Run(() => text = Render());
		return text;
	}

	static string Render()
	{
		targets = new List<Target>();
		if (activity == null || application == null)
			return "(the app is not running)\n";
		if (paused)
			return "(home screen: the app is in the background)\n";
		var sb = new StringBuilder();
		lock (dialogs)
		{
			if (dialogs.Count > 0)
			{
				var dialog = dialogs[0];
				sb.AppendLine("+-- " + dialog.Title);
				if (!string.IsNullOrEmpty(dialog.Message))
					sb.AppendLine("| " + dialog.Message);
				foreach (var button in dialog.Buttons)
					sb.AppendLine("| " + Add(() => { lock (dialogs) dialogs.Remove(dialog); dialog.Answer(button); }, null, button) + "(" + button + ")");
				sb.AppendLine("+--");
				return sb.ToString();
			}
		}
		var page = CurrentPage();
		foreach (var item in page.ToolbarItems)
			sb.AppendLine(Add(() => ((IMenuItemController)item).Activate(), null, item.Text) + "≡ " + item.Text);
		Walk(page, sb, 0);
		return sb.ToString();
	}

	static Page CurrentPage()
	{
		Page page = application.MainPage;
		page.IsPlatformEnabled = true;
		if (page is NavigationPage navigation)
			foreach (var pushed in navigation.Navigation.NavigationStack)
				(page = pushed).IsPlatformEnabled = true;
		return page;
	}

	static string Add(Action tap, Action<string> type, params string[] names)
	{
		targets.Add(new Target { Names = names.Where(n => !string.IsNullOrEmpty(n)).ToArray(), Tap = tap, Type = type });
		return "[" + targets.Count + "] ";
	}

	// The nearest view from this one up that has a tap gesture, as a touch reaches it on the phone
	static Action Tapper(Element element)
	{
		for (var e = element; e != null; e = e.Parent)
			if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
				return () => tap.SendTapped(view);
		return null;
	}

	static string Line(Action tap, string text, params string[] names) => (tap == null ? "    " : Add(tap, null, names)) + text;

	static string FileName(Image image) => (image.Source as FileImageSource)?.File;

	static void Walk(Element element, StringBuilder sb, int depth)
	{
		if (element is VisualElement visual && !visual.IsVisible)
			return;
		var indent = new string(' ', depth);
		switch (element)
		{
			case Label label:
				if (!string.IsNullOrEmpty(label.Text))
					sb.AppendLine(indent + Line(Tapper(label), label.Text, label.Text));
				return;
			case Button button:
				sb.AppendLine(indent + Add(() => ((IButtonController)button).SendClicked(), null, button.Text) + "(" + button.Text + ")");
				return;
			case Entry entry:
				sb.AppendLine(indent + Add(null, t => entry.Text = t, entry.Placeholder) + "[" + entry.Placeholder + "] " + entry.Text);
				return;
			case Image image:
				sb.AppendLine(indent + Line(Tapper(image), "<" + FileName(image) + ">", FileName(image)));
				return;
			case DatePicker date:
				sb.AppendLine(indent + Add(null, t => date.Date = DateTime.ParseExact(t, "yyyy-MM-dd", null)) + "data: " + date.Date.ToString("yyyy-MM-dd"));
				return;
			case TimePicker time:
				sb.AppendLine(indent + Add(null, t => time.Time = TimeSpan.ParseExact(t, @"hh\:mm", null)) + "czas: " + time.Time.ToString(@"hh\:mm"));
				return;
			case ListView list:
				foreach (var item in (list.ItemsSource ?? new object[0]).Cast<object>())
					sb.AppendLine(indent + Row(list, item));
				return;
		}
		foreach (var child in ((IElementController)element).LogicalChildren)
			Walk(child, sb, depth + 1);
	}

	// A list row through the list's ItemTemplate; the row selects its item, its buttons stay buttons
	static string Row(ListView list, object item)
	{
		var pieces = new List<string>();
		var names = new List<string>();
		var number = Add(() => list.SelectedItem = item, null);
		var cell = list.ItemTemplate?.CreateContent() as ViewCell;
		if (cell == null)
			pieces.Add(item.ToString());
		else
		{
			cell.BindingContext = item;
			Pieces(cell.View, pieces, names);
		}
		targets[int.Parse(number.Trim('[', ']', ' ')) - 1].Names = names.ToArray();
		return number + (Equals(list.SelectedItem, item) ? "* " : "") + string.Join("  ", pieces);
	}

	static void Pieces(Element element, List<string> pieces, List<string> names)
	{
		switch (element)
		{
			case Label label:
				pieces.Add(label.Text);
				names.Add(label.Text);
				return;
			case Image image:
				pieces.Add("<" + FileName(image) + ">");
				return;
			case Button button:
				pieces.Add(Add(() => ((IButtonController)button).SendClicked(), null, button.Text) + "(" + button.Text + ")");
				return;
		}
		foreach (var child in ((IElementController)element).LogicalChildren)
			Pieces(child, pieces, names);
	}

	static Target Find(string what, Func<Target, bool> usable)
	{
		var found = int.TryParse(what, out var n) && n >= 1 && n <= targets.Count && usable(targets[n - 1]) ? targets[n - 1] : null;
		return found ?? targets.FirstOrDefault(t => usable(t) && t.Names.Any(name => string.Equals(name.Trim(), what.Trim(), StringComparison.OrdinalIgnoreCase)));
	}

	/// <summary>Taps what the screen shows: a text, an entry's placeholder, an image's file name or a number.</summary>
	public static string Tap(string what)
	{
		var result = "";
		Run(() =>
		{
			Render();
			var target = Find(what, t => t.Tap != null);
			if (target == null)
				result = "nothing to tap: " + what;
			else
				target.Tap();
		});
		Settle();
		return result;
	}

	/// <summary>Types into an entry (by placeholder or number), a date picker (yyyy-MM-dd) or a time picker (HH:mm).</summary>
	public static string Type(string what, string text) => Type(what + " " + text);

	// "WHAT TEXT", where WHAT (a placeholder) may hold spaces: the first WHAT on the screen wins
	static string Type(string line)
	{
		var result = "nothing to type into: " + line;
		Run(() =>
		{
			Render();
			foreach (var i in Enumerable.Range(1, line.Length).Where(i => i == line.Length || line[i] == ' '))
			{
				var target = Find(line.Substring(0, i), t => t.Type != null);
				if (target == null)
					continue;
				try
				{
					target.Type(i == line.Length ? "" : line.Substring(i + 1));
					result = "";
				}
				catch (FormatException)
				{
					result = "a date is yyyy-MM-dd, a time HH:mm";
				}
				return;
			}
		});
		Settle();
		return result;
	}
}
