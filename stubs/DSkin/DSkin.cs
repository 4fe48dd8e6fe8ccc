// Stand-in for the DSkin UI library: no registry serves it, and its MiniBlink browser is a Windows
// renderer. It renders no HTML. A MiniBlinkForm opens res://ASSEMBLY/Views/NAME.html by requiring
// that embedded view and creating the assembly's MiniBlinkPage class NAME. Lines typed on standard
// input reach the page of the last shown form: "NAME.html" loads that view in the same form (as a
// link does), "Func(arg, ...)" calls the page's [JSFunction] method. Every InvokeJS script is printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace DSkin.DirectUI
{
    [AttributeUsage(AttributeTargets.Method)]
    public class JSFunctionAttribute : Attribute
    {
    }
}

namespace DSkin.Forms
{
    using DSkin.DirectUI;

    public class MiniBlinkPage
    {
        public string Id { get; set; }

        public MiniBlinkForm OwnerForm { get; set; }

        public void InvokeJS(string script)
        {
            OwnerForm.Print("js: " + script);
        }

        public void Invoke(Delegate method)
        {
            if (OwnerForm.IsHandleCreated && OwnerForm.InvokeRequired)
            {
                OwnerForm.Invoke(method);
            }
            else
            {
                method.DynamicInvoke();
            }
        }
    }

    public class MiniBlinkForm : Form
    {
        static readonly List<MiniBlinkForm> shownForms = new List<MiniBlinkForm>();
        static Thread inputReader;
        readonly TextBox output = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical };

        public MiniBlinkPage Page { get; private set; }

        public MiniBlinkForm(string url)
        {
            Controls.Add(output);
            Shown += (sender, e) =>
            {
                shownForms.Remove(this);
                shownForms.Add(this);
                if (inputReader == null)
                {
                    inputReader = new Thread(() => ReadInput(this)) { IsBackground = true };
                    inputReader.Start();
                }
            };
            LoadUrl(url);
        }

        void LoadUrl(string url)
        {
            Match view = Regex.Match(url, @"^res://([^/]+)/Views/(\w+)\.html$");
            Assembly assembly = view.Success ? Assembly.Load(view.Groups[1].Value) : null;
            if (assembly?.GetManifestResourceInfo($"{view.Groups[1].Value}.Views.{view.Groups[2].Value}.html") == null)
            {
                throw new FileNotFoundException("No embedded view for " + url);
            }
            Type pageType = assembly.GetTypes().Single(t => t.Name == view.Groups[2].Value && typeof(MiniBlinkPage).IsAssignableFrom(t));
            Page = (MiniBlinkPage)Activator.CreateInstance(pageType, true);
            Page.OwnerForm = this;
            Text = url;
        }

        /// <summary>
        /// Runs one typed line on this form's page and returns what the called method returned.
        /// </summary>
        public object Run(string line)
        {
            Print(line);
            if (line.EndsWith(".html"))
            {
                LoadUrl($"res://{Page.GetType().Assembly.GetName().Name}/Views/{line}");
                return null;
            }
            Match call = Regex.Match(line, @"^(\w+)\((.*)\);?$");
            List<string> args = Regex.Matches(call.Groups[2].Value, @"'[^']*'|""[^""]*""|[^,\s]+").Cast<Match>().Select(m => m.Value).ToList();
            MethodInfo method = Page.GetType().GetMethods().FirstOrDefault(m => call.Success && m.Name == call.Groups[1].Value
                && m.IsDefined(typeof(JSFunctionAttribute), true) && m.GetParameters().Length == args.Count
                && m.GetParameters().All(p => (p.ParameterType == typeof(string)) == "'\"".IndexOf(args[p.Position][0]) >= 0));
            if (method == null)
            {
                throw new MissingMethodException("No page function for " + line);
            }
            object[] values = method.GetParameters().Select(p => p.ParameterType == typeof(string)
                ? args[p.Position].Substring(1, args[p.Position].Length - 2)
                : Convert.ChangeType(args[p.Position], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            object result;
            try
            {
                result = method.Invoke(Page, values);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
            if (method.ReturnType != typeof(void))
            {
                Print("=> " + result);
            }
            return result;
        }

        internal void Print(string text)
        {
            Console.WriteLine(text);
            output.AppendText(text + Environment.NewLine);
        }

        /// <summary>
        /// Reads standard input; each line runs on the UI thread, on the most recently shown form
        /// that is still visible.
        /// </summary>
        static void ReadInput(Control uiThread)
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string typed = line.Trim();
                uiThread.BeginInvoke(new Action(() =>
                {
                    MiniBlinkForm form = shownForms.LastOrDefault(f => f.Visible);
                    try
                    {
                        form?.Run(typed);
                    }
                    catch (Exception ex)
                    {
                        form.Print("error: " + ex.Message);
                    }
                }));
            }
        }
    }
}
