// Stand-in for the phone: a main thread that runs the real App, shows its current page as text
// and takes a person's commands (type, tap, pick, toggle, back) and answers to alerts.
using App.Escola.Interface;
using Syncfusion.SfBarcode.XForms;
using Syncfusion.SfPdfViewer.XForms;
using Syncfusion.XForms.Buttons;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace App.Escola.Head
{
    public class Phone
    {
        public static string DataFolder { get; private set; }

        static Phone _instance;
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        readonly ConcurrentQueue<object> _alerts = new ConcurrentQueue<object>();
        readonly Thread _mainThread;
        int _busy;
        int _requests;
        Page _shown;
        List<(string Label, object Target)> _targets = new List<(string, object)>();

        public bool Quitting { get; private set; }

        Phone()
        {
            // The app blocks pool threads on its database; enough of them keeps its background
            // loads starting at once, as on a phone.
            ThreadPool.SetMinThreads(64, 64);
            _mainThread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _mainThread.Start();
            Device.PlatformServices = new PlatformServices(this);
            Device.Info = new HeadDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesStore>();
            DependencyService.Register<IPath, HeadPath>();
            DependencyService.Register<IFileSave, HeadFileSave>();
            DependencyService.Register<INotificationsInterface, HeadNotifications>();
            // Dialogs are not drawn. Each one waits in _alerts until Answer sets its result, and
            // the awaiting app code resumes only then.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => _alerts.Enqueue(MainThreadOnly(args)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => _alerts.Enqueue(MainThreadOnly(args)));
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                {
                    listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                    {
                        if (e.Key.EndsWith("HttpRequestOut.Start")) Interlocked.Increment(ref _requests);
                        if (e.Key.EndsWith("HttpRequestOut.Stop")) Interlocked.Decrement(ref _requests);
                    }), (name, a, b) => true);
                }
            }));
        }

        /// <summary>Starts the real App with its data in dataFolder and waits until it settles.</summary>
        public static Phone Start(string dataFolder)
        {
            DataFolder = System.IO.Path.GetFullPath(dataFolder);
            System.IO.Directory.CreateDirectory(DataFolder);
            _instance = _instance ?? new Phone();
            _instance.Quitting = false;
            _instance._shown = null;
            while (_instance._alerts.TryDequeue(out _)) { }
            // As a new process on the phone would, the new start drops the last run's app, so its
            // pages no longer answer the new run's messages.
            _instance.Invoke(() => { Application.Current = null; });
            GC.Collect();
            GC.WaitForPendingFinalizers();
            _instance.Invoke(() => new App());
            _instance.Settle();
            return _instance;
        }

        internal bool OnMainThread => Thread.CurrentThread == _mainThread;

        internal void Post(Action action) => _queue.Add(action);

        /// <summary>As on the phone, a dialog can only be opened from the main thread.</summary>
        object MainThreadOnly(object alert) => OnMainThread ? alert : throw new InvalidOperationException("Only the main thread can open a dialog.");

        internal void Quit() => Quitting = true;

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext(this));
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                Interlocked.Increment(ref _busy);
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // An exception from queued work is printed, and the loop goes on with the next
                    // action. On Android, an unhandled exception on the main thread ends the app.
                    ex = ex.GetBaseException();
                    Console.WriteLine($"[erro] {ex.GetType().Name}: {ex.Message}");
                }
                finally
                {
                    Interlocked.Decrement(ref _busy);
                }
            }
        }

        /// <summary>Runs func on the main thread and waits for it.</summary>
        public T Invoke<T>(Func<T> func)
        {
            if (OnMainThread) return func();
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { result = func(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null) throw error;
            return result;
        }

        public void Invoke(Action action) => Invoke(() => { action(); return 0; });

        /// <summary>
        /// Waits until an alert asks for an answer, or the page has settled: no main-thread work
        /// queued, no request in flight, no loading indicator visible and the same screen for a
        /// while.
        /// </summary>
        public void Settle(int timeoutMs = 60000)
        {
            var clock = Stopwatch.StartNew();
            string last = null;
            var since = clock.ElapsedMilliseconds;
            while (clock.ElapsedMilliseconds < timeoutMs && !Quitting)
            {
                if (!_alerts.IsEmpty) return;
                string screen = null;
                bool loading = false;
                if (_queue.Count == 0 && _busy == 0 && _requests == 0)
                {
                    try { (screen, loading) = Invoke(() => (Render(out bool busy), busy)); }
                    catch (Exception) { screen = null; }
                }

                if (screen == null || loading || screen != last)
                {
                    last = screen;
                    since = clock.ElapsedMilliseconds;
                }
                else if (clock.ElapsedMilliseconds - since >= 300)
                {
                    return;
                }
                Thread.Sleep(20);
            }
        }

        /// <summary>The alert waiting for an answer, as text, or null.</summary>
        public string Alert
        {
            get
            {
                if (!_alerts.TryPeek(out object alert)) return null;
                if (alert is AlertArguments a)
                    return $"{a.Title}: {a.Message} [{string.Join("/", new[] { a.Accept, a.Cancel }.Where(x => x != null))}]";
                var sheet = (ActionSheetArguments)alert;
                return $"{sheet.Title}: [{string.Join("/", sheet.Buttons.Concat(new[] { sheet.Cancel, sheet.Destruction }).Where(x => x != null))}]";
            }
        }

        /// <summary>Answers the waiting alert: its accept text (or 1) accepts, anything else cancels.</summary>
        public void Answer(string answer)
        {
            if (!_alerts.TryDequeue(out object alert)) throw new InvalidOperationException("Nenhum alerta aberto.");
            answer = (answer ?? "").Trim();
            Invoke(() =>
            {
                if (alert is AlertArguments a)
                    a.SetResult(a.Cancel == null || answer == "1" || string.Equals(answer, a.Accept, StringComparison.OrdinalIgnoreCase));
                else
                    ((ActionSheetArguments)alert).SetResult(answer);
            });
            Settle();
        }

        /// <summary>The current page as text, numbering what can be used.</summary>
        public string Screen() => Invoke(() => Render(out bool loading));

        public Page CurrentPage => Invoke(() => Current());

        Page Current()
        {
            var main = Application.Current?.MainPage;
            if (main == null) return null;
            if (main.Navigation.ModalStack.Count > 0) return main.Navigation.ModalStack.Last();
            return main is NavigationPage navigation ? navigation.CurrentPage : main;
        }

        string Render(out bool loading)
        {
            var main = Application.Current?.MainPage;
            var page = Current();
            loading = false;
            if (page == null) return "(sem página)\n";
            // Pages are marked IsPlatformEnabled here rather than by a native renderer.
            main.IsPlatformEnabled = true;
            foreach (var p in main.Navigation.NavigationStack) p.IsPlatformEnabled = true;
            // Appearing and Disappearing are sent here, when a render finds a different current
            // page, rather than by the navigation itself as on the phone. So they fire only once
            // Screen, Run or Settle renders.
            if (page != _shown)
            {
                _shown?.SendDisappearing();
                _shown = page;
                page.SendAppearing();
            }

            var targets = new List<(string, object)>();
            var text = new StringBuilder();
            text.AppendLine($"== {page.Title} ==");
            foreach (var item in page.ToolbarItems)
                Add(text, targets, $"toolbar {item.Text ?? FileName(item.IconImageSource)}", item);
            if (page is ContentPage content && content.Content != null)
                Walk(content.Content, text, targets, "", ref loading);
            _targets = targets;
            return text.ToString();
        }

        static void Add(StringBuilder text, List<(string, object)> targets, string label, object target, string indent = "")
        {
            targets.Add((label, target));
            text.AppendLine($"{indent}[{targets.Count}] {label}");
        }

        static string FileName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.ToString();
                case StreamImageSource _: return "(imagem)";
                default: return null;
            }
        }

        static bool Tappable(Xamarin.Forms.View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        static void Walk(Element element, StringBuilder text, List<(string, object)> targets, string indent, ref bool loading)
        {
            if (element is VisualElement visual && !visual.IsVisible) return;
            switch (element)
            {
                case ActivityIndicator indicator:
                    loading |= indicator.IsRunning;
                    return;
                case Label label:
                    var words = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    if (string.IsNullOrWhiteSpace(words)) return;
                    if (Tappable(label)) Add(text, targets, words, label, indent);
                    else text.AppendLine($"{indent}{words}");
                    return;
                case Entry entry:
                    var value = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text;
                    Add(text, targets, $"{entry.Placeholder}: {value}", entry, indent);
                    return;
                case Button button:
                    Add(text, targets, $"botão {(string.IsNullOrEmpty(button.Text) ? FileName(button.ImageSource) : button.Text)}", button, indent);
                    return;
                case Image image:
                    var source = FileName(image.Source);
                    if (Tappable(image)) Add(text, targets, $"imagem {source}", image, indent);
                    else if (source != null) text.AppendLine($"{indent}imagem: {source}");
                    return;
                case Picker picker:
                    text.AppendLine($"{indent}{picker.Title}: {picker.SelectedItem}");
                    foreach (var item in picker.Items) Add(text, targets, $"opção {item}", (picker, item), indent + "  ");
                    return;
                case SfSwitch sfSwitch:
                    Add(text, targets, $"chave {(sfSwitch.IsOn ? "ligada" : "desligada")}", sfSwitch, indent);
                    return;
                case WebView web:
                    text.AppendLine($"{indent}html: {(web.Source as HtmlWebViewSource)?.Html}");
                    return;
                case SfPdfViewer pdf:
                    text.AppendLine($"{indent}pdf: {(pdf.InputFileStream == null ? "vazio" : pdf.InputFileStream.Length + " bytes")}");
                    return;
                case SfBarcode barcode:
                    text.AppendLine($"{indent}qrcode: {barcode.Text}");
                    return;
                case ListView list:
                    var items = list.TemplatedItems;
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (!(items[i] is ViewCell cell)) continue;
                        var inner = new StringBuilder();
                        var innerTargets = new List<(string, object)>();
                        Walk(cell.View, inner, innerTargets, "", ref loading);
                        var lines = inner.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
                        Add(text, targets, "item " + string.Join(" | ", lines.Where(l => !l.StartsWith("[")).Select(l => l.Trim())), (list, i, cell), indent);
                        foreach (var target in innerTargets) Add(text, targets, target.Item1, target.Item2, indent + "  ");
                    }
                    return;
            }

            if (element is Layout layout)
            {
                foreach (var child in layout.Children) Walk(child, text, targets, indent, ref loading);
            }
        }

        /// <summary>
        /// Runs one command: type TARGET = TEXT, tap TARGET, pick TARGET, toggle TARGET, back.
        /// TARGET is a number of the last screen or the text it shows.
        /// </summary>
        public void Run(string command)
        {
            command = command.Trim();
            var verb = command.Split(' ')[0].ToLowerInvariant();
            var rest = command.Substring(verb.Length).Trim();
            Screen();
            switch (verb)
            {
                case "back":
                    Invoke(() => { Application.Current.MainPage.SendBackButtonPressed(); });
                    break;
                case "type":
                    var parts = rest.Split(new[] { " = " }, 2, StringSplitOptions.None);
                    var entry = (Entry)Find(parts[0].TrimEnd('=', ' '));
                    var typed = parts.Length > 1 ? parts[1] : "";
                    Invoke(() =>
                    {
                        entry.Text = "";
                        foreach (var c in typed) entry.Text = (entry.Text ?? "") + c;
                    });
                    break;
                case "tap":
                case "pick":
                case "toggle":
                    var target = Find(rest);
                    Invoke(() => Use(target));
                    break;
                case "quit":
                    Quit();
                    return;
                default:
                    throw new ArgumentException($"Comando desconhecido: {verb}");
            }
            Settle();
        }

        static void Use(object target)
        {
            switch (target)
            {
                case Button button: button.SendClicked(); break;
                case ToolbarItem item: ((IMenuItemController)item).Activate(); break;
                case SfSwitch sfSwitch: sfSwitch.IsOn = !sfSwitch.IsOn; break;
                case ValueTuple<Picker, string> option: option.Item1.SelectedItem = option.Item2; break;
                case ValueTuple<ListView, int, ViewCell> row: row.Item1.NotifyRowTapped(row.Item2, row.Item3); break;
                case Xamarin.Forms.View view:
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>()) tap.SendTapped(view);
                    break;
            }
        }

        object Find(string target)
        {
            if (int.TryParse(target, out int number) && number >= 1 && number <= _targets.Count)
                return _targets[number - 1].Target;
            var match = _targets.FirstOrDefault(t => string.Equals(Strip(t.Label), target, StringComparison.OrdinalIgnoreCase));
            if (match.Target == null)
                match = _targets.FirstOrDefault(t => t.Label.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0);
            return match.Target ?? throw new ArgumentException($"Nada na tela com \"{target}\".");
        }

        static string Strip(string label)
        {
            foreach (var prefix in new[] { "botão ", "imagem ", "toolbar ", "opção ", "item " })
                if (label.StartsWith(prefix)) return label.Substring(prefix.Length);
            var colon = label.IndexOf(':');
            return colon > 0 ? label.Substring(0, colon) : label;
        }

        class MainThreadContext : SynchronizationContext
        {
            readonly Phone _phone;
            public MainThreadContext(Phone phone) { _phone = phone; }
            public override void Post(SendOrPostCallback d, object state) => _phone.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => _phone.Invoke(() => d(state));
        }

        class Observer<T> : IObserver<T>
        {
            readonly Action<T> _next;
            public Observer(Action<T> next) { _next = next; }
            public void OnCompleted() { }
            public void OnError(Exception error) { }
            public void OnNext(T value) => _next(value);
        }
    }
}
