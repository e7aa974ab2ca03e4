// Stand-in for the device's screen (continued): what the screen shows. A view's name is its x:Name, found as the
// field XamlG (or the page's own code) keeps for it on the page or on a custom view holding it; only named views in
// the visible tree are listed (and buttons and labels without a name, by their text, and views with a renderer), with
// their kind and text or value (a renderer's drawing), list rows by index with their images, and the toolbar items.
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Rg.Plugins.Popup.Services;

namespace Xamarin.Forms.Platform.Android
{
    public static partial class DeviceScreen
    {
        // The named view (or toolbar item) on the visible page or popup, or null.
        public static Element FindView(string name)
        {
            var page = VisiblePage;
            var found = page == null ? new List<Element>() : NamedViews(page).Where(n => n.Name == name).Select(n => n.View).ToList();
            // A label without a name is found by its text only where no other view has that name.
            return found.FirstOrDefault(v => !(v is Label) || UnnamedName(v) != name) ?? found.FirstOrDefault();
        }

        static T Find<T>(string name) where T : Element
        {
            var view = FindView(name) ?? throw new CommandException($"no view named '{name}' on this screen");
            return view as T ?? throw new CommandException($"{name} is a {view.GetType().Name}, not a {typeof(T).Name}");
        }

        static IEnumerable<ToolbarItem> ToolbarItems()
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                return Enumerable.Empty<ToolbarItem>();
            }
            // The visible page's own items and those of the pages holding it.
            var pages = new List<Page>();
            for (Element element = CurrentPage; element is Page page; element = element.Parent)
            {
                pages.Insert(0, page);
            }
            return pages.SelectMany(p => p.ToolbarItems);
        }

        // The visible named views and toolbar items of a page, in tree order.
        static List<(string Name, Element View)> NamedViews(Page page)
        {
            var names = new Dictionary<Element, string>();
            var found = new List<(string, Element)>();
            Walk(page, names, found);
            foreach (var item in page.ToolbarItems)
            {
                if (names.TryGetValue(item, out string name))
                {
                    found.Add((name, item));
                }
            }
            return found;
        }

        static void Walk(Element element, Dictionary<Element, string> names, List<(string, Element)> found)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            AddFieldNames(element, names);
            if (element is View && (names.TryGetValue(element, out string name) || (name = UnnamedName(element)) != null))
            {
                found.Add((name, element));
            }
            // The rows of lists and carousels are listed with them, by index.
            foreach (var child in Platform.ShownChildren(element))
            {
                Walk(child, names, found);
            }
        }

        // A button without x:Name is known by what it shows: its text, else its image, else (a bare button laid over
        // an image) by the handler its tap runs. A label is known by its text, a view the platform gave a renderer
        // (a custom frame) by its kind.
        static string UnnamedName(Element element)
        {
            if (element is Label label)
            {
                string text = label.Text ?? label.FormattedText?.ToString();
                return string.IsNullOrEmpty(text) ? null : text;
            }
            var button = element as Button;
            if (button == null)
            {
                return element is VisualElement visual && Platform.GetRenderer(visual) != null ? element.GetType().Name : null;
            }
            var clicked = typeof(Button).GetField(nameof(Button.Clicked), BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(button) as Delegate;
            return !string.IsNullOrEmpty(button.Text) ? button.Text : (button.ImageSource as FileImageSource)?.File ?? clicked?.Method.Name;
        }

        // Fields of the app's classes (not of Xamarin.Forms) that hold elements; XamlG's generated fields first.
        static void AddFieldNames(Element element, Dictionary<Element, string> names)
        {
            var fields = new List<FieldInfo>();
            for (Type type = element.GetType(); type != null && type.Assembly != typeof(Element).Assembly; type = type.BaseType)
            {
                fields.AddRange(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => typeof(Element).IsAssignableFrom(f.FieldType)));
            }
            foreach (var field in fields.OrderBy(f => f.IsDefined(typeof(GeneratedCodeAttribute)) ? 0 : 1))
            {
                if (field.GetValue(element) is Element value && !names.ContainsKey(value))
                {
                    string name = field.Name;
                    if (name.StartsWith("<"))
                    {
                        name = name.Substring(1, name.IndexOf('>') - 1);
                    }
                    names[value] = name;
                }
            }
        }

        // The screen: the visible page or top popup, its named views, toolbar and any action sheet waiting.
        public static string Screen()
        {
            var text = new StringBuilder();
            var page = CurrentPage;
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (page == null && popup == null)
            {
                return "(nothing on screen)\n";
            }
            text.AppendLine(popup != null ? $"== popup {Title(popup)} over {Title(page)}" : $"== {Title(page)}");
            foreach (var (name, view) in NamedViews(popup ?? page))
            {
                text.Append("  ").Append(name).Append(": ").AppendLine(Describe(view));
            }
            var toolbar = ToolbarItems().ToList();
            if (toolbar.Count > 0)
            {
                text.AppendLine("  toolbar: " + string.Join(" ", toolbar.Select(t => "[" + ToolbarName(t) + "]")));
            }
            var sheet = WaitingSheet;
            if (sheet != null)
            {
                text.AppendLine(sheet.ToString());
            }
            return text.ToString();
        }

        // A toolbar item is known by its text, else by its icon.
        static string ToolbarName(ToolbarItem item) => string.IsNullOrEmpty(item.Text) ? (item.IconImageSource as FileImageSource)?.File : item.Text;

        static string Title(Page page)
        {
            if (page == null)
            {
                return "(no page)";
            }
            return string.IsNullOrEmpty(page.Title) ? page.GetType().Name : $"{page.Title} [{page.GetType().Name}]";
        }

        static string Describe(Element element)
        {
            string kind = element.GetType().Name;
            string value;
            switch (element)
            {
                case ToolbarItem item:
                    value = Quote(item.Text);
                    break;
                case Label label:
                    value = Quote(label.Text ?? label.FormattedText?.ToString());
                    break;
                case Entry entry:
                    value = Quote(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text);
                    if (string.IsNullOrEmpty(entry.Text) && !string.IsNullOrEmpty(entry.Placeholder))
                    {
                        value += $" (placeholder {Quote(entry.Placeholder)})";
                    }
                    break;
                case InputView input:
                    value = Quote(input.Text);
                    break;
                case Button button:
                    value = string.IsNullOrEmpty(button.Text) ? Source(button.ImageSource) : Quote(button.Text);
                    break;
                case Switch toggle:
                    value = toggle.IsToggled ? "on" : "off";
                    break;
                case Picker picker:
                    value = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count
                        ? $"{Quote(picker.Items[picker.SelectedIndex])} (item {picker.SelectedIndex} of {picker.Items.Count})"
                        : $"(none of {picker.Items.Count} items{(string.IsNullOrEmpty(picker.Title) ? "" : ", " + Quote(picker.Title))})";
                    break;
                case Stepper stepper:
                    value = stepper.Value.ToString();
                    break;
                case DatePicker date:
                    value = date.Date.ToString("yyyy-MM-dd");
                    break;
                case TimePicker time:
                    value = time.Time.ToString("hh\\:mm");
                    break;
                case ImageButton imageButton:
                    value = Source(imageButton.Source);
                    break;
                case Image image:
                    value = Source(image.Source);
                    break;
                case ListView list:
                    value = ListRows(list);
                    break;
                case CarouselView carousel:
                    {
                        var items = Items(carousel.ItemsSource);
                        value = $"{items.Count} items" + string.Concat(items.Select((item, i) =>
                            $"\n    {(i == carousel.Position ? "*" : " ")}[{i}] {TemplateText(carousel.ItemTemplate, item, carousel)}"));
                        break;
                    }
                case SegmentedControl.FormsPlugin.Abstractions.SegmentedControl segments:
                    value = string.Join(" ", segments.Children.Select((o, i) => i == segments.SelectedSegment ? "[" + o.Text + "]" : o.Text));
                    break;
                case Maps.Map map:
                    value = $"{map.Pins.Count} pins" + string.Concat(map.Pins.Select(p => $"\n    {Quote(p.Label)} ({p.Position.Latitude}, {p.Position.Longitude})"));
                    break;
                case ActivityIndicator indicator:
                    value = indicator.IsRunning ? "running" : "stopped";
                    break;
                case VisualElement visual when Platform.GetRenderer(visual) != null:
                    value = "(" + Drawing(visual) + ")";
                    break;
                default:
                    value = Chart(element);
                    break;
            }
            if (element is View view)
            {
                if (!view.IsEnabled)
                {
                    value += " (disabled)";
                }
                if (view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                {
                    value += " (tap)";
                }
            }
            return string.IsNullOrEmpty(value) ? kind : kind + " " + value;
        }

        // What the view's renderer draws on a recording canvas of the view's size, but for strokes in a transparent
        // colour, which leave no mark.
        static string Drawing(VisualElement view)
        {
            double density = Device.Info.ScalingFactor;
            var canvas = new global::Android.Graphics.Canvas((int)(Math.Max(0, view.Width) * density), (int)(Math.Max(0, view.Height) * density));
            Platform.GetRenderer(view).Draw(canvas);
            var marks = canvas.Draws.Where(d => d.Color.A > 0).Select(d => $"rounded rect {d.Color}, stroke {d.StrokeWidth}, radius {d.Rx}");
            return marks.Any() ? string.Join("; ", marks) : "nothing drawn";
        }

        static string Quote(string text) => "\"" + text + "\"";

        static string Source(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                case null:
                    return "(none)";
                default:
                    return source.GetType().Name;
            }
        }

        static string ListRows(ListView list)
        {
            var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            var text = new StringBuilder($"{rows.Count} rows");
            for (int i = 0; i < rows.Count; i++)
            {
                Cell cell = rows[i];
                bool selected = cell.BindingContext != null && Equals(cell.BindingContext, list.SelectedItem);
                text.Append($"\n    {(selected ? "*" : " ")}[{i}] {CellText(cell)}");
            }
            return text.ToString();
        }

        static string CellText(Cell cell)
        {
            string text = null;
            if (cell is TextCell textCell)
            {
                text = string.IsNullOrEmpty(textCell.Detail) ? textCell.Text : textCell.Text + " | " + textCell.Detail;
            }
            else if (cell is ViewCell viewCell && viewCell.View != null)
            {
                var files = new List<string>();
                text = Labels(viewCell.View, files) + string.Concat(files.Select(f => $" ({f})"));
            }
            return string.IsNullOrEmpty(text) ? cell.BindingContext?.ToString() : text;
        }

        // An item as its template shows it: the texts of the template's visible labels bound to the item.
        static string TemplateText(DataTemplate template, object item, BindableObject container)
        {
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(item, container);
            }
            string text = null;
            switch (template?.CreateContent())
            {
                case View view:
                    view.BindingContext = item;
                    text = Labels(view);
                    break;
                case ViewCell cell:
                    cell.BindingContext = item;
                    text = CellText(cell);
                    break;
            }
            return string.IsNullOrEmpty(text) ? item?.ToString() : text;
        }

        // The texts of the visible labels; with files, also the files of the visible images.
        static string Labels(Element element, List<string> files = null)
        {
            var texts = new List<string>();
            CollectLabels(element, texts, files);
            return string.Join(" | ", texts);
        }

        static void CollectLabels(Element element, List<string> texts, List<string> files)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            if (element is Label label)
            {
                string text = label.Text ?? label.FormattedText?.ToString();
                if (!string.IsNullOrEmpty(text))
                {
                    texts.Add(text);
                }
            }
            else if (element is Image image && image.Source is FileImageSource file && files != null)
            {
                files.Add(file.File);
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                CollectLabels(child, texts, files);
            }
        }

        static List<object> Items(IEnumerable source) => source?.Cast<object>().ToList() ?? new List<object>();

        // Microcharts' ChartView (not referenced here): its chart's kind and entries.
        static string Chart(Element element)
        {
            var chart = element.GetType().GetProperty("Chart")?.GetValue(element);
            if (chart == null)
            {
                return null;
            }
            var entries = Items(chart.GetType().GetProperty("Entries")?.GetValue(chart) as IEnumerable);
            return $"{chart.GetType().Name}, {entries.Count} entries" + string.Concat(entries.Select(e =>
                $"\n    {e.GetType().GetProperty("Label")?.GetValue(e)}: {e.GetType().GetProperty("ValueLabel")?.GetValue(e) ?? e.GetType().GetProperty("Value")?.GetValue(e)}"));
        }
    }
}
