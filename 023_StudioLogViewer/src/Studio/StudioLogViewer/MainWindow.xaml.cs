/*
 * Finds a running instance for the channel typed by the user, opens a named-pipe connection to its
 * logger service and streams that service's log lines into a text box. A button click stores the
 * shared channel field and calls Connect, which starts a connector thread. That thread polls
 * CheckForStudio, then retries ConnectWebService, and on success starts Worker on a background
 * thread. Worker first loads every current line through GetLines, then polls GetSize and fetches
 * new lines one at a time with GetLine. The run flag is shared by both threads and ends their
 * loops; a faulted channel sets reconnect and calls Connect again.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Management;
using System.Diagnostics;
using System.Net.Sockets;
using System.ServiceModel;
using System.Runtime.Remoting;
using System.ServiceModel.Channels;


namespace StudioLogViewer {
    using StudioLogViewer.ZaldeTo;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window {

        /// <summary>
        /// Background thread running Worker; a new one is created on each successful connect.
        /// </summary>
        Thread worker;
        /// <summary>
        /// Thread running the search-and-connect sequence built in Connect.
        /// </summary>
        Thread connector;

        /// <summary>
        /// Shared stop flag checked by the connector's loops and Worker's loops; Connect clears it
        /// before stopping old threads and sets it again before starting new ones.
        /// </summary>
        bool run = false;
        /// <summary>
        /// Set when a faulted channel forces a reconnect, so the next Worker writes the new-session
        /// banner once and then clears it.
        /// </summary>
        bool reconnect = false;
        /// <summary>
        /// Held for the whole connector body, so two connect sequences never overlap.
        /// </summary>
        object connectlock = new object();
        /// <summary>
        /// Channel text copied from channelBox; it is matched against process command lines and
        /// also forms part of the pipe address.
        /// </summary>
        string channel = "";

        /// <summary>
        /// Current service proxy, replaced by each ConnectWebService call and used from the worker,
        /// the connector and the UI handlers.
        /// </summary>
        LoggerServiceClient client;

        public MainWindow() {
            InitializeComponent();
        }

        /// <summary>
        /// Builds an unsecured named-pipe binding with one-second open, send and receive timeouts
        /// and the largest allowed message size, so a missing endpoint fails quickly inside the
        /// retry loop.
        /// </summary>
        public bool ConnectWebService() {
            NetNamedPipeBinding binding = new NetNamedPipeBinding();
            binding.Security.Mode = NetNamedPipeSecurityMode.None;
            binding.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
            binding.MaxReceivedMessageSize = Int32.MaxValue;
            binding.SendTimeout = new TimeSpan(0, 0, 1);
            binding.ReceiveTimeout = new TimeSpan(0, 0, 1);
            binding.OpenTimeout = new TimeSpan(0, 0, 1);

            try {
                // The channel text becomes the path segment in front of the service name in the
                // pipe address.
                client = new LoggerServiceClient(binding, new EndpointAddress(String.Format("net.pipe://localhost/{0}/loggerservice/SOAP", channel)));
                try {
                    // Creating the proxy does not contact the service, so GetSize acts as the
                    // probe: only a successful call returns true, and any exception falls through
                    // to false.
                    client.GetSize();
                    return true;
                } catch {
                }
            } catch (Exception) {
            }
            return false;

        }

        /// <summary>
        /// Reports whether a process for the given instance appears to be running; every exception,
        /// including WMI errors, results in false.
        /// </summary>
        public bool CheckForStudio( string instance ) {

            try {
                // The value "controller" only checks that a process with that name exists; any
                // other value inspects the command line of each process with the other name.
                if (instance.Equals("controller")) {
                    Process[] controllerprocess = System.Diagnostics.Process.GetProcessesByName("TALROVIAController");
                    return (controllerprocess.Length > 0);
                } else {
                    Process[] studioprocess = System.Diagnostics.Process.GetProcessesByName("Studio");
                    foreach (Process p in studioprocess) {

                        // The WMI query reads the full command line of one process by its id,
                        // because Process does not expose another process's arguments.
                        using (ManagementObjectSearcher commandLineSearcher =
                            new ManagementObjectSearcher("SELECT CommandLine FROM Win32_Process WHERE ProcessId = " + p.Id.ToString())) {

                            string commandLine;

                            using (var results = commandLineSearcher.Get()) {
                                // Each id yields at most one row; a missing row or a null
                                // CommandLine produces null, and that process is skipped.
                                var cmd = results.Cast<ManagementBaseObject>().SingleOrDefault();
                                commandLine = cmd?["CommandLine"]?.ToString();
                            }

                            if (!String.IsNullOrEmpty(commandLine)) {
                                // Takes the text after the executable name, strips quotes and
                                // outer whitespace and compares it to instance, so a command line
                                // ending in Studio.exe" 2 yields "2". When the fixed file checked
                                // here exists, any process found under that name counts as a
                                // match.
                                if (commandLine.Substring(commandLine.IndexOf("Studio.exe") + ("Studio.exe").Length).Replace("\"", String.Empty).Trim().Equals(instance) || File.Exists( @"C:\4bn\tvz\software\StudioBox\RemoteStudioDisplay.exe" )) {
                                    return true;
                                }
                            }
                        }
                    }
                }
            } catch {
            }
            return false;
        }

        /// <summary>
        /// Stops any previous worker and connector, waiting up to 200 ms for each before aborting
        /// it, then starts a new connector thread. The current button label decides what that
        /// thread does: "Connect" starts the search and connection, and any other label
        /// disconnects.
        /// </summary>
        public void Connect() {

            // Clearing run first lets the old loops exit on their own during the Join wait.
            run = false;
            if (worker != null) {
                worker.Join(200);
                try {
                    worker.Abort();
                } catch {
                }
            }
            if (connector != null) {
                connector.Join(200);
                try {
                    connector.Abort();
                } catch {
                }
            }

            // Set again before the new thread starts, so its loops run.
            run = true;
            connector = new Thread(() => {
                lock (connectlock) { //Serialize
                    string state = "Connect";

                    // Reads the label synchronously on the UI thread, because the label serves as
                    // the connect/disconnect state.
                    ConnectBtn.Dispatcher.Invoke(() => {
                        state = ConnectBtn.Content.ToString();
                    });


                    if (state.Equals("Connect")) {

                        // i cycles through 0 to 3 and adds zero to three dots to the label on each
                        // 500 ms pass.
                        int i = 0;

                        // Wait for instance
                        while (!CheckForStudio(channel) && run) {
                            switch (i) {
                                case 0:
                                    ConnectBtn.Dispatcher.BeginInvoke(new Action(() => { ConnectBtn.Content = String.Format("Searching", channel); }));
                                    i++;
                                    break;
                                case 1:
                                    ConnectBtn.Dispatcher.BeginInvoke(new Action(() => { ConnectBtn.Content = String.Format("Searching.", channel); }));
                                    i++;
                                    break;
                                case 2:
                                    ConnectBtn.Dispatcher.BeginInvoke(new Action(() => { ConnectBtn.Content = String.Format("Searching..", channel); }));
                                    i++;
                                    break;
                                default:
                                    ConnectBtn.Dispatcher.BeginInvoke(new Action(() => { ConnectBtn.Content = String.Format("Searching...", channel); }));
                                    i = 0;
                                    break;
                            }
                            // Polls every 500 ms until the instance is found or run is cleared;
                            // the number of attempts has no limit.
                            Thread.Sleep(500);
                        }

                        i = 0;
                        int count = 0;
                        bool success = false;

                        // Retries every 500 ms while run is set; success holds the result of the
                        // last attempt, so cancelling after a failed attempt leads to Disconnect.
                        while (!(success = ConnectWebService()) && count < 10 && run) {
                            switch (i) {
                                case 0:
                                    ConnectBtn.Dispatcher.BeginInvoke(new Action(() => { ConnectBtn.Content = String.Format("Connecting", channel); }));
                                    i++;
                                    break;
                                case 1:
                                    ConnectBtn.Dispatcher.BeginInvoke(new Action(() => { ConnectBtn.Content = String.Format("Connecting.", channel); }));
                                    i++;
                                    break;
                                case 2:
                                    ConnectBtn.Dispatcher.BeginInvoke(new Action(() => { ConnectBtn.Content = String.Format("Connecting..", channel); }));
                                    i++;
                                    break;
                                default:
                                    ConnectBtn.Dispatcher.BeginInvoke(new Action(() => { ConnectBtn.Content = String.Format("Connecting...", channel); }));
                                    i = 0;
                                    break;
                            }
                            Thread.Sleep(500);
                        }

                        // The UI updates are only queued to the dispatcher from a short-lived
                        // thread. A failing GetLogMetrics call leaves the checkbox hidden.
                        if (success) {
                            new Thread(() => {
                                this.Dispatcher.BeginInvoke(new Action(() => {
                                        this.Title = String.Format("Channel {0} - Log Viewer for Studio", channel );
                                        ClearLogsBtn.Visibility = System.Windows.Visibility.Visible;
                                        ScrollToEndBtn.Visibility = System.Windows.Visibility.Visible;
                                    }));
                                ConnectBtn.Dispatcher.BeginInvoke(new Action(() => { ConnectBtn.Content = String.Format("Disconnect", channel); }));
                                LogMetricCheckBox.Dispatcher.BeginInvoke(new Action(() => { 
                                    try {
                                        LogMetricCheckBox.IsChecked = client.GetLogMetrics();
                                        LogMetricCheckBox.Visibility = System.Windows.Visibility.Visible;
                                    } catch { };
                                }));

                            }).Start();
                            // Marked as a background thread so it does not keep the process alive
                            // on exit.
                            worker = new Thread(Worker);
                            worker.IsBackground = true;
                            worker.Start();
                        } else {
                            // A failed or cancelled connection restores the idle title and label.
                            Disconnect();
                        }
                    } else {
                        // Any label other than "Connect", such as "Disconnect" or a searching
                        // text, makes this click disconnect.
                        Disconnect();
                    }
                }
            });
            connector.IsBackground = true;
            connector.Start();
        }

        /// <summary>
        /// Closes the proxy while ignoring errors, such as a null or faulted client. It then queues
        /// the title and label reset to the UI thread, so it can be called from any thread.
        /// </summary>
        public void Disconnect() {
            try {
                client.Close();
            } catch {
            }
            this.Dispatcher.BeginInvoke(new Action(() => {
                this.Title = "Studio Log Viewer";
                ConnectBtn.Content = String.Format("Connect");
            }));
        }

        /// <summary>
        /// lineno counts the lines already shown and is the index passed to the next GetLine call.
        /// </summary>
        public void Worker() {
            run = true;
            string line = "";
            int lineno = 0;
            // The first load runs synchronously on the UI thread: the banner if this is a
            // reconnect, then every line currently returned by GetLines.
            Logs.Dispatcher.Invoke(() => {
                if (reconnect) {
                    Logs.AppendText(Environment.NewLine + "===============================" + Environment.NewLine);
                    Logs.AppendText("======== NEW  STUDIO SESSION =======" + Environment.NewLine);
                    Logs.AppendText("===============================" + Environment.NewLine + Environment.NewLine);
                    reconnect = false;
                }
                try {
                    foreach (string l in client.GetLines()) {
                        lineno++;
                        Logs.AppendText(l.Trim() + Environment.NewLine);
                        if (!run) {
                            break;
                        }
                    }
                } catch (Exception e) {
                    // A reconnect is chosen by matching the end of the exception message; other
                    // errors are ignored.
                    if (e.Message.EndsWith("Faulted state.")) {
                        reconnect = true;
                        // Forcing the label to "Connect" makes the new connector search and
                        // connect instead of disconnecting.
                        ConnectBtn.Dispatcher.Invoke(() => { ConnectBtn.Content = "Connect"; });
                        Connect();
                    }
                }
                // Leaves the caret at the end, so new lines take the tail-following branch below.
                Logs.ScrollToEnd();
                Logs.SelectionStart = Logs.Text.Length;
            });

            while (run) {
                try {

                    int size = client.GetSize();
                    // Fetches only when the service reports more lines than are shown; for
                    // example, with lineno 40 and size 43 it requests 40, 41 and 42.
                    if (lineno < size) {
                        while (lineno < size && run) {
                            line = client.GetLine(lineno);
                            // A null line does not advance lineno, so the same index is requested
                            // again after 2 ms.
                            if (line != null) {
                                lineno++;
                                Logs.Dispatcher.Invoke(() => {

                                    // A caret at the end means the user is following the tail, so
                                    // the line is appended and the view scrolls.
                                    if (Logs.SelectionStart == Logs.Text.Length) {
                                        Logs.AppendText(line.Trim() + Environment.NewLine);
                                        Logs.ScrollToEnd();
                                    } else {
                                        // Otherwise it saves the caret and selection, rewrites the
                                        // text with the line appended, restores both and scrolls
                                        // to the caret's line, so the view stays where the user is
                                        // reading.
                                        int caret = Logs.SelectionStart;
                                        int selectionlength = Logs.SelectionLength;
                                        Logs.Text += line.Trim() + Environment.NewLine;
                                        Logs.SelectionStart = caret;
                                        Logs.SelectionLength = selectionlength;
                                        int line2 = Logs.GetLineIndexFromCharacterIndex(caret);
                                        try {
                                            Logs.ScrollToLine(line2);
                                        } catch { }
                                    }


                                });
                                Thread.Sleep(2);
                            } else {
                                Thread.Sleep(2);
                            }
                        }

                    } else {
                        Thread.Sleep(2);
                    }
                } catch (Exception e) {
                    // Waits 100 ms after a failed call before the next poll.
                    Thread.Sleep(100);
                    if (e.Message.EndsWith("Faulted state.")) {
                        reconnect = true;
                        ConnectBtn.Dispatcher.Invoke(() => { ConnectBtn.Content = "Connect"; });
                        Connect();
                    }
                }

            }
        }

        /// <summary>
        /// Captures the channel before Connect, because the connector thread reads the field later.
        /// </summary>
        private void ConnectBtn_Click(object sender, RoutedEventArgs e) {
            channel = channelBox.Text;
            Connect();
        }

        private void ScrollToEndBtn_Click(object sender, RoutedEventArgs e) {
            try {
                Logs.ScrollToEnd();
                Logs.SelectionStart = Logs.Text.Length;
            } catch {
            }
        }

        /// <summary>
        /// Purges the service's lines and restarts through Connect with the label forced to
        /// "Connect", so a new Worker reloads from index 0. The view is cleared only if the user
        /// confirms. Any exception, for example when there is no client, skips the remaining steps.
        /// </summary>
        private void ClearLogsBtn_Click(object sender, RoutedEventArgs e) {

            try {
                client.Purge();
                ConnectBtn.Dispatcher.Invoke(() => { ConnectBtn.Content = "Connect"; });
                Connect();
                MessageBoxResult messageBoxResult = MessageBox.Show("Also clear log view?", "", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
                if (messageBoxResult == MessageBoxResult.Yes) {
                    Logs.Dispatcher.Invoke(() => { Logs.Clear(); });
                }
            } catch {
            }

        }

        /// <summary>
        /// Sends the checkbox state to the service and then reads it back, so the box shows the
        /// service's actual value; if a call fails, the box keeps the clicked state.
        /// </summary>
        private void LogMetricCheckBox_Click(object sender, RoutedEventArgs e) {
            if (LogMetricCheckBox.IsChecked == true) {
                try {
                    client.SetLogMetrics(true);
                    LogMetricCheckBox.IsChecked = client.GetLogMetrics();
                } catch {
                }
            } else {
                try {
                    client.SetLogMetrics(false);
                    LogMetricCheckBox.IsChecked = client.GetLogMetrics();
                } catch {
                }
            }

        }

        /// <summary>
        /// Hides the session controls until a connection is made. The first command-line argument,
        /// when present, sets the channel, so an argument of "abc" gives 1.
        /// </summary>
        private void Logs_Loaded(object sender, RoutedEventArgs e) {
            ClearLogsBtn.Visibility = System.Windows.Visibility.Hidden;
            ScrollToEndBtn.Visibility = System.Windows.Visibility.Hidden;
            LogMetricCheckBox.Visibility = System.Windows.Visibility.Hidden;

            string[] ar = System.Environment.GetCommandLineArgs();

            if(ar.Length > 1) {
                int channel = 1;
                if(!Int32.TryParse(ar[1], out channel)) {
                    channel = 1;
                }

                channelBox.Text = channel.ToString();
            }
        }


        /// <summary>
        /// Text that cannot be parsed counts as 1 and becomes 2; results below 1 are raised to 1,
        /// so "-5" gives -4 and then 1.
        /// </summary>
        private void PlusBtn_Click(object sender, RoutedEventArgs e) {
            int channel = 1;
            try {
                channel = Convert.ToInt32(channelBox.Text);
            } catch { };
            channel = channel + 1;
            if (channel < 1) channel = 1;

            try {
                channelBox.Text = channel.ToString();
            } catch { };
        }

        /// <summary>
        /// The value is raised back to 1 when it drops below it, so "1" gives 0 and then 1.
        /// </summary>
        private void MinusBtn_Click(object sender, RoutedEventArgs e) {
            int channel = 1;
            try {
                channel = Convert.ToInt32(channelBox.Text);

            } catch { };

            channel = channel - 1;
            if (channel < 1) channel = 1;

            try {
                channelBox.Text = channel.ToString();
            } catch { };
        }

        /// <summary>
        /// Marks every bubbling key event in the log box as handled; it works with the preview
        /// handler below to keep key presses from editing the log.
        /// </summary>
        private void Logs_KeyDown(object sender, KeyEventArgs e) {
            e.Handled = true;
        }

        /// <summary>
        /// Back, Return and Space are stopped in the preview phase, before the text box can act on
        /// them.
        /// </summary>
        private void Logs_PreviewKeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Back || e.Key == Key.Return || e.Key == Key.Space) {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Cut and Paste are cancelled, but Copy still works.
        /// </summary>
        private void Logs_PreviewExecuted(object sender, ExecutedRoutedEventArgs e) {
            if (e.Command == ApplicationCommands.Cut ||
                e.Command == ApplicationCommands.Paste) {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Starts another copy of this executable with the next channel as its argument; a box
        /// showing "3" starts one with "4", which that copy's Logs_Loaded places in its channel
        /// box.
        /// </summary>
        private void NewInstanceBtn_Click(object sender, RoutedEventArgs e) {

            int channel = 1;
            if(!Int32.TryParse(channelBox.Text, out channel)) {
                channel = 1;
            }
            channel = channel + 1;

            Process.Start(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName, channel.ToString());
        }

        /// <summary>
        /// Clicking the window moves the caret to the end, which makes Worker go back to following
        /// the tail.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e) {
            try { 
                Logs.SelectionStart = Logs.Text.Length;
            } catch {
            }
        }
    }
}
