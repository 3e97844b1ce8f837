// Part of the stand-in for Android itself (the host): the phone's screen and touch. It shows the
// page in view (the application's MainPage or its top modal page, through navigation, tabbed and
// flyout pages to the page shown) and the popups above it (Rg.Plugins.Popup's PopupNavigation,
// laid out here in the activity's content bounds) as an indented text tree: type, #name (x:Name,
// else AutomationId or StyleId), "text", state, [disabled]; then the alerts the activity shows. Layouts of Xamarin.Forms itself are
// left out unless named or tappable; their children stand at their level. Lists and collections
// show their items, made from the item template with the item as binding context, as the native
// list would. Touch goes to the top alert, else the top page or popup only; a finger on a view
// (touch, swipe) goes to the app's TouchEffect on it or around it, as Android's platform effect
// would report it, else to the canvas itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.App;
using LanteTor.Touch;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    internal sealed class Screen
    {
        private static readonly FieldInfo _nameScopeValues = typeof(NameScope).GetField("_values", BindingFlags.NonPublic | BindingFlags.Instance);

        private readonly Activity _activity;
        private readonly string _strPngFolder;
        private readonly ConditionalWeakTable<Element, Dictionary<object, Element>> _itemViews = new ConditionalWeakTable<Element, Dictionary<object, Element>>();
        private readonly Dictionary<Element, (Element Owner, object Item, int Index)> _itemOf = new Dictionary<Element, (Element, object, int)>();
        private readonly Dictionary<object, string> _names = new Dictionary<object, string>();
        private object _shownTop;
        private int _iSaved;
        private long _lTouchID;

        public Screen(Activity activity, string strPngFolder)
        {
            _activity = activity;
            _strPngFolder = strPngFolder;
        }

        /// <summary>
        /// A control in the tree, with the control it stands in and whether it can be touched
        /// (it and all around it enabled).
        /// </summary>
        private sealed class Node
        {
            public Element Element;
            public Node Parent;
            public int Depth;
            public bool Enabled;
            public bool Shown;
        }

        /// <summary>
        /// The page in view, then the popups above it, bottom first.
        /// </summary>
        private List<Page> Layers
        {
            get
            {
                var layers = new List<Page>();
                Application application = Application.Current;
                Page page = application?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? application?.MainPage;
                if (page != null)
                    layers.Add(page);
                layers.AddRange(PopupNavigation.Instance.PopupStack);
                return layers;
            }
        }

        /// <summary>
        /// Lays the popups out in the activity's content bounds; true when another page or popup
        /// has come to the top since the last call.
        /// </summary>
        public bool Refresh()
        {
            Rectangle bounds = (_activity as FormsAppCompatActivity)?.ContentBounds ?? new Rectangle();
            foreach (PopupPage popup in PopupNavigation.Instance.PopupStack)
            {
                NativeViews.Attach(popup);
                if (popup.Bounds != bounds)
                    popup.Layout(bounds);
            }

            object top = (object)Alerts.LastOrDefault() ?? Shown(Layers.LastOrDefault());
            bool bChanged = top != _shownTop;
            _shownTop = top;
            return bChanged;
        }

        public void Print(TextWriter writer)
        {
            DisplayInfo display = DeviceDisplay.MainDisplayInfo;
            writer.WriteLine($"== screen {display.Width / display.Density:0}x{display.Height / display.Density:0} dp {display.Orientation.ToString().ToLowerInvariant()}");
            List<Page> layers = Layers;
            if (layers.Count == 0)
                writer.WriteLine("(nothing shown)");
            foreach (Page layer in layers)
            {
                writer.WriteLine(layer is PopupPage ? "-- popup" : "-- page");
                foreach (Node node in Walk(layer).Where(e => e.Shown))
                    writer.WriteLine(new string(' ', node.Depth * 2) + Describe(node));
            }
            foreach (AlertArguments alert in Alerts)
            {
                writer.WriteLine("-- alert");
                writer.WriteLine($"\"{alert.Title}\": \"{alert.Message}\" buttons: \"{alert.Accept}\"" + (alert.Cancel != null ? $" \"{alert.Cancel}\"" : ""));
            }
        }

        private IReadOnlyList<AlertArguments> Alerts
        {
            get { return (_activity as FormsAppCompatActivity)?.Alerts ?? Array.Empty<AlertArguments>(); }
        }

        /// <summary>
        /// Whether strTarget is in view: the type of a page or popup shown, a control named it or
        /// whose text contains it, or text of an alert.
        /// </summary>
        public bool Shows(string strTarget)
        {
            return Alerts.Any(e => $"{e.Title} {e.Message}".IndexOf(strTarget, StringComparison.OrdinalIgnoreCase) >= 0)
                   || Layers.Any(e => Shown(e)?.GetType().Name == strTarget)
                   || Layers.SelectMany(Walk).Any(e => string.Equals(NameOf(e.Element), strTarget, StringComparison.OrdinalIgnoreCase)
                                                       || TextOf(e.Element)?.IndexOf(strTarget, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// Taps the control whose text or name is strTarget (exactly, else containing it), or the
        /// nearest control around it that takes taps.
        /// </summary>
        public void Tap(string strTarget)
        {
            // An alert takes the touches while it shows; its buttons answer it.
            AlertArguments alert = Alerts.LastOrDefault();
            if (alert != null)
            {
                foreach ((string strButton, bool bAccept) in new[] { (alert.Accept, true), (alert.Cancel, false) })
                {
                    if (strButton != null && strButton.Equals(strTarget.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        Console.WriteLine($"[host] tap alert button \"{strButton}\"");
                        ((FormsAppCompatActivity)_activity).Answer(alert, bAccept);
                        return;
                    }
                }
                throw new HostException($"an alert shows: tap \"{alert.Accept}\"" + (alert.Cancel != null ? $" or \"{alert.Cancel}\"" : ""));
            }

            Node node = FindItem(strTarget) ?? Find(strTarget, e => Action(e) != null || Captioned(e) != null);
            // A view that takes no taps itself (a colour or number button view) passes the tap to
            // the first control inside it that does, else to the nearest around it; a label with
            // none of those passes it to the field it captions.
            Node target = Action(node) == node ? node : Walk(Layers.LastOrDefault()).FirstOrDefault(e => IsInside(e, node) && Action(e) == e) ?? Action(node) ?? Captioned(node);
            if (target == null)
                throw new HostException($"{Describe(node)} takes no taps");
            if (!target.Enabled)
                throw new HostException($"{Describe(target)} is disabled");

            Console.WriteLine("[host] tap " + Describe(target));
            switch (target.Element)
            {
                case Button button:
                    button.SendClicked();
                    break;
                case ImageButton imageButton:
                    imageButton.SendClicked();
                    break;
                case Switch switchView:
                    switchView.IsToggled = !switchView.IsToggled;
                    break;
                case CheckBox checkBox:
                    checkBox.IsChecked = !checkBox.IsChecked;
                    break;
                case RadioButton radioButton:
                    radioButton.IsChecked = true;
                    break;
                default:
                    if (_itemOf.TryGetValue(target.Element, out var item))
                    {
                        SelectItem(item.Owner, item.Item, item.Index, target.Element);
                        break;
                    }
                    foreach (TapGestureRecognizer tap in ((View)target.Element).GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        tap.SendTapped((View)target.Element);
                    break;
            }
        }

        /// <summary>
        /// "NAME TEXT": types TEXT into the field NAME (with the focus in it, then Completed), sets a
        /// slider or stepper to the number TEXT, or picks the picker item TEXT.
        /// </summary>
        public void Type(string strArgs)
        {
            string[] parts = strArgs.Split(' ', 2);
            string strText = parts.Length > 1 ? parts[1] : string.Empty;
            Node node = Find(parts[0], e => e.Element is InputView || e.Element is Slider || e.Element is Stepper || e.Element is Picker);
            if (!node.Enabled)
                throw new HostException($"{Describe(node)} is disabled");

            switch (node.Element)
            {
                case InputView field:
                    Focus(field, true);
                    field.SetValueFromRenderer(TextProperty(field), strText);
                    (field as Entry)?.SendCompleted();
                    (field as Editor)?.SendCompleted();
                    (field as SearchBar)?.OnSearchButtonPressed();
                    Focus(field, false);
                    break;
                case Slider slider:
                    slider.Value = Number(strText);
                    break;
                case Stepper stepper:
                    stepper.Value = Number(strText);
                    break;
                case Picker picker:
                    int iIndex = picker.Items.ToList().FindIndex(e => e.Equals(strText, StringComparison.OrdinalIgnoreCase));
                    if (iIndex < 0)
                        throw new HostException($"{Describe(node)} has no item \"{strText}\" ({string.Join(", ", picker.Items)})");
                    picker.SelectedIndex = iIndex;
                    break;
            }
            Console.WriteLine("[host] typed into " + Describe(node));
        }

        /// <summary>
        /// "[NAME] X Y": touches the view NAME, or the only canvas in view, at pixel X,Y: a finger
        /// put down and lifted there.
        /// </summary>
        public void Touch(string strArgs)
        {
            (Node node, SKPoint[] points) = Target(strArgs, 2, "touch [NAME] X Y");
            Finger(node, new[] { points[0], points[0] });
        }

        /// <summary>
        /// "[NAME] X1 Y1 X2 Y2": a finger put down on the view NAME, or the only canvas in view, at
        /// pixel X1,Y1, moved in steps to X2,Y2 and lifted there.
        /// </summary>
        public void Swipe(string strArgs)
        {
            (Node node, SKPoint[] points) = Target(strArgs, 4, "swipe [NAME] X1 Y1 X2 Y2");
            const int iSteps = 8;
            Finger(node, Enumerable.Range(0, iSteps + 1).Select(i => points[0] + new SKPoint((points[1].X - points[0].X) * i / iSteps, (points[1].Y - points[0].Y) * i / iSteps)).Append(points[1]).ToArray());
        }

        /// <summary>
        /// The view a touch command names (or the only canvas in view) and its points in pixels.
        /// </summary>
        private (Node, SKPoint[]) Target(string strArgs, int iNumbers, string strUsage)
        {
            string[] parts = strArgs.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < iNumbers || parts.Length > iNumbers + 1)
                throw new HostException(strUsage);
            double[] numbers = parts.Skip(parts.Length - iNumbers).Select(Number).ToArray();
            SKPoint[] points = Enumerable.Range(0, iNumbers / 2).Select(i => new SKPoint((float)numbers[2 * i], (float)numbers[2 * i + 1])).ToArray();

            List<Node> canvases = Walk(Layers.LastOrDefault()).Where(e => e.Element is SKCanvasView || e.Element is SKGLView).ToList();
            Node node = parts.Length > iNumbers ? Find(parts[0], e => e.Element is View) : canvases.Count == 1 ? canvases[0] : null;
            if (node == null)
                throw new HostException($"{canvases.Count} canvases in view: name one");
            if (!node.Enabled)
                throw new HostException($"{Describe(node)} is disabled");
            return (node, points);
        }

        /// <summary>
        /// One finger on node's view along points (pixels of the view): pressed at the first,
        /// moved through the rest, released at the last. As Android's platform touch effect
        /// reports it, it goes to the app's TouchEffect ("XamarinDocs.TouchEffect") on the view or
        /// the nearest element around it that has one, in device-independent units of that
        /// element; a canvas with no such effect gets the touch itself (SendTouch) at the last point.
        /// </summary>
        private void Finger(Node node, SKPoint[] points)
        {
            double dblScale = Device.Info.ScalingFactor;
            Point offset = Point.Zero;
            for (Node around = node; around != null; around = around.Parent)
            {
                TouchEffect effect = around.Element.Effects.OfType<TouchEffect>().FirstOrDefault();
                if (effect != null)
                {
                    long lID = ++_lTouchID;
                    for (int i = 0; i < points.Length; i++)
                    {
                        TouchActionType type = i == 0 ? TouchActionType.Pressed : i == points.Length - 1 ? TouchActionType.Released : TouchActionType.Moved;
                        var location = new Point(offset.X + points[i].X / dblScale, offset.Y + points[i].Y / dblScale);
                        effect.OnTouchAction(around.Element, new TouchActionEventArgs(lID, type, location, type != TouchActionType.Released));
                    }
                    string strPath = points.Length > 2 ? $"swipe {Describe(node)} from {points[0].X},{points[0].Y} to {points[points.Length - 1].X},{points[points.Length - 1].Y}" : $"touch {Describe(node)} at {points[0].X},{points[0].Y}";
                    Console.WriteLine($"[host] {strPath}: to the touch effect of {Describe(around)}");
                    return;
                }
                if (around.Element is VisualElement visual)
                    offset = new Point(offset.X + visual.X, offset.Y + visual.Y);
            }
            if (!(node.Element is SKCanvasView canvas))
                throw new HostException($"{Describe(node)} takes no touches");

            bool bHandled = canvas.SendTouch(points[points.Length - 1]);
            Console.WriteLine($"[host] touch {Describe(node)} at {points[points.Length - 1].X},{points[points.Length - 1].Y}: {(bHandled ? "handled" : "not handled")}");
        }

        /// <summary>
        /// Asks each canvas in view that paints at every refresh for a paint.
        /// </summary>
        public void PaintRenderLoops()
        {
            foreach (Node node in Layers.SelectMany(Walk))
            {
                if (node.Element is SKGLView glView && glView.HasRenderLoop)
                    glView.InvalidateSurface();
            }
        }

        /// <summary>
        /// Saves what each canvas in view last drew as PNG in strFolder (default: the host's png
        /// folder).
        /// </summary>
        public void Save(string strFolder)
        {
            strFolder = strFolder.Length > 0 ? Path.GetFullPath(strFolder) : _strPngFolder;
            Directory.CreateDirectory(strFolder);
            int iCount = 0;
            foreach (Node node in Layers.SelectMany(Walk))
            {
                SKImage image = (node.Element as SKCanvasView)?.LastImage ?? (node.Element as SKGLView)?.LastImage;
                if (image == null)
                    continue;

                string strPath = Path.Combine(strFolder, $"{++_iSaved:000}-{NameOf(node.Element) ?? node.Element.GetType().Name}.png");
                using (SKData data = image.Encode(SKEncodedImageFormat.Png, 100))
                using (FileStream file = File.Create(strPath))
                {
                    data.SaveTo(file);
                }
                Console.WriteLine($"[host] saved {Describe(node)} to {strPath}");
                iCount++;
            }
            if (iCount == 0)
                Console.WriteLine("[host] no canvas in view has drawn");
        }

        private static double Number(string strText)
        {
            if (!double.TryParse(strText, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double dblValue))
                throw new HostException($"\"{strText}\" is not a number");
            return dblValue;
        }

        private static BindableProperty TextProperty(InputView field)
        {
            switch (field)
            {
                case Entry _:
                    return Entry.TextProperty;
                case Editor _:
                    return Editor.TextProperty;
                default:
                    return InputView.TextProperty;
            }
        }

        /// <summary>
        /// Moves the focus into or out of field; the window's view tree hears of it.
        /// </summary>
        private void Focus(VisualElement field, bool bFocused)
        {
            field.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, bFocused);
            var content = _activity.ContentView;
            content?.ViewTreeObserver.DispatchOnGlobalFocusChange(bFocused ? null : content, bFocused ? content : null);
        }

        private void SelectItem(Element owner, object item, int iIndex, Element view)
        {
            switch (owner)
            {
                case SelectableItemsView collection when collection.SelectionMode == SelectionMode.Single:
                    collection.SelectedItem = item;
                    break;
                case SelectableItemsView collection when collection.SelectionMode == SelectionMode.Multiple:
                    if (!collection.SelectedItems.Remove(item))
                        collection.SelectedItems.Add(item);
                    break;
                case ListView list:
                    list.NotifyRowTapped(iIndex, view as Cell ?? view.Parent as Cell);
                    break;
                default:
                    throw new HostException("the items cannot be selected");
            }
        }

        /// <summary>
        /// The nearest node from node outwards that takes a tap, or null.
        /// </summary>
        private Node Action(Node node)
        {
            for (; node != null; node = node.Parent)
            {
                Element element = node.Element;
                if (element is Button || element is ImageButton || element is Switch || element is CheckBox || element is RadioButton
                    || _itemOf.ContainsKey(element)
                    || (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any()))
                    return node;
            }
            return null;
        }

        private static bool IsInside(Node node, Node around)
        {
            for (; node != null; node = node.Parent)
            {
                if (node.Element == around.Element)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// For a label that takes no taps itself: the field it captions, the first control after
        /// it in its container that takes taps (the box under "Console IP Address"); else null.
        /// </summary>
        private Node Captioned(Node node)
        {
            if (!(node.Element is Label) || node.Parent == null)
                return null;
            List<Node> nodes = Walk(Layers.LastOrDefault());
            int iIndex = nodes.FindIndex(e => e.Element == node.Element);
            for (int i = iIndex + 1; i < nodes.Count && IsWithin(nodes[i], node.Parent.Element); i++)
            {
                if (Action(nodes[i]) == nodes[i])
                    return nodes[i];
            }
            return null;
        }

        private static bool IsWithin(Node node, Element container)
        {
            for (; node.Parent != null; node = node.Parent)
            {
                if (node.Parent.Element == container)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// For "item N [LIST]": item N of the list or collection LIST (by name), or of the first
        /// one in the top page or popup; null for other targets.
        /// </summary>
        private Node FindItem(string strTarget)
        {
            System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(strTarget.Trim(), @"^item (\d+)(?: +#?(.+))?$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (!match.Success || Alerts.Count > 0)
                return null;

            int iIndex = int.Parse(match.Groups[1].Value);
            string strList = match.Groups[2].Success ? match.Groups[2].Value.Trim() : null;
            foreach (Node node in Walk(Layers.LastOrDefault()))
            {
                if (_itemOf.TryGetValue(node.Element, out var item) && item.Index == iIndex
                    && (strList == null || string.Equals(NameOf(item.Owner), strList, StringComparison.OrdinalIgnoreCase)))
                    return node;
            }
            throw new HostException($"no item {iIndex}" + (strList != null ? " in " + strList : "") + " in view");
        }

        /// <summary>
        /// The node in the top page or popup whose text, name or type is strTarget (else whose
        /// text contains it), preferring those that suit.
        /// </summary>
        private Node Find(string strTarget, Func<Node, bool> suits)
        {
            if (Alerts.Count > 0)
                throw new HostException("an alert shows: answer it first");
            strTarget = strTarget.Trim().TrimStart('#');
            if (strTarget.Length == 0)
                throw new HostException("name a control by its text or name");

            List<Node> nodes = Walk(Layers.LastOrDefault());
            // "TYPE:N": the control N (from 0) of that type in view, for controls with no text or
            // name (switches in list items, colour buttons...).
            System.Text.RegularExpressions.Match byType = System.Text.RegularExpressions.Regex.Match(strTarget, @"^(\w+):(\d+)$");
            if (byType.Success)
            {
                return nodes.Where(e => e.Shown && e.Element.GetType().Name.Equals(byType.Groups[1].Value, StringComparison.OrdinalIgnoreCase)).ElementAtOrDefault(int.Parse(byType.Groups[2].Value))
                       ?? throw new HostException($"no {strTarget} in view");
            }
            Func<Node, bool>[] matches =
            {
                e => string.Equals(NameOf(e.Element), strTarget, StringComparison.OrdinalIgnoreCase)
                     || string.Equals(TextOf(e.Element)?.Trim(), strTarget, StringComparison.OrdinalIgnoreCase)
                     || string.Equals(PlaceholderOf(e.Element), strTarget, StringComparison.OrdinalIgnoreCase)
                     || e.Element.GetType().Name == strTarget,
                e => TextOf(e.Element)?.IndexOf(strTarget, StringComparison.OrdinalIgnoreCase) >= 0,
            };
            foreach (Func<Node, bool> match in matches)
            {
                List<Node> found = nodes.Where(match).ToList();
                Node node = found.FirstOrDefault(e => suits(e) && e.Enabled) ?? found.FirstOrDefault(suits);
                if (node != null)
                    return node;
                if (found.Count > 0)
                    throw new HostException($"{Describe(found[0])} cannot take that");
            }
            throw new HostException($"nothing in view is named or reads \"{strTarget}\"");
        }

        /// <summary>
        /// The page a container page shows.
        /// </summary>
        private static Page Shown(Page page)
        {
            switch (page)
            {
                case NavigationPage navigation:
                    return Shown(navigation.CurrentPage);
                case TabbedPage tabbed:
                    return Shown(tabbed.CurrentPage);
                case FlyoutPage flyout:
                    return Shown(flyout.IsPresented ? flyout.Flyout : flyout.Detail);
                default:
                    return page;
            }
        }

        /// <summary>
        /// The visible tree under layer (the page it shows), depth first; names and items are
        /// gathered on the way.
        /// </summary>
        private List<Node> Walk(Page layer)
        {
            var nodes = new List<Node>();
            _itemOf.Clear();
            _names.Clear();
            Page page = Shown(layer);
            if (page != null)
                Walk(page, null, 0, nodes);
            return nodes;
        }

        private void Walk(Element element, Node parent, int iDepth, List<Node> nodes)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            if (NameScope.GetNameScope(element) is NameScope scope && _nameScopeValues?.GetValue(scope) is Dictionary<object, string> values)
            {
                foreach (KeyValuePair<object, string> pair in values)
                    _names[pair.Key] = pair.Value;
            }

            var node = new Node
            {
                Element = element,
                Parent = parent,
                Depth = iDepth,
                Enabled = (parent?.Enabled ?? true) && (!(element is VisualElement visualElement) || visualElement.IsEnabled),
            };
            node.Shown = !(element is Layout && element.GetType().Assembly == typeof(Layout).Assembly)
                         || NameOf(element) != null
                         || Action(node) == node;
            nodes.Add(node);

            foreach (Element child in Children(element))
                Walk(child, node, node.Shown ? iDepth + 1 : iDepth, nodes);
        }

        private IEnumerable<Element> Children(Element element)
        {
            switch (element)
            {
                case ItemsView items:
                    return Items(items, items.ItemsSource, items.ItemTemplate, (view, item) => items.AddLogicalChild(view));
                case ListView list:
                    return Items(list, list.ItemsSource, list.ItemTemplate, (cell, item) => cell.Parent = list);
                case ViewCell cell:
                    return new[] { cell.View };
                default:
                    return ((IElementController)element).LogicalChildren.Where(e => e is VisualElement);
            }
        }

        /// <summary>
        /// The views of a list's items, made once per item from its template (or a text cell of
        /// the item where there is none) with the item as binding context.
        /// </summary>
        private IEnumerable<Element> Items(Element owner, IEnumerable source, DataTemplate template, Action<Element, object> adopt)
        {
            Dictionary<object, Element> views = _itemViews.GetOrCreateValue(owner);
            var shown = new List<Element>();
            int iIndex = 0;
            foreach (object item in source ?? Array.Empty<object>())
            {
                if (item == null)
                    continue;
                if (!views.TryGetValue(item, out Element view))
                {
                    DataTemplate chosen = template is DataTemplateSelector selector ? selector.SelectTemplate(item, owner) : template;
                    view = chosen?.CreateContent() as Element ?? new TextCell { Text = item.ToString() };
                    view.BindingContext = item;
                    adopt(view, item);
                    NativeViews.Attach(view);
                    views[item] = view;
                }
                if (view is View itemView && owner is VisualElement container && container.Width > 0)
                {
                    double dblHeight = itemView.Measure(container.Width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request.Height;
                    var bounds = new Rectangle(0, 0, container.Width, dblHeight);
                    if (itemView.Bounds != bounds)
                        itemView.Layout(bounds);
                }
                _itemOf[view] = (owner, item, iIndex++);
                shown.Add(view);
            }
            // Views of items no longer in the source go, as the native list recycles them.
            foreach (object gone in views.Where(e => !shown.Contains(e.Value)).Select(e => e.Key).ToList())
                views.Remove(gone);
            return shown;
        }

        private string NameOf(Element element)
        {
            if (_names.TryGetValue(element, out string strName))
                return strName;
            if (!string.IsNullOrEmpty(element.AutomationId))
                return element.AutomationId;
            return string.IsNullOrEmpty(element.StyleId) ? null : element.StyleId;
        }

        /// <summary>
        /// The text element shows, with icon-font glyphs (private-use characters) and line breaks
        /// written as escapes, as the tree shows it and as taps name it.
        /// </summary>
        private static string TextOf(Element element)
        {
            string strText = RawTextOf(element);
            if (string.IsNullOrEmpty(strText))
                return strText;
            var text = new System.Text.StringBuilder();
            foreach (char c in strText)
            {
                if (c == '\n')
                    text.Append("\\n");
                else if (c >= '\uE000' && c <= '\uF8FF')
                    text.Append($"\\u{(int)c:x4}");
                else
                    text.Append(c);
            }
            return text.ToString();
        }

        private static string RawTextOf(Element element)
        {
            switch (element)
            {
                case Label label:
                    return label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(e => e.Text)) : label.Text;
                case Button button:
                    return button.Text;
                case InputView field:
                    return field.Text;
                case Picker picker:
                    return picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : null;
                case RadioButton radioButton:
                    return radioButton.Content?.ToString();
                case TextCell cell:
                    return cell.Text;
                case Page page:
                    return page.Title;
                default:
                    return null;
            }
        }

        private static string PlaceholderOf(Element element)
        {
            switch (element)
            {
                case InputView field when field is Entry || field is Editor || field is SearchBar:
                    return (field as Entry)?.Placeholder ?? (field as Editor)?.Placeholder ?? (field as SearchBar)?.Placeholder;
                case Picker picker:
                    return picker.Title;
                default:
                    return null;
            }
        }

        private string Describe(Node node)
        {
            Element element = node.Element;
            var parts = new List<string> { element.GetType().Name };
            string strName = NameOf(element);
            if (strName != null)
                parts.Add("#" + strName);
            string strText = TextOf(element);
            if (!string.IsNullOrEmpty(strText))
                parts.Add("\"" + strText + "\"");
            string strPlaceholder = PlaceholderOf(element);
            if (string.IsNullOrEmpty(strText) && !string.IsNullOrEmpty(strPlaceholder))
                parts.Add($"(hint \"{strPlaceholder}\")");

            switch (element)
            {
                case Entry entry when entry.IsPassword && !string.IsNullOrEmpty(entry.Text):
                    parts[parts.Count - 1] = "\"" + new string('*', entry.Text.Length) + "\"";
                    break;
                case Switch switchView:
                    parts.Add(switchView.IsToggled ? "[on]" : "[off]");
                    break;
                case CheckBox checkBox:
                    parts.Add(checkBox.IsChecked ? "[checked]" : "[unchecked]");
                    break;
                case RadioButton radioButton:
                    parts.Add(radioButton.IsChecked ? "[checked]" : "[unchecked]");
                    break;
                case Slider slider:
                    parts.Add($"[{slider.Value:0.##} of {slider.Minimum:0.##}..{slider.Maximum:0.##}]");
                    break;
                case Stepper stepper:
                    parts.Add($"[{stepper.Value:0.##}]");
                    break;
                case ActivityIndicator indicator:
                    parts.Add(indicator.IsRunning ? "[running]" : "[stopped]");
                    break;
                case Image image:
                    parts.Add(SourceOf(image.Source));
                    break;
                case FFImageLoading.Forms.CachedImage cachedImage:
                    parts.Add(SourceOf(cachedImage.Source));
                    break;
                case WebView webView:
                    parts.Add("<" + ((webView.Source as UrlWebViewSource)?.Url ?? "html") + ">");
                    break;
                case SKCanvasView canvas:
                    parts.Add($"[{Pixels(canvas)} px{(canvas.EnableTouchEvents ? ", touch" : "")}]");
                    break;
                case SKGLView glView:
                    parts.Add($"[{Pixels(glView)} px]");
                    break;
            }
            if (_itemOf.TryGetValue(element, out var item))
            {
                parts.Insert(0, $"item {item.Index}:");
                if ((item.Owner is SelectableItemsView collection && (Equals(collection.SelectedItem, item.Item) || collection.SelectedItems?.Contains(item.Item) == true))
                    || (item.Owner is ListView list && Equals(list.SelectedItem, item.Item)))
                    parts.Add("[selected]");
            }
            if (!node.Enabled)
                parts.Add("[disabled]");
            return string.Join(" ", parts);
        }

        /// <summary>
        /// The size of a canvas's surface: its laid-out size in pixels.
        /// </summary>
        private static string Pixels(View canvas)
        {
            double dblScale = Device.Info.ScalingFactor;
            return $"{Math.Max(0, (int)(canvas.Width * dblScale))}x{Math.Max(0, (int)(canvas.Height * dblScale))}";
        }

        private static string SourceOf(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return "<" + file.File + ">";
                case UriImageSource uri:
                    return "<" + uri.Uri + ">";
                case FFImageLoading.Forms.EmbeddedResourceImageSource resource:
                    return "<" + resource.ResourceName + ">";
                case null:
                    return "<no image>";
                default:
                    return "<" + source.GetType().Name + ">";
            }
        }
    }
}
