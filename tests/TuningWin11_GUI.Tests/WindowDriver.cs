/*
 * All tests in the assembly run one at a time, because they share environment variables, the
 * script file and Application.OpenForms. While a dialog is modal, the test thread is blocked
 * inside it, so answers can only be given from a Windows Forms timer, which keeps ticking inside
 * the modal message loop. Each action that opens a dialog must therefore be preceded by exactly
 * one queued answer for each dialog it shows. Control lookups walk the form's control tree depth
 * first, and the tests rely on that order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts MainForm as Program does, finds its controls, pumps its messages with a time bound
// and answers its modal dialogs from a timer, in the order they were queued.
internal sealed class WindowDriver : IDisposable
{
    /// <summary>
    /// Each queued action is used once, on the first visible form other than the main window.
    /// </summary>
    private readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
    /// <summary>
    /// A Windows Forms timer ticks on the UI thread, including inside a modal dialog's loop, so it
    /// can answer the dialog.
    /// </summary>
    private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

    public WindowDriver()
    {
        // Work posted to the current synchronization context is delivered through this thread's
        // message pump, which WaitUntil and Pump drive.
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        Form = new MainForm();
        Form.Show();
        // Lets the shown form process its pending messages before tests query its controls.
        Application.DoEvents();
        timer.Interval = 50;
        timer.Tick += AnswerDialog;
        timer.Start();
    }

    public MainForm Form { get; private set; }

    public List<string> DialogTitles { get; } = new List<string>();

    /// <summary>
    /// Log, Options and Languages each return the first control of their type in depth-first order
    /// and throw if the form has none.
    /// </summary>
    public TextBox Log
    {
        get { return Find<TextBox>(Form); }
    }

    public ListBox Options
    {
        get { return Find<ListBox>(Form); }
    }

    public ComboBox Languages
    {
        get { return Find<ComboBox>(Form); }
    }

    public List<string> Texts<T>() where T : Control
    {
        List<string> texts = new List<string>();
        foreach (T control in FindAll<T>(Form))
        {
            texts.Add(control.Text);
        }

        return texts;
    }

    public Button ButtonLabelled(string text)
    {
        foreach (Button button in FindAll<Button>(Form))
        {
            if (button.Text == text)
            {
                return button;
            }
        }

        throw new InvalidOperationException("No button " + text);
    }

    public void Answer(DialogResult result)
    {
        answers.Enqueue(delegate (Form dialog)
        {
            ClickButton(dialog, result);
        });
    }

    public void Choose(int index, DialogResult result)
    {
        answers.Enqueue(delegate (Form dialog)
        {
            // The index counts radio buttons in control-tree order, so index 1 is the second
            // choice.
            FindAll<RadioButton>(dialog)[index].Checked = true;
            ClickButton(dialog, result);
        });
    }

    public AppLanguage Language { get; private set; }

    public void ChooseLanguage(AppLanguage language)
    {
        // This assumes the combo box lists the languages in the enum's order.
        Languages.SelectedIndex = (int)language;
        Language = language;
    }

    public void Click(string key)
    {
        // The label is looked up in the driver's Language, so language changes must go through
        // ChooseLanguage or the lookup finds no button.
        ButtonLabelled(UiText.T(Language, key)).PerformClick();
    }

    public void Run(string optionId)
    {
        // Option ids start at 1 and list indexes at 0, so "7" selects index 6.
        Options.SelectedIndex = int.Parse(optionId) - 1;
        Click("run_button");
    }

    public void WaitUntil(Func<bool> condition)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition())
        {
            // Fails after 30 seconds and includes the log text in the message to help diagnosis.
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "Timed out; log:\n" + Log.Text);
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    public void WaitForAnswers()
    {
        WaitUntil(delegate { return answers.Count == 0; });
        // The queue empties when the last dialog is answered, so pumping a little longer lets the
        // work after that dialog finish.
        Pump(300);
    }

    public void Pump(int milliseconds)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (watch.ElapsedMilliseconds < milliseconds)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    public void Dispose()
    {
        // Stops the timer first so no tick can answer a dialog while the form is being disposed.
        timer.Stop();
        timer.Dispose();
        Form.Dispose();
        Application.DoEvents();
    }

    public static T Find<T>(Control parent) where T : Control
    {
        // Throws ArgumentOutOfRangeException when no control of that type exists.
        return FindAll<T>(parent)[0];
    }

    public static List<T> FindAll<T>(Control parent) where T : Control
    {
        List<T> found = new List<T>();
        foreach (Control child in parent.Controls)
        {
            T match = child as T;
            if (match != null)
            {
                found.Add(match);
            }

            found.AddRange(FindAll<T>(child));
        }

        return found;
    }

    private static void ClickButton(Form dialog, DialogResult result)
    {
        // Mono's MessageBox buttons are told apart by their text; ChoiceDialog's by DialogResult.
        Button chosen = null;
        foreach (Button button in FindAll<Button>(dialog))
        {
            // A button whose text matches the result name is taken at once, even if an earlier
            // button matched by DialogResult.
            if (button.Text == result.ToString())
            {
                chosen = button;
                break;
            }

            // Otherwise the first button whose DialogResult matches is kept as a fallback.
            if (button.DialogResult == result && chosen == null)
            {
                chosen = button;
            }
        }

        if (chosen != null)
        {
            chosen.PerformClick();
            return;
        }

        throw new InvalidOperationException("No " + result + " button in " + dialog.Text);
    }

    private void AnswerDialog(object sender, EventArgs e)
    {
        // With nothing queued, any open dialog stays open, and a wait on it ends only at
        // WaitUntil's time limit.
        if (answers.Count == 0)
        {
            return;
        }

        foreach (Form open in Application.OpenForms)
        {
            // Only one dialog is answered per tick; the title is recorded before the answer closes
            // the dialog.
            if (open != Form && open.Visible)
            {
                DialogTitles.Add(open.Text);
                answers.Dequeue()(open);
                return;
            }
        }
    }
}
