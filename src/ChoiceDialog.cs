/*
 * Shows a modal single-choice dialog built at run time and returns the Id of the picked
 * ChoiceItem, or null when nothing is picked. A top-down panel holds the prompt, one radio button
 * per item and a nested OK/Cancel row. The form auto-sizes to fit these controls.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

internal static class ChoiceDialog
{
    public static string Show(IWin32Window owner, string title, string prompt, ChoiceItem[] items, string okText, string cancelText)
    {
        using (Form dialog = new Form())
        {
            dialog.Text = title;
            dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
            dialog.StartPosition = FormStartPosition.CenterParent;
            dialog.MinimizeBox = false;
            dialog.MaximizeBox = false;
            dialog.ShowInTaskbar = false;
            dialog.AutoSize = true;
            dialog.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            dialog.Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point);

            FlowLayoutPanel layout = new FlowLayoutPanel();
            layout.AutoSize = true;
            layout.FlowDirection = FlowDirection.TopDown;
            layout.Padding = new Padding(16);

            Label promptLabel = new Label();
            promptLabel.AutoSize = true;
            promptLabel.Text = prompt;
            promptLabel.Margin = new Padding(0, 0, 0, 10);
            layout.Controls.Add(promptLabel);

            List<RadioButton> radios = new List<RadioButton>();
            foreach (ChoiceItem item in items)
            {
                RadioButton radio = new RadioButton();
                radio.AutoSize = true;
                radio.Text = item.Text;
                radio.Tag = item.Id;
                // Only the first radio added starts checked, so OK always has a selection when
                // items is non-empty. All radios share one parent panel, so WinForms keeps them
                // mutually exclusive.
                radio.Checked = radios.Count == 0;
                radios.Add(radio);
                layout.Controls.Add(radio);
            }

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.AutoSize = true;
            buttons.Margin = new Padding(0, 12, 0, 0);

            Button okButton = new Button();
            okButton.AutoSize = true;
            okButton.Text = okText;
            okButton.DialogResult = DialogResult.OK;
            Button cancelButton = new Button();
            cancelButton.AutoSize = true;
            cancelButton.Text = cancelText;
            cancelButton.DialogResult = DialogResult.Cancel;
            buttons.Controls.Add(okButton);
            buttons.Controls.Add(cancelButton);
            layout.Controls.Add(buttons);

            dialog.Controls.Add(layout);
            // Enter triggers OK and Esc triggers Cancel, and each button's DialogResult closes the
            // modal form with that result.
            dialog.AcceptButton = okButton;
            dialog.CancelButton = cancelButton;

            // Closing the window any other way also gives a non-OK result, and so the method
            // returns null.
            if (dialog.ShowDialog(owner) != DialogResult.OK)
            {
                return null;
            }

            // The radios are read before the using block disposes the form. With an empty items
            // array this loop finds nothing and the method returns null.
            foreach (RadioButton radio in radios)
            {
                if (radio.Checked)
                {
                    return (string)radio.Tag;
                }
            }

            return null;
        }
    }
}
