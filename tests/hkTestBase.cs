/*
 * Shared by the tests: the example program's form, shown on the X display, and the ways a test
 * drives it: pumping messages, rendering a control, raising a protected handler as the windowing
 * system would, and sending real keys with xdotool while the form's own message loop runs.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CustomControls.Example;
using NUnit.Framework;

namespace CustomControls.Tests
{
    public abstract class hkTestBase
    {
        protected ExampleForm Form;

        [SetUp]
        public void OpenForm()
        {
            Form = new ExampleForm();
            Form.StartPosition = FormStartPosition.Manual;
            Form.Location = Point.Empty;
        }

        [TearDown]
        public void CloseForm()
        {
            Form.Close();
            Form.Dispose();
            Pump();
        }

        protected void Show()
        {
            Form.Show();
            Pump();
        }

        protected static void Pump()
        {
            for (int i = 0; i < 10; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// The first control of type T on the form that matches, searched depth first.
        /// </summary>
        protected T Find<T>(Func<T, bool> match = null) where T : Control
        {
            return Find<T>(Form, match ?? (c => true));
        }

        static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                T found = (c is T && match((T)c)) ? (T)c : Find<T>(c, match);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        protected static Bitmap Snap(Control c)
        {
            Bitmap bmp = new Bitmap(c.Width, c.Height);
            c.DrawToBitmap(bmp, new Rectangle(0, 0, c.Width, c.Height));
            return bmp;
        }

        /// <summary>
        /// Calls a protected method, such as a mouse handler, the way the control's window would.
        /// </summary>
        protected static object Call(object target, string name, params object[] args)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == args.Length)
                    {
                        return m.Invoke(target, args);
                    }
                }
            }
            throw new MissingMethodException(target.GetType().Name, name);
        }

        protected static MouseEventArgs Mouse(MouseButtons button, int x, int y)
        {
            return new MouseEventArgs(button, 1, x, y, 0);
        }

        /// <summary>
        /// Shows the form modally and runs the steps 300 ms apart inside its message loop, then
        /// closes it; a step's failure is thrown again once the form has closed.
        /// </summary>
        protected static void Drive(Form form, params Action[] steps)
        {
            Exception failure = null;
            int next = 0;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 300;
            timer.Tick += delegate
            {
                try
                {
                    if (failure == null && next < steps.Length)
                    {
                        steps[next++]();
                        return;
                    }
                }
                catch (Exception e)
                {
                    failure = e;
                }
                timer.Stop();
                form.Close();
            };
            form.Shown += delegate { timer.Start(); };
            form.ShowDialog();
            timer.Dispose();
            if (failure != null)
            {
                throw failure;
            }
        }

        /// <summary>
        /// Starts xdotool to press real keys over the top-left of the screen, where the forms are,
        /// and returns at once so the message loop that is running handles them.
        /// </summary>
        protected static Action Key(string keys)
        {
            return delegate { Process.Start("xdotool", "mousemove 5 5 " + keys); };
        }
    }
}
