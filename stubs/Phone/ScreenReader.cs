// Part of the phone: reads the visible elements of a page in visual order, as a renderer would lay them out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace DorraNor.Phone
{
    /// <summary>
    /// A row of a list: a ListView cell or a realized CollectionView item.
    /// </summary>
    sealed class Row
    {
        public ListView List;
        public int Group = -1;
        public int Index;
        public Cell Cell;
        public ItemsView Items;
        public object Item;
    }

    /// <summary>
    /// One visible element; End is the index after its last descendant.
    /// </summary>
    sealed class ScreenItem
    {
        public Element Element;
        public string Line;
        public string Text;
        public string[] Names = Array.Empty<string>();
        public Row Row;
        public int End;
    }

    /// <summary>
    /// Walks a page and lists its visible elements with the line each prints.
    /// </summary>
    sealed class ScreenReader
    {
        static readonly ConditionalWeakTable<Element, List<Realized>> realized = new ConditionalWeakTable<Element, List<Realized>>();
        readonly Dictionary<Element, List<Realized>> used = new Dictionary<Element, List<Realized>>();
        readonly List<ScreenItem> items = new List<ScreenItem>();
        string label;
        bool rowStart;
        int depth;

        public static List<ScreenItem> Read(Element root)
        {
            var reader = new ScreenReader();
            reader.Walk(root, null);
            return reader.items;
        }

        void Walk(Element e, Row row)
        {
            if (e == null || e is VisualElement v && !v.IsVisible)
                return;
            var item = new ScreenItem { Element = e, Row = row };
            items.Add(item);
            switch (e)
            {
                case Label l:
                    item.Text = LabelText(l);
                    if (!string.IsNullOrWhiteSpace(item.Text))
                    {
                        Print(item, Tappable(l) ? $"[Tap {item.Text}]" : item.Text);
                        label = item.Text.Trim().TrimEnd(':', '*').Trim();
                    }
                    break;
                case Button b:
                    item.Text = b.Text;
                    Print(item, $"[Button {b.Text ?? Source(b.ImageSource)}]{State(b)}");
                    break;
                case ImageButton ib:
                    item.Text = Source(ib.Source) ?? ib.AutomationId;
                    Print(item, $"[ImageButton {item.Text}]{State(ib)}");
                    break;
                case Entry en:
                    Field(item, "Entry", en.Placeholder, en.IsPassword ? new string('*', en.Text?.Length ?? 0) : en.Text, en.IsReadOnly);
                    break;
                case Editor ed:
                    Field(item, "Editor", ed.Placeholder, ed.Text, ed.IsReadOnly);
                    break;
                case SearchBar sb:
                    Field(item, "SearchBar", sb.Placeholder, sb.Text, sb.IsReadOnly);
                    break;
                case Switch sw:
                    Field(item, "Switch", null, sw.IsToggled ? "on" : "off", false);
                    break;
                case CheckBox cb:
                    // A tick box with its text to its right in a grid row is named by that text.
                    if (cb.Parent is Grid grid && grid.Children.OfType<Label>().FirstOrDefault(l => Grid.GetRow(l) == Grid.GetRow(cb) && Grid.GetColumn(l) > Grid.GetColumn(cb)) is Label right)
                        label = LabelText(right);
                    Field(item, "CheckBox", null, cb.IsChecked ? "checked" : "unchecked", false);
                    break;
                case RadioButton rb:
                    item.Text = rb.Content is View content ? string.Join(" ", Read(content).Select(i => i.Text).Where(t => t != null)) : rb.Content?.ToString();
                    item.Names = new[] { item.Text, rb.Value?.ToString() }.Where(n => !string.IsNullOrEmpty(n)).ToArray();
                    Print(item, $"[RadioButton {item.Text}: {(rb.IsChecked ? "selected" : "not selected")}]{State(rb)}");
                    break;
                case Picker p:
                    Field(item, "Picker", p.Title, p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "", false);
                    break;
                case DatePicker dp:
                    Field(item, "DatePicker", null, dp.Date.ToString(dp.Format), false);
                    break;
                case TimePicker tp:
                    Field(item, "TimePicker", null, DateTime.Today.Add(tp.Time).ToString(tp.Format), false);
                    break;
                case Image img:
                    item.Text = Source(img.Source);
                    if (item.Text != null)
                        Print(item, Tappable(img) ? $"[Tap image {item.Text}]" : $"[Image {item.Text}]");
                    break;
                case ActivityIndicator ai:
                    if (ai.IsRunning)
                        Print(item, "[busy]");
                    break;
                case ListView lv:
                    ListRows(lv);
                    break;
                case ItemsView iv:
                    ItemRows(iv);
                    break;
                case BoxView _:
                case IndicatorView _:
                    break;
                default:
                    IEnumerable<Element> children = ((IElementController)e).LogicalChildren;
                    if (e is Grid)
                        children = children.OrderBy(c => Grid.GetRow(c)).ThenBy(c => Grid.GetColumn(c));
                    if (!children.Any() && e is View && !(e is Layout))
                        Print(item, $"[{e.GetType().Name}]");
                    foreach (var child in children.ToList())
                        Walk(child, row);
                    break;
            }
            item.End = items.Count;
        }

        void Print(ScreenItem item, string line)
        {
            if (!(item.Element is Label))
                label = null;
            var indent = depth == 0 ? "" : new string(' ', 2 * (depth - 1)) + (rowStart ? "- " : "  ");
            rowStart = false;
            item.Line = indent + line;
        }

        void Field(ScreenItem item, string kind, string placeholder, string value, bool readOnly)
        {
            item.Names = new[] { label, placeholder, item.Element.StyleId, item.Element.AutomationId }
                .Where(n => !string.IsNullOrWhiteSpace(n)).Distinct().ToArray();
            label = null;
            var name = item.Names.Length > 0 ? " " + item.Names[0] : "";
            item.Text = value;
            Print(item, $"[{kind}{name}: {value}]{State((VisualElement)item.Element)}{(readOnly ? " (read-only)" : "")}");
        }

        void StartRow(Action walk)
        {
            depth++;
            rowStart = true;
            label = null;
            walk();
            label = null;
            rowStart = false;
            depth--;
        }

        void ListRows(ListView lv)
        {
            label = null;
            Walk(lv.HeaderElement, null);
            var rows = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
            var groups = lv.IsGroupingEnabled ? Enumerable.Range(0, rows.ListProxy.Count).Select(rows.GetGroup).ToList() : new List<ITemplatedItemsList<Cell>> { rows };
            for (var g = 0; g < groups.Count; g++)
            {
                var group = groups[g];
                if (lv.IsGroupingEnabled)
                    WalkCell(group.HeaderContent, null);
                // Every row of the list is walked and given a cell here, unlike a ListView on a
                // device, where the platform list only creates cells for the rows that scroll into
                // view.
                for (var i = 0; i < group.ListProxy.Count; i++)
                {
                    // With RecycleElement the list makes a new cell on each look; the renderer
                    // keeps the one it shows, so the phone does too.
                    var cell = Reuse(lv, (group.BindingContext, group.ListProxy[i]), null, () => ((IReadOnlyList<Cell>)group)[i]);
                    var row = new Row { List = lv, Group = lv.IsGroupingEnabled ? g : -1, Index = i, Cell = cell };
                    StartRow(() => WalkCell(cell, row));
                }
            }
            Prune(lv, null);
            Walk(lv.FooterElement, null);
        }

        void WalkCell(Cell cell, Row row)
        {
            switch (cell)
            {
                case ViewCell vc:
                    Walk(vc.View, row);
                    break;
                case TextCell tc:
                    foreach (var text in new[] { tc.Text, tc.Detail }.Where(t => !string.IsNullOrEmpty(t)))
                    {
                        var item = new ScreenItem { Element = cell, Row = row, Text = text };
                        items.Add(item);
                        Print(item, text);
                        item.End = items.Count;
                    }
                    break;
            }
        }

        /// <summary>
        /// The element made for key (and template) in an earlier look, else a new one.
        /// </summary>
        T Reuse<T>(Element owner, object key, DataTemplate template, Func<T> create) where T : Element
        {
            var cache = realized.GetOrCreateValue(owner);
            if (!used.TryGetValue(owner, out var inUse))
                used[owner] = inUse = new List<Realized>();
            var found = cache.FirstOrDefault(r => Equals(r.Key, key) && r.Template == template && !inUse.Contains(r));
            if (found == null)
            {
                found = new Realized { Key = key, Template = template, Element = create() };
                cache.Add(found);
            }
            inUse.Add(found);
            return (T)found.Element;
        }

        /// <summary>
        /// Forgets the elements of owner that this look did not use.
        /// </summary>
        void Prune(Element owner, Action<Element> remove)
        {
            var cache = realized.GetOrCreateValue(owner);
            used.TryGetValue(owner, out var inUse);
            foreach (var r in cache.Where(r => inUse == null || !inUse.Contains(r)).ToList())
            {
                remove?.Invoke(r.Element);
                cache.Remove(r);
            }
        }

        void ItemRows(ItemsView view)
        {
            label = null;
            View realize(object key, object context, DataTemplate template)
            {
                if (template is DataTemplateSelector selector)
                    template = selector.SelectTemplate(context, view);
                if (template == null)
                    return new Label { Text = context?.ToString() };
                return Reuse(view, key, template, () =>
                {
                    var content = template.CreateContent();
                    var made = content as View ?? (content as ViewCell)?.View;
                    made.BindingContext = context;
                    view.AddLogicalChild(made);
                    return made;
                });
            }
            if (view is StructuredItemsView structured)
                WalkHeader(structured.Header, structured.HeaderTemplate, "header", realize);
            var list = (view.ItemsSource ?? Array.Empty<object>()).Cast<object>().ToList();
            // Only the item at Position is read, unlike a CarouselView on a device, which lays its
            // items out in a scrolling strip where neighbouring items can also be on screen.
            if (view is CarouselView carousel)
                list = list.Skip(carousel.Position).Take(1).ToList();
            var grouped = view is GroupableItemsView g && g.IsGrouped;
            // All items are realized and walked, unlike a CollectionView on a device, whose
            // platform list only realizes the items currently in view.
            foreach (var entry in list)
            {
                if (grouped)
                    WalkHeader(entry, ((GroupableItemsView)view).GroupHeaderTemplate, "group", realize);
                foreach (var item in grouped ? ((IEnumerable)entry).Cast<object>() : new[] { entry })
                {
                    var row = new Row { Items = view, Item = item };
                    StartRow(() => Walk(realize(item, item, view.ItemTemplate), row));
                }
                if (grouped && ((GroupableItemsView)view).GroupFooterTemplate is DataTemplate footer)
                    Walk(realize(("footer", entry), entry, footer), null);
            }
            if (list.Count == 0)
                WalkHeader(view.EmptyView, view.EmptyViewTemplate, "empty", realize);
            if (view is StructuredItemsView s)
                WalkHeader(s.Footer, s.FooterTemplate, "footer", realize);
            Prune(view, e => view.RemoveLogicalChild(e));
        }

        void WalkHeader(object content, DataTemplate template, string kind, Func<object, object, DataTemplate, View> realize)
        {
            if (content is View header)
                Walk(header, null);
            else if (content != null || template != null)
                Walk(template == null ? new Label { Text = content?.ToString() } : realize((kind, content), content, template), null);
        }

        public static string LabelText(Label l)
        {
            var text = l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text;
            return text == null ? null : Regex.Replace(text, @"\s*\n\s*", " ").Trim();
        }

        public static string Source(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource f: return f.File;
                case UriImageSource u: return u.Uri?.ToString();
                case FontImageSource font: return font.Glyph;
                case null: return null;
                default: return source.GetType().Name.Replace("ImageSource", "").ToLowerInvariant();
            }
        }

        static bool Tappable(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        static string State(VisualElement e) => e.IsEnabled ? "" : " (disabled)";

        sealed class Realized
        {
            public object Key;
            public DataTemplate Template;
            public Element Element;
        }
    }
}
