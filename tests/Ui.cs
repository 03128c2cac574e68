/*
 * Reflection helpers that let tests read private fields, set static fields and call non-public
 * methods, plus Boxes, which runs code that shows modal message boxes and answers each one. The
 * assembly attribute stops xUnit from running tests in parallel, which these tests need since they
 * share the clipboard, static fields, the current directory and open forms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Reaches private members, and answers the message boxes that code under test shows.
    static class Ui
    {
        public const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, Any).GetValue(target);
        }

        public static void Static(Type type, string name, object value)
        {
            type.GetField(name, Any).SetValue(null, value);
        }

        public static object Invoke(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, Any).Invoke(target, args);
        }

        public static object Call(Type type, string method, params object[] args)
        {
            return type.GetMethod(method, Any).Invoke(null, args);
        }

        // Runs the action and returns the text of each message box it shows, answered with answer.
        public static List<string> Boxes(Action action, DialogResult answer = DialogResult.OK)
        {
            var texts = new List<string>();
            var seen = new HashSet<Form>();
            // A Forms timer ticks on this thread while a modal box pumps messages, so the handler
            // can read and close the box before action returns.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (box.GetType().Name != "MessageBoxForm" || !seen.Add(box)) continue;
                    texts.Add(Field<string>(box, "msgbox_text"));
                    // Setting DialogResult closes the modal box, and its Show call returns answer.
                    box.DialogResult = answer;
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Dispose(); }
            return texts;
        }
    }
}
