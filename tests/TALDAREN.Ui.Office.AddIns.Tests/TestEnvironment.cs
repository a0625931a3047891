using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using TALDAREN.Ui.Office.AddIns.Desktop;
using Xunit;

// One collection on xunit's one worker thread (xunit.runner.json): the dialogs share Mono's
// Windows Forms, whose message queues belong to threads.
[assembly: CollectionBehavior(CollectionBehavior.CollectionPerAssembly)]

namespace TALDAREN.Ui.Office.AddIns.Tests
{
    /// <summary>
    /// One Desktop stand-in on a loopback port for the whole run, a conversation store and a filing
    /// store in temporary folders, and a timer to drive the modal dialogs.
    /// </summary>
    public static class TestEnvironment
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "addins-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string Store = Path.Combine(Root, "store");
        public static readonly string Address;
        public static readonly DesktopService Desktop;

        static TestEnvironment()
        {
            // A control would otherwise put its own synchronization context on the test thread,
            // and xunit's continuations posted there would wait for a message loop that never runs.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            // On Mono ApplicationData, and so the conversation store, follows XDG_CONFIG_HOME.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Address = string.Format("net.tcp://localhost:{0}/Desktop", port);
            Environment.SetEnvironmentVariable(OutlookBridgeConstants.URIENV, Address);
            Desktop = new DesktopService(Path.Combine(Path.GetDirectoryName(typeof(TestEnvironment).Assembly.Location), "desktop-data.xml"), Store);
            // Hosted from a thread of its own: a host opened under a test thread's synchronization
            // context would have its calls wait for that thread, which is waiting for them.
            DesktopService desktop = Desktop;
            string address = Address;
            System.Threading.Thread host = new System.Threading.Thread(() => DesktopService.Host(desktop, address));
            host.Start();
            host.Join();
        }

        /// <summary>
        /// Empties the conversation store, which lies under the temporary folder, and forgets the
        /// search, folder and attention-of that an earlier dialog left in the preferences.
        /// </summary>
        public static void Reset()
        {
            OfficeUtil.Preferences.Remove("searchtext");
            OfficeUtil.Preferences.Remove("defaultfolder");
            OfficeUtil.Preferences.Remove("attentionof");
            EmptyConversationStore();
        }

        public static void EmptyConversationStore()
        {
            foreach (string directory in Directory.GetDirectories(MailItemUtil.ConversationDirectory))
            {
                Directory.Delete(directory, true);
            }
        }

        public static string NewFile(string name, string text)
        {
            string directory = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            string path = Path.Combine(directory, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Runs the action on the first shown form of type T (by type name, for Mono's message box)
        /// once the modal loop that is about to start shows it.
        /// </summary>
        public static void WhenShown(string typeName, Action<Form> action)
        {
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == typeName && f.Visible);
                if (form != null)
                {
                    timer.Stop();
                    try
                    {
                        action(form);
                    }
                    catch (Exception exception)
                    {
                        // Out of the modal loop the caller would show it in a message box that
                        // nobody answers: the test fails on what the closed form gave instead.
                        Console.Error.WriteLine(exception);
                        form.Close();
                    }
                }
            };
            timer.Start();
        }

        /// <summary>
        /// A dialog's private control.
        /// </summary>
        public static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Raises a control's event as its own input would, through its protected On... method.
        /// </summary>
        public static void Raise(Control control, string method, EventArgs e)
        {
            control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        /// <summary>
        /// Clicks the item of the context menu that is about to pop up, and returns the list that
        /// the texts of all its items will be added to. Mono's menu loop runs no timers, so a
        /// thread finds the popup and has its own thread click the item.
        /// </summary>
        public static List<string> ChooseFromContextMenu(string itemText)
        {
            List<string> texts = new List<string>();
            Assembly forms = typeof(Form).Assembly;
            new System.Threading.Thread(() =>
            {
                for (int tries = 0; tries < 100 && texts.Count == 0; ++tries)
                {
                    System.Threading.Thread.Sleep(100);
                    IDictionary live = (IDictionary)forms.GetType("System.Windows.Forms.Hwnd").GetField("windows", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                    Hashtable windows;
                    lock (live)
                    {
                        windows = new Hashtable(live);
                    }
                    foreach (object handle in windows.Keys)
                    {
                        Control popup = Control.FromHandle((IntPtr)handle);
                        Menu menu = (popup != null && popup.GetType().Name == "PopUpWindow") ? Field<Menu>(popup, "menu") : null;
                        object tracker = (menu != null) ? typeof(Menu).GetField("tracker", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu) : null;
                        // A popup of an earlier menu may still be there: only the tracking one counts.
                        if (tracker != null && Field<bool>(tracker, "active"))
                        {
                            popup.BeginInvoke((Action)(() =>
                            {
                                foreach (MenuItem item in menu.MenuItems)
                                {
                                    if (item.Text == itemText)
                                    {
                                        item.PerformClick();
                                    }
                                }
                                tracker.GetType().GetMethod("Deactivate", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(tracker, null);
                            }));
                            foreach (MenuItem item in menu.MenuItems)
                            {
                                texts.Add(item.Text);
                            }
                            break;
                        }
                    }
                }
            }).Start();
            return texts;
        }

        /// <summary>
        /// Holds a key down or lets it go as Mono's X11 driver records the keyboard: ModifierKeys
        /// reads the key's entry in the driver's key state table.
        /// </summary>
        public static void HoldKey(Keys key, bool down)
        {
            object keyboard = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11").GetField("Keyboard", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            byte[] states = (byte[])keyboard.GetType().GetField("key_state_table", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(keyboard);
            states[(int)key] = (byte)(down ? 0x80 : 0);
        }

        /// <summary>
        /// Answers the next message box and returns the list that its text will be added to.
        /// </summary>
        public static List<string> AnswerMessageBox(DialogResult answer)
        {
            List<string> texts = new List<string>();
            WhenShown("MessageBoxForm", form =>
            {
                texts.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                form.DialogResult = answer;
            });
            return texts;
        }
    }
}
