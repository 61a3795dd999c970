/*
 * Hosts a Windows Forms window that runs numbered tuning actions from a batch script placed next
 * to the executable and shows that script's output in a live log. A selected option id is turned
 * into a LaunchContext, which may hold environment values gathered from yes/no or choice dialogs.
 * RunBatchAsync starts cmd.exe with that context and streams stdout and stderr through
 * SanitizeOutput and TranslateBatchLogLine into the log box. The translation step fixes garbled
 * text, maps known Polish script lines to fixed Polish, English or German sentences, and otherwise
 * restores Polish diacritics and substitutes phrases. Option 14 goes to WindowsDebloatAction
 * instead of the script. Two fields are shared across all of this: currentLanguage picks every
 * visible string, and isRunning, set through SetRunningState, blocks a second run or a restart
 * while one is active.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

/// <summary>
/// The single window of the tool. It owns every control as a readonly field, and all work is
/// started from its buttons. currentLanguage and isRunning are the only mutable state. Both are
/// written on the UI thread, either directly or through the BeginInvoke paths in SetRunningState.
/// </summary>
internal sealed class MainForm : Form
{
    /// <summary>
    /// These three constants feed BuildPayPalSupportUri only. Each is passed through
    /// Uri.EscapeDataString there, so they can hold characters such as '@' or '.' without breaking
    /// the query string.
    /// </summary>
    private const string SupportRecipientEmail = "donations@tuning.example";
    private const string SupportDefaultAmount = "10.00";
    private const string SupportCurrency = "PLN";
    /// <summary>
    /// This is an absolute path next to the executable, fixed in the constructor. RunOptionAsync
    /// checks that the file exists before every script run, and RunBatchAsync also uses its folder
    /// as the working directory.
    /// </summary>
    private readonly string batchPath;
    private readonly PictureBox headerLogoBox = new PictureBox();
    private readonly ListBox optionsList = new ListBox();
    private readonly TextBox logBox = new TextBox();
    private readonly Button runButton = new Button();
    private readonly Button restartButton = new Button();
    private readonly Button supportButton = new Button();
    private readonly Button clearButton = new Button();
    private readonly Button closeButton = new Button();
    private readonly Label statusLabel = new Label();
    private readonly Label titleLabel = new Label();
    private readonly Label subtitleLabel = new Label();
    private readonly Label actionsTitleLabel = new Label();
    private readonly Label logTitleLabel = new Label();
    private readonly Label noteLabel = new Label();
    private readonly Label languageLabel = new Label();
    private readonly ComboBox languageCombo = new ComboBox();
    /// <summary>
    /// This field is read by UiText.T calls, by L and by the log translators. Only
    /// LanguageCombo_SelectedIndexChanged changes it, and then it always calls ApplyLanguage so the
    /// UI text and option names follow.
    /// </summary>
    private AppLanguage currentLanguage = AppLanguage.Polish;
    /// <summary>
    /// This is true between the two SetRunningState calls of a run or restart. RunOptionAsync and
    /// RestartWindowsAsync return at once while it is set, which stops a second process from
    /// starting even if a click slips through.
    /// </summary>
    private bool isRunning;

    /// <summary>
    /// The constructor order matters. BuildLayout attaches the combo handlers, so PopulateLanguages
    /// setting SelectedIndex to 0 raises SelectedIndexChanged. That runs ApplyLanguage while the
    /// options list is still empty, so it fills the list with option "1" selected.
    /// PopulateOptions("2") then moves the selection to option 2. The last ApplyLanguage keeps "2"
    /// because it rebuilds from the current selection. The window title assigned first is replaced
    /// by the window_title text when ApplyLanguage runs.
    /// </summary>
    public MainForm()
    {
        Text = "TuningWin11(valmerex)-7.2 25H2 | 09.05.2026";
        StartPosition = FormStartPosition.CenterScreen;
        MinimumSize = new Size(1260, 790);
        Size = new Size(1420, 900);
        BackColor = Color.FromArgb(232, 240, 251);
        Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point);

        // The path is resolved from the base directory and not the current directory, so it still
        // finds the script when the program is started from a shortcut with another working
        // folder.
        batchPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TuningWin11 7.2(valmerex).bat");
        // TryLoadWindowIcon returns null when the logo file is absent, so the form is left without
        // a custom icon instead of throwing.
        Icon = TryLoadWindowIcon();

        // BuildLayout must run first. It creates the combo's event wiring and adds the list and
        // labels to the form before any text is assigned to them.
        BuildLayout();
        PopulateLanguages();
        PopulateOptions("2");
        ApplyLanguage();
    }

    /// <summary>
    /// Builds the whole control tree in code. It has three root rows: a blue header with logo,
    /// titles and language picker; a content row with the action list card on the left and the log
    /// card on the right; and a footer card with the status text and the button strip. Controls
    /// held in fields are styled here, and panels used only for layout are local.
    /// </summary>
    private void BuildLayout()
    {
        TableLayoutPanel root = new TableLayoutPanel();
        root.Dock = DockStyle.Fill;
        root.ColumnCount = 1;
        root.RowCount = 3;
        root.Padding = new Padding(22, 18, 22, 18);
        root.BackColor = BackColor;
        // The header row is fixed at 174 px and the footer at 96 px. The middle row takes 100
        // percent of what remains, so resizing the window only grows or shrinks the list and log
        // area.
        root.RowStyles.Add(new RowStyle(SizeType.Absolute, 174F));
        root.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        root.RowStyles.Add(new RowStyle(SizeType.Absolute, 96F));

        Panel headerPanel = new Panel();
        headerPanel.Dock = DockStyle.Fill;
        headerPanel.Margin = new Padding(0, 0, 0, 16);
        headerPanel.Padding = new Padding(4, 2, 28, 2);
        headerPanel.BackColor = Color.FromArgb(15, 60, 132);

        TableLayoutPanel headerGrid = new TableLayoutPanel();
        headerGrid.Dock = DockStyle.Fill;
        headerGrid.ColumnCount = 3;
        headerGrid.RowCount = 1;
        // The logo column is fixed at 220 px and the language column at 236 px. The title column
        // takes the rest, so long titles get all the extra width.
        headerGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 220F));
        headerGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        headerGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 236F));

        headerLogoBox.Dock = DockStyle.Fill;
        headerLogoBox.SizeMode = PictureBoxSizeMode.Zoom;
        headerLogoBox.Margin = new Padding(0, 0, 4, 0);
        // The image may be null when the logo file is missing. The PictureBox then stays an empty
        // 220 px column and the layout does not shift.
        headerLogoBox.Image = TryLoadLogoImage();

        TableLayoutPanel titlePanel = new TableLayoutPanel();
        titlePanel.Dock = DockStyle.Fill;
        titlePanel.ColumnCount = 1;
        titlePanel.RowCount = 2;
        titlePanel.Margin = new Padding(0, 2, 0, 2);
        titlePanel.RowStyles.Add(new RowStyle(SizeType.Percent, 55F));
        titlePanel.RowStyles.Add(new RowStyle(SizeType.Percent, 45F));

        titleLabel.AutoSize = false;
        titleLabel.Dock = DockStyle.Fill;
        titleLabel.Font = new Font("Segoe UI Semibold", 24F, FontStyle.Bold, GraphicsUnit.Point);
        titleLabel.ForeColor = Color.White;
        titleLabel.Margin = new Padding(0);
        titleLabel.TextAlign = ContentAlignment.BottomLeft;

        subtitleLabel.AutoSize = false;
        subtitleLabel.Dock = DockStyle.Fill;
        subtitleLabel.Font = new Font("Segoe UI", 11.4F, FontStyle.Regular, GraphicsUnit.Point);
        subtitleLabel.ForeColor = Color.FromArgb(220, 233, 250);
        subtitleLabel.Margin = new Padding(0);
        subtitleLabel.TextAlign = ContentAlignment.TopLeft;

        titlePanel.Controls.Add(titleLabel, 0, 0);
        titlePanel.Controls.Add(subtitleLabel, 0, 1);

        TableLayoutPanel rightPanel = new TableLayoutPanel();
        // This panel is anchored top-right and auto-sizes instead of filling, so the label and
        // language box keep their natural size and sit in the upper right corner of the header
        // cell.
        rightPanel.Dock = DockStyle.None;
        rightPanel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        rightPanel.AutoSize = true;
        rightPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        rightPanel.ColumnCount = 1;
        rightPanel.RowCount = 2;
        rightPanel.Margin = new Padding(0, 12, 0, 0);
        rightPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        rightPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));

        languageLabel.AutoSize = true;
        languageLabel.Dock = DockStyle.Fill;
        languageLabel.Font = new Font("Segoe UI Semibold", 10.5F, FontStyle.Bold, GraphicsUnit.Point);
        languageLabel.ForeColor = Color.White;
        languageLabel.Margin = new Padding(0);

        Panel languageHost = new Panel();
        languageHost.Dock = DockStyle.Top;
        languageHost.Width = 218;
        languageHost.Height = 40;
        languageHost.BackColor = Color.FromArgb(163, 191, 230);
        // The host panel's 1 px padding and light-blue back colour show around the white inner
        // panel as a thin border. A flat ComboBox has no border of its own that matches this
        // style.
        languageHost.Padding = new Padding(1);
        languageHost.Margin = new Padding(0, 8, 0, 0);

        Panel comboInnerPanel = new Panel();
        comboInnerPanel.Dock = DockStyle.Fill;
        comboInnerPanel.BackColor = Color.White;
        comboInnerPanel.Padding = new Padding(8, 3, 8, 3);

        languageCombo.DropDownStyle = ComboBoxStyle.DropDownList;
        languageCombo.Dock = DockStyle.Fill;
        languageCombo.FlatStyle = FlatStyle.Flat;
        // Owner drawing makes LanguageCombo_DrawItem paint each entry with its flag. ItemHeight 26
        // gives room for the 14 px flag bitmap plus the margins used there.
        languageCombo.DrawMode = DrawMode.OwnerDrawFixed;
        languageCombo.ItemHeight = 26;
        languageCombo.BackColor = Color.White;
        languageCombo.ForeColor = Color.FromArgb(23, 37, 84);
        languageCombo.Margin = new Padding(0);
        languageCombo.DrawItem += LanguageCombo_DrawItem;
        languageCombo.SelectedIndexChanged += LanguageCombo_SelectedIndexChanged;

        comboInnerPanel.Controls.Add(languageCombo);
        languageHost.Controls.Add(comboInnerPanel);

        rightPanel.Controls.Add(languageLabel, 0, 0);
        rightPanel.Controls.Add(languageHost, 0, 1);

        headerGrid.Controls.Add(headerLogoBox, 0, 0);
        headerGrid.Controls.Add(titlePanel, 1, 0);
        headerGrid.Controls.Add(rightPanel, 2, 0);
        headerPanel.Controls.Add(headerGrid);

        TableLayoutPanel contentGrid = new TableLayoutPanel();
        contentGrid.Dock = DockStyle.Fill;
        contentGrid.ColumnCount = 2;
        contentGrid.RowCount = 1;
        // The action card has a fixed width of 470 px, and the log card takes all remaining width,
        // since log lines are long and do not wrap.
        contentGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 470F));
        contentGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        contentGrid.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));

        Panel actionsCard = CreateCardPanel(new Padding(20, 18, 20, 18));
        actionsCard.Margin = new Padding(0, 0, 18, 0);
        TableLayoutPanel actionsRoot = new TableLayoutPanel();
        actionsRoot.Dock = DockStyle.Fill;
        actionsRoot.ColumnCount = 1;
        actionsRoot.RowCount = 3;
        actionsRoot.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        actionsRoot.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        actionsRoot.RowStyles.Add(new RowStyle(SizeType.AutoSize));

        actionsTitleLabel.AutoSize = true;
        actionsTitleLabel.Font = new Font("Segoe UI Semibold", 13.5F, FontStyle.Bold, GraphicsUnit.Point);
        actionsTitleLabel.ForeColor = Color.FromArgb(15, 23, 42);
        actionsTitleLabel.Margin = new Padding(0, 0, 0, 12);

        optionsList.Dock = DockStyle.Fill;
        optionsList.BorderStyle = BorderStyle.FixedSingle;
        optionsList.Font = new Font("Segoe UI", 10.8F, FontStyle.Regular, GraphicsUnit.Point);
        optionsList.ItemHeight = 25;
        optionsList.HorizontalScrollbar = false;
        // With IntegralHeight off, the list fills its cell exactly and does not snap its height to
        // a whole number of 25 px items.
        optionsList.IntegralHeight = false;
        optionsList.BackColor = Color.White;
        optionsList.ForeColor = Color.FromArgb(30, 41, 59);

        noteLabel.AutoSize = true;
        // A height of 0 in MaximumSize leaves the height open. The auto-sized note therefore wraps
        // at 320 px and grows downward instead of widening the card.
        noteLabel.MaximumSize = new Size(320, 0);
        noteLabel.Font = new Font("Segoe UI", 9.8F, FontStyle.Regular, GraphicsUnit.Point);
        noteLabel.ForeColor = Color.FromArgb(180, 83, 9);
        noteLabel.Margin = new Padding(0, 14, 0, 0);

        actionsRoot.Controls.Add(actionsTitleLabel, 0, 0);
        actionsRoot.Controls.Add(optionsList, 0, 1);
        actionsRoot.Controls.Add(noteLabel, 0, 2);
        actionsCard.Controls.Add(actionsRoot);

        Panel logCard = CreateCardPanel(new Padding(20, 18, 20, 18));
        TableLayoutPanel logRoot = new TableLayoutPanel();
        logRoot.Dock = DockStyle.Fill;
        logRoot.ColumnCount = 1;
        logRoot.RowCount = 2;
        logRoot.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        logRoot.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));

        logTitleLabel.AutoSize = true;
        logTitleLabel.Font = new Font("Segoe UI Semibold", 13.5F, FontStyle.Bold, GraphicsUnit.Point);
        logTitleLabel.ForeColor = Color.FromArgb(15, 23, 42);
        logTitleLabel.Margin = new Padding(0, 0, 0, 12);

        logBox.Dock = DockStyle.Fill;
        logBox.Multiline = true;
        logBox.ScrollBars = ScrollBars.Both;
        logBox.ReadOnly = true;
        // Word wrap is off and both scrollbars are on, so each script line stays on one visual
        // line and long lines scroll sideways.
        logBox.WordWrap = false;
        logBox.BorderStyle = BorderStyle.FixedSingle;
        logBox.BackColor = Color.FromArgb(249, 252, 255);
        logBox.ForeColor = Color.FromArgb(30, 41, 59);
        logBox.Font = new Font("Consolas", 10.2F, FontStyle.Regular, GraphicsUnit.Point);

        logRoot.Controls.Add(logTitleLabel, 0, 0);
        logRoot.Controls.Add(logBox, 0, 1);
        logCard.Controls.Add(logRoot);

        contentGrid.Controls.Add(actionsCard, 0, 0);
        contentGrid.Controls.Add(logCard, 1, 0);

        Panel footerCard = CreateCardPanel(new Padding(16, 14, 16, 14));
        footerCard.Margin = new Padding(0, 16, 0, 0);
        TableLayoutPanel footerRoot = new TableLayoutPanel();
        footerRoot.Dock = DockStyle.Fill;
        footerRoot.ColumnCount = 2;
        footerRoot.RowCount = 1;
        footerRoot.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        // The button column auto-sizes to the flow panel's width, and the status column gets
        // whatever is left.
        footerRoot.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

        statusLabel.AutoSize = true;
        statusLabel.Dock = DockStyle.Left;
        statusLabel.Font = new Font("Segoe UI", 10.2F, FontStyle.Regular, GraphicsUnit.Point);
        statusLabel.ForeColor = Color.FromArgb(71, 85, 105);
        statusLabel.Margin = new Padding(4, 13, 0, 0);

        FlowLayoutPanel footerButtons = new FlowLayoutPanel();
        footerButtons.AutoSize = true;
        footerButtons.WrapContents = false;
        footerButtons.FlowDirection = FlowDirection.LeftToRight;
        footerButtons.Dock = DockStyle.Right;
        footerButtons.Margin = new Padding(0);

        // The primary button has a fixed size of 216 x 46. The secondary buttons take the widths
        // passed here: 272 for restart, 162 for support, 138 for clear and 118 for close. These
        // fixed sizes are why the buttons do not resize with translated text.
        ConfigurePrimaryButton(runButton);
        runButton.Click += RunButton_Click;
        ConfigureSecondaryButton(restartButton, 272);
        restartButton.Click += RestartButton_Click;
        restartButton.Font = new Font("Segoe UI Semibold", 10F, FontStyle.Bold, GraphicsUnit.Point);
        restartButton.TextAlign = ContentAlignment.MiddleCenter;
        ConfigureSecondaryButton(supportButton, 162);
        supportButton.Click += SupportButton_Click;
        ConfigureSecondaryButton(clearButton, 138);
        clearButton.Click += ClearButton_Click;
        ConfigureSecondaryButton(closeButton, 118);
        closeButton.Click += CloseButton_Click;

        // The add order is the on-screen order from left to right, because the flow panel lays out
        // LeftToRight without wrapping.
        footerButtons.Controls.Add(runButton);
        footerButtons.Controls.Add(restartButton);
        footerButtons.Controls.Add(supportButton);
        footerButtons.Controls.Add(clearButton);
        footerButtons.Controls.Add(closeButton);

        footerRoot.Controls.Add(statusLabel, 0, 0);
        footerRoot.Controls.Add(footerButtons, 1, 0);
        footerCard.Controls.Add(footerRoot);

        root.Controls.Add(headerPanel, 0, 0);
        root.Controls.Add(contentGrid, 0, 1);
        root.Controls.Add(footerCard, 0, 2);
        Controls.Add(root);
    }

    /// <summary>
    /// Adds the three languages in a fixed order, each with a flag bitmap drawn in code. Setting
    /// SelectedIndex to 0 fires SelectedIndexChanged, so this call also applies the Polish texts.
    /// </summary>
    private void PopulateLanguages()
    {
        languageCombo.Items.Clear();
        languageCombo.Items.Add(new LanguageItem(AppLanguage.Polish, "Polski", CreateFlagBitmap(AppLanguage.Polish)));
        languageCombo.Items.Add(new LanguageItem(AppLanguage.English, "English", CreateFlagBitmap(AppLanguage.English)));
        languageCombo.Items.Add(new LanguageItem(AppLanguage.German, "Deutsch", CreateFlagBitmap(AppLanguage.German)));
        languageCombo.SelectedIndex = 0;
    }

    /// <summary>
    /// Rebuilds the list with ids "1" to "14". The names come from UiText.GetOptionName for the
    /// current language. The entry whose Id equals selectedId is then selected.
    /// </summary>
    private void PopulateOptions(string selectedId)
    {
        optionsList.Items.Clear();
        for (int optionNumber = 1; optionNumber <= 14; optionNumber++)
        {
            string id = optionNumber.ToString();
            optionsList.Items.Add(new ScriptOption(id, UiText.GetOptionName(currentLanguage, id)));
        }

        // If no entry matches selectedId, index 0 (option "1") is selected. For example,
        // PopulateOptions("99") selects option 1. So after a rebuild something is always selected,
        // and RunSelectedOptionAsync only shows its warning if the selection is cleared some other
        // way.
        int selectedIndex = 0;
        for (int i = 0; i < optionsList.Items.Count; i++)
        {
            ScriptOption item = optionsList.Items[i] as ScriptOption;
            if (item != null && item.Id == selectedId)
            {
                selectedIndex = i;
                break;
            }
        }

        optionsList.SelectedIndex = selectedIndex;
    }

    /// <summary>
    /// Reassigns every visible string for currentLanguage, including resetting the status to
    /// status_ready. It then rebuilds the option list so the option names change too.
    /// </summary>
    private void ApplyLanguage()
    {
        Text = UiText.T(currentLanguage, "window_title");
        titleLabel.Text = UiText.T(currentLanguage, "hero_title");
        subtitleLabel.Text = UiText.T(currentLanguage, "hero_subtitle");
        actionsTitleLabel.Text = UiText.T(currentLanguage, "actions_title");
        logTitleLabel.Text = UiText.T(currentLanguage, "log_title");
        noteLabel.Text = UiText.T(currentLanguage, "restart_note");
        languageLabel.Text = UiText.T(currentLanguage, "language_label");
        runButton.Text = UiText.T(currentLanguage, "run_button");
        restartButton.Text = UiText.T(currentLanguage, "restart_button");
        supportButton.Text = UiText.T(currentLanguage, "support_button");
        clearButton.Text = UiText.T(currentLanguage, "clear_button");
        closeButton.Text = UiText.T(currentLanguage, "close_button");
        statusLabel.Text = UiText.T(currentLanguage, "status_ready");

        ScriptOption selected = optionsList.SelectedItem as ScriptOption;
        // The selected id is read before PopulateOptions clears the list, so the same option stays
        // selected across a language switch. On the first call nothing is selected yet, so "1" is
        // used.
        PopulateOptions(selected != null ? selected.Id : "1");
    }

    /// <summary>
    /// async void is the form event handlers must take. RunOptionAsync catches errors from the
    /// script run inside its own try block, and this handler adds no catch of its own.
    /// </summary>
    private async void RunButton_Click(object sender, EventArgs e)
    {
        await RunSelectedOptionAsync();
    }

    private async void RestartButton_Click(object sender, EventArgs e)
    {
        await RestartWindowsAsync();
    }

    private void SupportButton_Click(object sender, EventArgs e)
    {
        OpenSupportLink();
    }

    private void ClearButton_Click(object sender, EventArgs e)
    {
        // This only clears the visible text. Anything still queued through AppendLog's BeginInvoke
        // will still appear afterwards.
        logBox.Clear();
    }

    private void CloseButton_Click(object sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// selected is null when the combo has no selection. In that case the language is left
    /// unchanged and no texts are reapplied.
    /// </summary>
    private void LanguageCombo_SelectedIndexChanged(object sender, EventArgs e)
    {
        LanguageItem selected = languageCombo.SelectedItem as LanguageItem;
        if (selected == null)
        {
            return;
        }

        currentLanguage = selected.Language;
        ApplyLanguage();
    }

    /// <summary>
    /// With DrawMode.OwnerDrawFixed this handler paints every entry, both in the drop-down and in
    /// the closed box. The background and focus rectangle come from the event args, so the
    /// selection highlight still shows.
    /// </summary>
    private void LanguageCombo_DrawItem(object sender, DrawItemEventArgs e)
    {
        e.DrawBackground();
        // Index is -1 when the closed box is drawn with no selection. After the background is
        // painted the method returns, which avoids indexing Items out of range.
        if (e.Index < 0 || e.Index >= languageCombo.Items.Count)
        {
            return;
        }

        LanguageItem item = languageCombo.Items[e.Index] as LanguageItem;
        if (item == null)
        {
            return;
        }

        Rectangle bounds = e.Bounds;
        // The flag sits at 6 px from the left and 5 px from the top in a 20x14 box, which is the
        // bitmap size, so it draws without scaling. The text starts at 34 px, leaving a gap after
        // the flag, and its width is reduced by 40 to balance the left offset.
        Rectangle flagRect = new Rectangle(bounds.Left + 6, bounds.Top + 5, 20, 14);
        Rectangle textRect = new Rectangle(bounds.Left + 34, bounds.Top, bounds.Width - 40, bounds.Height);

        if (item.Flag != null)
        {
            e.Graphics.DrawImage(item.Flag, flagRect);
            e.Graphics.DrawRectangle(Pens.Silver, flagRect);
        }

        TextRenderer.DrawText(
            e.Graphics,
            item.Label,
            e.Font,
            textRect,
            Color.FromArgb(23, 37, 84),
            TextFormatFlags.VerticalCenter);

        e.DrawFocusRectangle();
    }

    /// <summary>
    /// Warns and returns when the list has no ScriptOption selected. Otherwise it hands the option
    /// to RunOptionAsync, which does all further checks.
    /// </summary>
    private async Task RunSelectedOptionAsync()
    {
        ScriptOption option = optionsList.SelectedItem as ScriptOption;
        if (option == null)
        {
            MessageBox.Show(this, UiText.T(currentLanguage, "select_option_body"), UiText.T(currentLanguage, "select_option_title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        await RunOptionAsync(option);
    }

    /// <summary>
    /// The order is: the re-entry guard, the special case for option 14, the check that the batch
    /// file exists, the dialogs in BuildLaunchContext, and only then the running state and the
    /// process. A cancel in any dialog returns before anything is logged or disabled.
    /// </summary>
    private async Task RunOptionAsync(ScriptOption option)
    {
        if (isRunning)
        {
            return;
        }

        // Option 14 does not use the batch file, so it is confirmed and run even when the script
        // is missing. Any answer other than Yes, including closing the box, cancels it.
        if (option.Id == "14")
        {
            DialogResult debloatConfirmation = MessageBox.Show(
                this,
                UiText.T(currentLanguage, "debloat_confirm_body"),
                UiText.T(currentLanguage, "debloat_confirm_title"),
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning);
            if (debloatConfirmation != DialogResult.Yes)
            {
                return;
            }

            await RunGuiDebloatAsync(option);
            return;
        }

        // The existence check comes before BuildLaunchContext, so the user is not asked option
        // questions for a script that cannot start.
        if (!File.Exists(batchPath))
        {
            MessageBox.Show(this, UiText.T(currentLanguage, "missing_batch_body"), UiText.T(currentLanguage, "missing_batch_title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }

        // A null context means the user cancelled a choice dialog for option 7 or 11. The run is
        // dropped silently.
        LaunchContext context = BuildLaunchContext(option);
        if (context == null)
        {
            return;
        }

        // The status format gets the option id as {0}, and the log start line gets the id and the
        // option name as {0} and {1}. The same texts are used by RunGuiDebloatAsync, so both paths
        // log runs alike.
        SetRunningState(true, string.Format(UiText.T(currentLanguage, "status_running"), option.Id));
        AppendLog("=== " + string.Format(UiText.T(currentLanguage, "log_start"), option.Id, option.Name) + " ===");

        try
        {
            // RunBatchAsync returns only after the process has exited and both output streams have
            // delivered their final line. The end marker is therefore always logged after the last
            // script line.
            await RunBatchAsync(context);
            AppendLog("=== " + string.Format(UiText.T(currentLanguage, "log_end"), option.Id) + " ===");
            SetRunningState(false, UiText.T(currentLanguage, "status_done"));
        }
        catch (Exception ex)
        {
            AppendLog("[ERROR] " + ex.Message);
            SetRunningState(false, UiText.T(currentLanguage, "status_error"));
            MessageBox.Show(this, ex.Message, UiText.T(currentLanguage, "run_error_title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Gathers the per-option answers the script reads as environment variables. Option 2 asks
    /// three yes/no questions, option 6 asks one, and options 7 and 11 each show a three-way
    /// choice. Every other id gets an empty environment set. Only options 7 and 11 can cancel;
    /// answering No just stores "N".
    /// </summary>
    private LaunchContext BuildLaunchContext(ScriptOption option)
    {
        LaunchContext context = new LaunchContext(option.Id);

        switch (option.Id)
        {
            case "2":
                // AskYesNo stores "T" or "N". The same pair is used by the script's own T/N
                // prompts, as the translated prompt texts further down show.
                context.EnvironmentValues["GUI_GODMODE"] = AskYesNo(UiText.T(currentLanguage, "question_godmode"));
                context.EnvironmentValues["GUI_TASKBAR_LEFT"] = AskYesNo(UiText.T(currentLanguage, "question_taskbar_left"));
                context.EnvironmentValues["GUI_DISABLE_WINDOWS_UPDATE"] = AskYesNo(UiText.T(currentLanguage, "question_windows_update"));
                break;
            case "6":
                context.EnvironmentValues["GUI_DELETE_DOWNLOADS"] = AskYesNo(UiText.T(currentLanguage, "question_delete_downloads"));
                break;
            case "7":
            {
                // ChoiceDialog.Show gets the three ChoiceItem values "1" to "3" with their labels,
                // and the code treats a null result as cancel. Otherwise the chosen value is
                // passed through GUI_POWER_MODE as it stands.
                string powerMode = ChoiceDialog.Show(
                    this,
                    UiText.T(currentLanguage, "power_title"),
                    UiText.T(currentLanguage, "power_prompt"),
                    new[]
                    {
                        new ChoiceItem("1", UiText.T(currentLanguage, "power_1")),
                        new ChoiceItem("2", UiText.T(currentLanguage, "power_2")),
                        new ChoiceItem("3", UiText.T(currentLanguage, "power_3"))
                    },
                    UiText.T(currentLanguage, "dialog_ok"),
                    UiText.T(currentLanguage, "dialog_cancel"));
                // Returning null here, and not a context, is what makes RunOptionAsync stop
                // without starting anything.
                if (powerMode == null)
                {
                    return null;
                }
                context.EnvironmentValues["GUI_POWER_MODE"] = powerMode;
                break;
            }
            case "11":
            {
                string scanType = ChoiceDialog.Show(
                    this,
                    UiText.T(currentLanguage, "scan_title"),
                    UiText.T(currentLanguage, "scan_prompt"),
                    new[]
                    {
                        new ChoiceItem("1", UiText.T(currentLanguage, "scan_1")),
                        new ChoiceItem("2", UiText.T(currentLanguage, "scan_2")),
                        new ChoiceItem("3", UiText.T(currentLanguage, "scan_3"))
                    },
                    UiText.T(currentLanguage, "dialog_ok"),
                    UiText.T(currentLanguage, "dialog_cancel"));
                if (scanType == null)
                {
                    return null;
                }
                context.EnvironmentValues["GUI_SCAN_TYPE"] = scanType;
                break;
            }
        }

        return context;
    }

    /// <summary>
    /// Runs option 14 inside the process through WindowsDebloatAction and passes AppendLog as the
    /// line sink. It uses the same start/end log markers and state changes as a script run.
    /// AppendLog marshals itself, so it can be called from any thread the action uses.
    /// </summary>
    private async Task RunGuiDebloatAsync(ScriptOption option)
    {
        SetRunningState(true, string.Format(UiText.T(currentLanguage, "status_running"), option.Id));
        AppendLog("=== " + string.Format(UiText.T(currentLanguage, "log_start"), option.Id, option.Name) + " ===");

        try
        {
            await WindowsDebloatAction.RunAsync(currentLanguage, AppendLog);
            AppendLog("=== " + string.Format(UiText.T(currentLanguage, "log_end"), option.Id) + " ===");
            SetRunningState(false, UiText.T(currentLanguage, "status_done"));
        }
        catch (Exception ex)
        {
            AppendLog("[ERROR] " + ex.Message);
            SetRunningState(false, UiText.T(currentLanguage, "status_error"));
            MessageBox.Show(this, ex.Message, UiText.T(currentLanguage, "run_error_title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Restarts the machine after a Yes/No warning, under the same isRunning guard as script runs.
    /// On success the running state is not cleared, so the buttons stay disabled. Only a failure
    /// restores them.
    /// </summary>
    private async Task RestartWindowsAsync()
    {
        if (isRunning)
        {
            return;
        }

        DialogResult result = MessageBox.Show(
            this,
            UiText.T(currentLanguage, "restart_confirm_body"),
            UiText.T(currentLanguage, "restart_confirm_title"),
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Warning);
        if (result != DialogResult.Yes)
        {
            return;
        }

        AppendLog("=== " + UiText.T(currentLanguage, "restart_log_start") + " ===");
        SetRunningState(true, UiText.T(currentLanguage, "restart_status"));

        try
        {
            // PerformWindowsRestart blocks on WaitForExit, so it runs on a pool thread to keep the
            // UI responsive. Its exceptions come back through the await into the catch below.
            await Task.Run(PerformWindowsRestart);
        }
        catch (Exception ex)
        {
            AppendLog("[ERROR] " + ex.Message);
            SetRunningState(false, UiText.T(currentLanguage, "status_error"));
            MessageBox.Show(this, ex.Message, UiText.T(currentLanguage, "run_error_title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Builds the donation address, checks it with IsSafeSupportUri, and opens it through the
    /// shell. Any failure, including the check's own InvalidOperationException, is logged and
    /// shown. A failure never leaves the form in a running state, because this path does not change
    /// it.
    /// </summary>
    private void OpenSupportLink()
    {
        try
        {
            Uri supportUri = BuildPayPalSupportUri();
            // The check runs on the finished Uri and not on the constants, so a change to the base
            // address or host in BuildPayPalSupportUri is caught here before a process is started.
            if (!IsSafeSupportUri(supportUri))
            {
                throw new InvalidOperationException(UiText.T(currentLanguage, "support_invalid"));
            }

            AppendLog("[INFO] " + UiText.T(currentLanguage, "support_opening"));
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = supportUri.AbsoluteUri;
            // With UseShellExecute on, the https address is opened by the default handler for that
            // scheme. With it off, Process.Start would try to run the address as an executable
            // file.
            startInfo.UseShellExecute = true;
            Process.Start(startInfo);
        }
        catch (Exception ex)
        {
            AppendLog("[ERROR] " + ex.Message);
            MessageBox.Show(this, ex.Message, UiText.T(currentLanguage, "support_error_title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// UriBuilder puts the query after the fixed base address. Each value is escaped with
    /// Uri.EscapeDataString; for example the spaces in the item name become %20, so the four
    /// key=value pairs stay separate.
    /// </summary>
    private Uri BuildPayPalSupportUri()
    {
        UriBuilder builder = new UriBuilder("https://www.paypal.com/donate");
        builder.Query = "business=" + Uri.EscapeDataString(SupportRecipientEmail)
            + "&currency_code=" + Uri.EscapeDataString(SupportCurrency)
            + "&amount=" + Uri.EscapeDataString(SupportDefaultAmount)
            + "&item_name=" + Uri.EscapeDataString("Wsparcie dla TuningWin11 GUI");
        return builder.Uri;
    }

    private bool IsSafeSupportUri(Uri uri)
    {
        if (uri == null || !uri.IsAbsoluteUri)
        {
            return false;
        }

        if (!string.Equals(uri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        if (!string.Equals(uri.Host, "www.paypal.com", StringComparison.OrdinalIgnoreCase)
            && !string.Equals(uri.Host, "paypal.com", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        return string.Equals(uri.AbsolutePath.TrimEnd('/'), "/donate", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Runs the batch file through cmd.exe with its output redirected. The option id is passed as
    /// "--action" and the context values as environment variables. Every non-blank line from both
    /// streams goes to the log after sanitising and translation. The task finishes only once the
    /// process has exited and both streams have closed.
    /// </summary>
    private async Task RunBatchAsync(LaunchContext context)
    {
        ProcessStartInfo startInfo = new ProcessStartInfo();
        startInfo.FileName = "cmd.exe";
        // cmd /c strips the first and last quote of its argument, so the whole command is wrapped
        // in an extra pair. For example, with a path "C:\App\script.bat" and id "7" the arguments
        // are /c ""C:\App\script.bat" --action 7". After stripping, the path keeps its own quotes,
        // which matters because the script's file name contains spaces.
        startInfo.Arguments = "/c \"\"" + batchPath + "\" --action " + context.OptionId + "\"";
        startInfo.WorkingDirectory = Path.GetDirectoryName(batchPath);
        // UseShellExecute must be false for both the output redirection and the
        // EnvironmentVariables collection to take effect. CreateNoWindow hides the console,
        // because all output is shown in the log.
        startInfo.UseShellExecute = false;
        startInfo.RedirectStandardOutput = true;
        startInfo.RedirectStandardError = true;
        startInfo.CreateNoWindow = true;
        startInfo.StandardOutputEncoding = Encoding.UTF8;
        startInfo.StandardErrorEncoding = Encoding.UTF8;

        // The values are added on top of the environment the child inherits. A key that already
        // exists in the inherited environment is overwritten for this process only.
        foreach (KeyValuePair<string, string> entry in context.EnvironmentValues)
        {
            startInfo.EnvironmentVariables[entry.Key] = entry.Value;
        }

        using (Process process = new Process())
        {
            // Each stream signals its end with a null Data line, and these sources turn those
            // signals into awaitable tasks. RunContinuationsAsynchronously stops the awaiting code
            // from resuming inline on the thread that raises the output event.
            TaskCompletionSource<bool> outputClosed = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            TaskCompletionSource<bool> errorClosed = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            DataReceivedEventHandler outputHandler = delegate (object sender, DataReceivedEventArgs e)
            {
                // Data is null only once, when the stream closes. TrySetResult is used so the
                // close signal completes the task without throwing if it ever fires again.
                if (e.Data == null)
                {
                    outputClosed.TrySetResult(true);
                    return;
                }

                // Blank and whitespace-only lines are dropped before translation, so empty echo
                // lines from the script leave no gaps in the log.
                if (!string.IsNullOrWhiteSpace(e.Data))
                {
                    AppendLog(TranslateBatchLogLine(SanitizeOutput(e.Data)));
                }
            };

            DataReceivedEventHandler errorHandler = delegate (object sender, DataReceivedEventArgs e)
            {
                if (e.Data == null)
                {
                    errorClosed.TrySetResult(true);
                    return;
                }

                if (!string.IsNullOrWhiteSpace(e.Data))
                {
                    // Stderr lines get an "[ERR] " prefix after translation. Translation therefore
                    // works on the raw message, and the prefix does not affect the known-line
                    // matching.
                    AppendLog("[ERR] " + TranslateBatchLogLine(SanitizeOutput(e.Data)));
                }
            };

            process.StartInfo = startInfo;
            process.EnableRaisingEvents = true;
            process.OutputDataReceived += outputHandler;
            process.ErrorDataReceived += errorHandler;

            // Start returning false is turned into an exception so that RunOptionAsync's catch
            // reports it like any other failure to launch.
            if (!process.Start())
            {
                throw new InvalidOperationException(UiText.T(currentLanguage, "process_start_failed"));
            }

            // Asynchronous reading has to start after Start and before any wait. Without it the
            // output events never fire and the closed tasks never complete.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            // WaitForExit blocks, so it runs on a pool thread. Waiting for the exit alone does not
            // guarantee that every buffered line was delivered, which is why the two close tasks
            // are awaited next.
            await Task.Run(process.WaitForExit);
            await Task.WhenAll(outputClosed.Task, errorClosed.Task);

            process.OutputDataReceived -= outputHandler;
            process.ErrorDataReceived -= errorHandler;

            // Exit codes 0 and 3010 produce no extra line. Any other code is logged as "[EXIT] n"
            // but not thrown, so the caller still reports status_done.
            if (process.ExitCode != 0 && process.ExitCode != 3010)
            {
                AppendLog("[EXIT] " + process.ExitCode.ToString());
            }
        }
    }

    /// <summary>
    /// Closing the box with no button chosen gives a result other than Yes, so it counts as "N".
    /// </summary>
    private string AskYesNo(string question)
    {
        DialogResult result = MessageBox.Show(this, question, UiText.T(currentLanguage, "question_title"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        return result == DialogResult.Yes ? "T" : "N";
    }

    /// <summary>
    /// This is the first cleaning pass on each raw script line, and it runs before
    /// TranslateBatchLogLine. It strips ANSI escape sequences and form feeds, trims trailing space,
    /// replaces two fixed byte sequences with a hyphen and then tries RepairMojibake. Null or empty
    /// input becomes an empty string.
    /// </summary>
    private string SanitizeOutput(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }

        // The pattern removes escape sequences of the form ESC [ params letter. For example,
        // "\x1B[32mOK\x1B[0m" becomes "OK". Sequences of any other shape are left alone.
        string withoutAnsi = Regex.Replace(text, @"\x1B\[[0-9;?]*[A-Za-z]", string.Empty);
        string compact = withoutAnsi.Replace("\f", string.Empty).TrimEnd();
        compact = compact.Replace("â€“", "-").Replace("â€”", "-");
        // Repair runs last, after the hyphen replacements. Those already-known sequences are
        // therefore gone before the suspicious-character count decides whether to reinterpret the
        // bytes.
        compact = RepairMojibake(compact);
        return compact;
    }

    /// <summary>
    /// Turns one sanitised script line into the text shown in the log. The steps are: strip known
    /// noise; pass separator and progress-bar lines through unchanged; use a fixed translation when
    /// the line is recognised; replace badly garbled lines; and otherwise restore Polish diacritics
    /// or apply the phrase tables for English or German.
    /// </summary>
    private string TranslateBatchLogLine(string line)
    {
        if (string.IsNullOrWhiteSpace(line))
        {
            return line;
        }

        // cleaned keeps the original wording for output and for extracting values such as the RAM
        // size. normalized is the lower-case ASCII form used only for matching.
        string cleaned = RemoveKnownMojibakeNoise(line).TrimEnd();
        string normalized = NormalizeLogLine(cleaned);

        // Separators are checked on the normalized text and progress bars on the cleaned text. A
        // line of "=====" normalises to an empty string, because '=' is not among the characters
        // NormalizeLogLine keeps, so it fails IsSeparatorLine. It is still kept through
        // IsProgressLine.
        if (IsSeparatorLine(normalized) || IsProgressLine(cleaned))
        {
            return cleaned;
        }

        // Known lines are tried before the garbled-text check. A recognised line is therefore
        // rebuilt cleanly even if it still contains some suspicious characters.
        string known = TranslateKnownBatchLogLine(cleaned, normalized);
        if (!string.IsNullOrEmpty(known))
        {
            return known;
        }

        // Three or more characters from the suspicious set mean the line is treated as unreadable.
        // TranslateUnclearBatchLine then either maps it from readable fragments or replaces it
        // with a fixed notice.
        if (CountSuspiciousCharacters(cleaned) >= 3)
        {
            return TranslateUnclearBatchLine(cleaned, normalized);
        }

        // For Polish this returns the line with diacritics restored. TranslateCommonBatchTerms
        // would produce the same result through its own Polish branch.
        if (currentLanguage == AppLanguage.Polish)
        {
            return NormalizePolishLogText(cleaned);
        }

        return TranslateCommonBatchTerms(cleaned);
    }

    /// <summary>
    /// Matches substrings of the normalized line in a fixed order and returns the first hit as a
    /// whole sentence in the current language, or null when nothing matches. Because normalization
    /// removes "[n/m]" counters and diacritics, the patterns are plain ASCII and several outputs
    /// put the counter back. More specific patterns must stay above shorter ones they contain;
    /// otherwise the shorter pattern would win.
    /// </summary>
    private string TranslateKnownBatchLogLine(string original, string normalized)
    {
        // This completion message has to be tested before the bare "optymalizacja pamieci
        // wirtualnej" below, which also matches it and would turn it into the section heading.
        if (normalized.Contains("optymalizacja pamieci wirtualnej zostala zakonczona"))
        {
            return L("[OK] Optymalizacja pamięci wirtualnej została zakończona.", "[OK] Virtual memory optimization completed.", "[OK] Optimierung des virtuellen Speichers abgeschlossen.");
        }

        if (normalized.Contains("optymalizacja pamieci wirtualnej"))
        {
            return L("Optymalizacja pamięci wirtualnej", "Virtual memory optimization", "Optimierung des virtuellen Speichers");
        }

        if (normalized.Contains("windows 11 25h2") && normalized.Contains("wersja 7.2"))
        {
            return L("Windows 11 25H2 | Wersja 7.2", "Windows 11 25H2 | Version 7.2", "Windows 11 25H2 | Version 7.2");
        }

        if (normalized.Contains("pamiec wirtualna") && normalized.Contains("bezpieczne ustawienia"))
        {
            return L("Pamięć wirtualna - bezpieczne ustawienia wspierane (25H2)", "Virtual memory - safe supported settings (25H2)", "Virtueller Speicher - sichere unterstutzte Einstellungen (25H2)");
        }

        // The RAM value is copied from the original line. For example, "[INFO] Wykryto pamięć RAM:
        // 16 GB" yields "16 GB". If there is no "RAM:" part, the whole line without its "[INFO] "
        // prefix is used, so the message never ends up empty.
        if (normalized.Contains("wykryto pamiec ram"))
        {
            string ramInfo = Regex.Match(original, @"RAM:\s*(.+)$", RegexOptions.IgnoreCase).Groups[1].Value;
            if (string.IsNullOrWhiteSpace(ramInfo))
            {
                ramInfo = Regex.Replace(original, @"^\[INFO\]\s*", string.Empty).Trim();
            }

            return L("[INFO] Wykryto pamięć RAM: " + ramInfo, "[INFO] Detected RAM: " + ramInfo, "[INFO] Erkannter RAM: " + ramInfo);
        }

        // One branch covers both kernel profile lines. If "preferuj ram" appears the RAM variant
        // is returned; any other line containing "profil jadra" becomes the default-behaviour
        // text.
        if (normalized.Contains("profil jadra"))
        {
            if (normalized.Contains("preferuj ram"))
            {
                return L("[INFO] Profil jądra: preferuj RAM dla komponentów jądra", "[INFO] Kernel profile: prefer RAM for kernel components", "[INFO] Kernelprofil: RAM fur Kernelkomponenten bevorzugen");
            }

            return L("[INFO] Profil jądra: domyślne zachowanie jądra", "[INFO] Kernel profile: default kernel behavior", "[INFO] Kernelprofil: Standardverhalten des Kernels");
        }

        if (normalized.Contains("pagefile pozostaje kontrolowany przez system"))
        {
            return L("[INFO] Pagefile pozostaje kontrolowany przez system.", "[INFO] Pagefile remains system managed.", "[INFO] Die Auslagerungsdatei bleibt systemverwaltet.");
        }

        if (normalized.Contains("cel: preferowac ram"))
        {
            return L("[INFO] Cel: preferować RAM bez agresywnego ograniczania pliku wymiany.", "[INFO] Goal: prefer RAM without aggressively limiting the pagefile.", "[INFO] Ziel: RAM bevorzugen, ohne die Auslagerungsdatei aggressiv zu begrenzen.");
        }

        if (normalized.Contains("ustawianie polityki jadra pamieci"))
        {
            // The "[1/4]" counter was removed during normalization, so it is written back into the
            // fixed text. The next three branches do the same for steps 2 to 4.
            return L("[1/4] Ustawianie polityki jądra pamięci...", "[1/4] Setting memory kernel policy...", "[1/4] Kernelrichtlinie fur den Speicher wird gesetzt...");
        }

        if (normalized.Contains("wlaczanie systemowego zarzadzania pagefile"))
        {
            return L("[2/4] Włączanie systemowego zarządzania pagefile...", "[2/4] Enabling system-managed pagefile...", "[2/4] Systemverwaltete Auslagerungsdatei wird aktiviert...");
        }

        if (normalized.Contains("usuwanie recznej konfiguracji pagefile"))
        {
            return L("[3/4] Usuwanie ręcznej konfiguracji pagefile...", "[3/4] Removing manual pagefile configuration...", "[3/4] Manuelle Pagefile-Konfiguration wird entfernt...");
        }

        if (normalized.Contains("wlaczanie kompresji pamieci"))
        {
            return L("[4/4] Włączanie kompresji pamięci...", "[4/4] Enabling memory compression...", "[4/4] Speicherkomprimierung wird aktiviert...");
        }

        if (normalized.Contains("windows dalej moze uzyc pagefile"))
        {
            return L("[OK] Windows dalej może użyć pagefile, ale bez wymuszonego małego limitu.", "[OK] Windows can still use the pagefile, but without a forced small limit.", "[OK] Windows kann die Auslagerungsdatei weiter nutzen, aber ohne erzwungenes kleines Limit.");
        }

        if (normalized.Contains("kompresja pamieci") && normalized.Contains("bezpieczne ustawienia"))
        {
            return L("[OK] Kompresja pamięci i bezpieczne ustawienia pomagają dłużej utrzymać dane w RAM.", "[OK] Memory compression and safe settings help keep data in RAM longer.", "[OK] Speicherkomprimierung und sichere Einstellungen helfen, Daten langer im RAM zu halten.");
        }

        if (normalized.Contains("wymagany jest restart systemu"))
        {
            return L("[UWAGA] Wymagany jest restart systemu.", "[WARNING] A system restart is required.", "[WARNUNG] Ein Systemneustart ist erforderlich.");
        }

        if (normalized.Contains("backup rejestru"))
        {
            return L("Backup rejestru systemowego", "System registry backup", "Sicherung der Systemregistrierung");
        }

        if (normalized.Contains("tworzenie kopii zapasowej rejestru"))
        {
            return L("Tworzenie kopii zapasowej rejestru...", "Creating registry backup...", "Registrierungssicherung wird erstellt...");
        }

        if (normalized.Contains("punkt przywracania"))
        {
            return L("Punkt przywracania systemu (25H2)", "System restore point (25H2)", "Systemwiederherstellungspunkt (25H2)");
        }

        if (normalized.Contains("windows update") && normalized.Contains("soft disable"))
        {
            return L("Windows Update - tryb soft disable (25H2)", "Windows Update - soft disable mode (25H2)", "Windows Update - Soft-Disable-Modus (25H2)");
        }

        if (normalized.Contains("czy chcesz ograniczyc windows update"))
        {
            return L("Czy chcesz ograniczyć Windows Update? (T/N)", "Limit Windows Update mechanisms? (Y/N)", "Windows Update einschraenken? (J/N)");
        }

        if (normalized.Contains("twoj wybor"))
        {
            return L("Twój wybór:", "Your choice:", "Ihre Auswahl:");
        }

        if (normalized.Contains("pomijam zmiany dla windows update"))
        {
            return L("Pomijam zmiany dla Windows Update.", "Skipping Windows Update changes.", "Windows-Update-Anderungen werden ubersprungen.");
        }

        if (normalized.Contains("ograniczanie zbednych uslug"))
        {
            return L("Ograniczanie zbędnych usług (SAFE 25H2)", "Limiting unnecessary services (SAFE 25H2)", "Unnotige Dienste werden eingeschraenkt (SAFE 25H2)");
        }

        if (normalized.Contains("konfigurowanie wymaganych uslug"))
        {
            return L("Konfigurowanie wymaganych usług...", "Configuring required services...", "Erforderliche Dienste werden konfiguriert...");
        }

        if (normalized.Contains("uslugi zostaly skonfigurowane"))
        {
            return L("[OK] Usługi zostały skonfigurowane.", "[OK] Services were configured.", "[OK] Dienste wurden konfiguriert.");
        }

        if (normalized.Contains("aplikacje w tle"))
        {
            return L("Aplikacje w tle - blokada", "Background apps - blocked", "Hintergrund-Apps - blockiert");
        }

        if (normalized.Contains("windows feedback experience"))
        {
            return L("Windows Feedback Experience - wyłączone", "Windows Feedback Experience - disabled", "Windows Feedback Experience - deaktiviert");
        }

        // Either term alone is enough, so any line naming "cortana" or "bing search" is shown as
        // this one fixed heading.
        if (normalized.Contains("cortana") || normalized.Contains("bing search"))
        {
            return L("Cortana / Bing Search - wyłączone (25H2)", "Cortana / Bing Search - disabled (25H2)", "Cortana / Bing Search - deaktiviert (25H2)");
        }

        if (normalized.Contains("dynamiczne kafle"))
        {
            return L("Dynamiczne kafle - wyłączone", "Live tiles - disabled", "Live-Kacheln - deaktiviert");
        }

        if (normalized.Contains("wi-fi") && normalized.Contains("sense"))
        {
            return L("Wi-Fi - wyłączenie Wi-Fi Sense", "Wi-Fi - Wi-Fi Sense disabled", "WLAN - Wi-Fi Sense deaktiviert");
        }

        if (normalized.Contains("panel sterowania") && normalized.Contains("menu kontekstowe"))
        {
            return L("Panel sterowania - menu kontekstowe pulpitu", "Control Panel - desktop context menu", "Systemsteuerung - Desktop-Kontextmenu");
        }

        if (normalized.Contains("tpm") && normalized.Contains("cpu bypass"))
        {
            return L("TPM / CPU bypass - MoSetup", "TPM / CPU bypass - MoSetup", "TPM-/CPU-Bypass - MoSetup");
        }

        if (normalized.Contains("klasyczne menu kontekstowe"))
        {
            return L("Klasyczne menu kontekstowe Windows 11", "Classic Windows 11 context menu", "Klassisches Kontextmenu von Windows 11");
        }

        if (normalized.Contains("long paths"))
        {
            return L("Long Paths - Windows 11 25H2", "Long Paths - Windows 11 25H2", "Lange Pfade - Windows 11 25H2");
        }

        if (normalized.Contains("mmcss") || normalized.Contains("multimedia class scheduler"))
        {
            return L("Multimedia Class Scheduler Service - wymagane AUTO", "Multimedia Class Scheduler Service - AUTO required", "Multimedia Class Scheduler Service - AUTO erforderlich");
        }

        if (normalized.Contains("explorer") && normalized.Contains("automatyczne odkrywanie folderow"))
        {
            return L("Explorer - automatyczne odkrywanie folderów wyłączone", "Explorer - automatic folder discovery disabled", "Explorer - automatische Ordnererkennung deaktiviert");
        }

        // This is a broad match: any line whose normalized text contains "feeds", "news" or
        // "widgets" becomes this heading, whatever the rest of the line says.
        if (normalized.Contains("feeds") || normalized.Contains("news") || normalized.Contains("widgets"))
        {
            return L("Feeds / News / Widgets - wyłączone", "Feeds / News / Widgets - disabled", "Feeds / Nachrichten / Widgets - deaktiviert");
        }

        // The completion line has to be tested before the "opcja 6" heading below, which would
        // also match a completion line that names option 6 and deep clean.
        if (normalized.Contains("deep clean zakonczona") || normalized.Contains("glebokie czyszczenie zakonczone"))
        {
            return L("Opcja 6 - Deep Clean zakończona poprawnie (Win11 25H2).", "Option 6 - Deep Clean completed successfully (Win11 25H2).", "Option 6 - Deep Clean erfolgreich abgeschlossen (Win11 25H2).");
        }

        if (normalized.Contains("opcja 6") && (normalized.Contains("deep clean") || normalized.Contains("czyszczenie dysku")))
        {
            return L("OPCJA 6 - Deep Clean (SAFE) - Windows 11 25H2", "OPTION 6 - Deep Clean (SAFE) - Windows 11 25H2", "OPTION 6 - Deep Clean (SAFE) - Windows 11 25H2");
        }

        if (normalized.Contains("oproznianie kosza"))
        {
            return L("Opróżnianie kosza...", "Emptying Recycle Bin...", "Papierkorb wird geleert...");
        }

        if (normalized.Contains("czyszczenie plikow tymczasowych"))
        {
            return L("Czyszczenie plików tymczasowych...", "Cleaning temporary files...", "Temporare Dateien werden bereinigt...");
        }

        if (normalized.Contains("czyszczenie pamieci podrecznej windows update"))
        {
            return L("Czyszczenie pamięci podręcznej Windows Update...", "Cleaning Windows Update cache...", "Windows-Update-Cache wird bereinigt...");
        }

        if (normalized.Contains("czyszczenie magazynu komponentow"))
        {
            return L("Czyszczenie magazynu komponentów...", "Cleaning component store...", "Komponentenspeicher wird bereinigt...");
        }

        if (normalized.Contains("czyszczenie pamieci podrecznej internetu"))
        {
            return L("Czyszczenie pamięci podręcznej Internetu...", "Cleaning internet cache...", "Internetcache wird bereinigt...");
        }

        // The first test already covers the second, because any line containing the longer phrase
        // also contains "czyszczenie cache ikon".
        if (normalized.Contains("czyszczenie cache ikon") || normalized.Contains("czyszczenie cache ikon i miniatur"))
        {
            return L("Czyszczenie cache ikon i miniatur...", "Cleaning icon and thumbnail cache...", "Symbol- und Miniaturcache wird bereinigt...");
        }

        if (normalized.Contains("czy usunac wszystkie pliki z folderu pobrane"))
        {
            return L("Czy usunąć wszystkie pliki z folderu Pobrane? (T/N)", "Delete all files from the Downloads folder? (Y/N)", "Alle Dateien aus dem Downloads-Ordner loschen? (J/N)");
        }

        if (normalized.Contains("uruchamianie storage sense"))
        {
            return L("Uruchamianie Storage Sense...", "Starting Storage Sense...", "Speicheroptimierung wird gestartet...");
        }

        if (normalized.Contains("opcja 8") && normalized.Contains("usuniecie aplikacji"))
        {
            return L("OPCJA 8 - USUNIĘCIE APLIKACJI PREINSTALOWANYCH", "OPTION 8 - REMOVE PREINSTALLED APPS", "OPTION 8 - VORINSTALLIERTE APPS ENTFERNEN");
        }

        if (normalized.Contains("trwa usuwanie aplikacji systemowych"))
        {
            return L("Trwa usuwanie aplikacji systemowych (UWP/MSIX)...", "Removing system apps (UWP/MSIX)...", "System-Apps werden entfernt (UWP/MSIX)...");
        }

        if (normalized.Contains("usuwanie aplikacji preinstalowanych zakonczone"))
        {
            return L("Usuwanie aplikacji preinstalowanych zakończone.", "Removing preinstalled apps completed.", "Entfernen vorinstallierter Apps abgeschlossen.");
        }

        if (normalized.Contains("nie znaleziono pliku dxsetup"))
        {
            return L("[Błąd] Nie znaleziono pliku DXSETUP.exe w folderze directx.", "[Error] DXSETUP.exe was not found in the directx folder.", "[Fehler] DXSETUP.exe wurde im directx-Ordner nicht gefunden.");
        }

        if (normalized.Contains("upewnij sie") && normalized.Contains("directx"))
        {
            return L("Upewnij się, że instalator DirectX znajduje się we wskazanej lokalizacji.", "Make sure the DirectX installer is in the expected location.", "Stellen Sie sicher, dass sich der DirectX-Installer am erwarteten Speicherort befindet.");
        }

        if (normalized.Contains("biblioteki directx legacy sa juz obecne"))
        {
            return L("Biblioteki DirectX Legacy są już obecne w systemie.", "DirectX Legacy libraries are already present on the system.", "DirectX-Legacy-Bibliotheken sind bereits im System vorhanden.");
        }

        if (normalized.Contains("trwa instalacja directx"))
        {
            return L("Trwa instalacja DirectX... proszę czekać.", "Installing DirectX... please wait.", "DirectX wird installiert... bitte warten.");
        }

        if (normalized.Contains("instalacja directx zakonczona pomyslnie"))
        {
            return L("Instalacja DirectX zakończona pomyślnie.", "DirectX installation completed successfully.", "DirectX-Installation erfolgreich abgeschlossen.");
        }

        if (normalized.Contains("instalacja directx nie powiodla sie"))
        {
            return L("[Błąd] Instalacja DirectX nie powiodła się.", "[Error] DirectX installation failed.", "[Fehler] DirectX-Installation fehlgeschlagen.");
        }

        // The "zakonczona" form has to come before the shorter installation heading, which is a
        // substring of it and would otherwise swallow the completion line.
        if (normalized.Contains("visual c++ redistributable zakonczona"))
        {
            return L("Instalacja Visual C++ Redistributable zakończona.", "Visual C++ Redistributable installation completed.", "Installation von Visual C++ Redistributable abgeschlossen.");
        }

        if (normalized.Contains("instalacja visual c++ redistributable"))
        {
            return L("Instalacja Visual C++ Redistributable", "Visual C++ Redistributable installation", "Installation von Visual C++ Redistributable");
        }

        if (normalized.Contains("uruchamianie instalatora visual c++"))
        {
            return L("Uruchamianie instalatora Visual C++ Redistributable...", "Starting Visual C++ Redistributable installer...", "Visual-C++-Redistributable-Installer wird gestartet...");
        }

        // This is tested before the general scan heading, so an option 11 completion line is not
        // turned into the "skanowanie" title.
        if (normalized.Contains("opcja 11") && normalized.Contains("zakonczone"))
        {
            return L("Opcja 11 - skanowanie bezpieczeństwa zakończone.", "Option 11 - security scan completed.", "Option 11 - Sicherheitsscan abgeschlossen.");
        }

        if (normalized.Contains("skanowanie systemu") || normalized.Contains("skanowanie bezpieczenstwa"))
        {
            return L("Skanowanie systemu (Defender + ESET)", "System scan (Defender + ESET)", "Systemscan (Defender + ESET)");
        }

        if (normalized.Contains("microsoft defender nie zostal znaleziony"))
        {
            return L("[Błąd] Microsoft Defender nie został znaleziony.", "[Error] Microsoft Defender was not found.", "[Fehler] Microsoft Defender wurde nicht gefunden.");
        }

        if (normalized.Contains("aktualizacja definicji microsoft defender"))
        {
            return L("Aktualizacja definicji Microsoft Defender...", "Updating Microsoft Defender definitions...", "Microsoft-Defender-Definitionen werden aktualisiert...");
        }

        if (normalized.Contains("wybierz typ skanowania defendera"))
        {
            return L("Wybierz typ skanowania Defendera:", "Choose the Defender scan type:", "Wahlen Sie den Defender-Scantyp:");
        }

        if (normalized.Contains("uruchamianie skanowania microsoft defender"))
        {
            return L("Uruchamianie skanowania Microsoft Defender...", "Starting Microsoft Defender scan...", "Microsoft-Defender-Scan wird gestartet...");
        }

        if (normalized.Contains("skanowanie defender zakonczone"))
        {
            return L("Skanowanie Defender zakończone.", "Defender scan completed.", "Defender-Scan abgeschlossen.");
        }

        if (normalized.Contains("pobieranie eset online scanner"))
        {
            return L("Pobieranie ESET Online Scanner...", "Downloading ESET Online Scanner...", "ESET Online Scanner wird heruntergeladen...");
        }

        if (normalized.Contains("nie udalo sie pobrac eset"))
        {
            return L("[Błąd] Nie udało się pobrać ESET Online Scanner.", "[Error] Failed to download ESET Online Scanner.", "[Fehler] ESET Online Scanner konnte nicht heruntergeladen werden.");
        }

        if (normalized.Contains("uruchamianie eset online scanner"))
        {
            return L("Uruchamianie ESET Online Scanner...", "Starting ESET Online Scanner...", "ESET Online Scanner wird gestartet...");
        }

        if (normalized.Contains("usuwanie pliku instalacyjnego eset"))
        {
            return L("Usuwanie pliku instalacyjnego ESET...", "Removing ESET installer file...", "ESET-Installationsdatei wird entfernt...");
        }

        if (normalized.Contains("uruchamianie zaawansowanej optymalizacji sieci"))
        {
            return L("Uruchamianie zaawansowanej optymalizacji sieci...", "Starting advanced network optimization...", "Erweiterte Netzwerkoptimierung wird gestartet...");
        }

        if (normalized.Contains("zmiany wymagaja restartu"))
        {
            return L("Zmiany wymagają restartu systemu.", "Changes require a system restart.", "Anderungen erfordern einen Neustart.");
        }

        if (normalized.Contains("skrypt powershell zakonczyl dzialanie"))
        {
            return L("[OK] Skrypt PowerShell zakończył działanie.", "[OK] PowerShell script finished.", "[OK] PowerShell-Skript abgeschlossen.");
        }

        if (normalized.Contains("przywracanie ustawien fabrycznych"))
        {
            return L("Przywracanie ustawień fabrycznych", "Restoring default settings", "Standardeinstellungen werden wiederhergestellt");
        }

        if (normalized.Contains("przywracanie planow zasilania"))
        {
            return L("Przywracanie planów zasilania i CPU...", "Restoring power plans and CPU settings...", "Energieplane und CPU-Einstellungen werden wiederhergestellt...");
        }

        if (normalized.Contains("reset ustawien sieci"))
        {
            return L("Reset ustawień sieci...", "Resetting network settings...", "Netzwerkeinstellungen werden zuruckgesetzt...");
        }

        if (normalized.Contains("restartowanie eksploratora"))
        {
            return L("Restartowanie Eksploratora...", "Restarting Explorer...", "Explorer wird neu gestartet...");
        }

        if (normalized.Contains("full restore zakonczony"))
        {
            return L("Full restore zakończony.", "Full restore completed.", "Full Restore abgeschlossen.");
        }

        if (normalized.Contains("zalecany restart"))
        {
            return L("Zalecany restart systemu.", "System restart is recommended.", "Ein Neustart wird empfohlen.");
        }

        if (normalized.Contains("ponowne uruchomienie systemu za"))
        {
            // The first run of digits in the original line is taken as the seconds. For example,
            // "Ponowne uruchomienie systemu za 10 sekund" gives "10". With no digits the number is
            // left empty, but the sentence is still produced.
            string seconds = Regex.Match(original, @"\d+").Value;
            return L("Ponowne uruchomienie systemu za " + seconds + " sekund...", "System restart in " + seconds + " seconds...", "Systemneustart in " + seconds + " Sekunden...");
        }

        if (normalized.Contains("nieprawidlowy wybor"))
        {
            return L("Nieprawidłowy wybór.", "Invalid selection.", "Ungultige Auswahl.");
        }

        // Only an exact "ok" or "[ok]" becomes "[OK]". Longer lines with "[OK]" in them fall
        // through to the other steps.
        if (normalized == "[ok]" || normalized == "ok")
        {
            return "[OK]";
        }

        // null tells TranslateBatchLogLine to go on to the garbled-text and phrase-table steps.
        return null;
    }

    /// <summary>
    /// Used only for lines with three or more suspicious characters. The patterns are word stems
    /// that end where a garbled letter was, because NormalizeLogLine turns such letters into spaces
    /// and only the readable prefix is left. Any other garbled line is replaced by a fixed
    /// "skipped" notice instead of being shown.
    /// </summary>
    private string TranslateUnclearBatchLine(string original, string normalized)
    {
        if (normalized.Contains("system przywr") && normalized.Contains("domy"))
        {
            return L("System przywrócony do domyślnych ustawień.", "System restored to default settings.", "System auf Standardeinstellungen zuruckgesetzt.");
        }

        if (normalized.Contains("skrypt zako") && normalized.Contains("dzia"))
        {
            return L("Skrypt zakończył działanie.", "The script has finished.", "Das Skript wurde abgeschlossen.");
        }

        if (normalized.Contains("odwied"))
        {
            // The fixed visit line is returned in full for any line whose readable part contains
            // "odwied". None of the garbled original text is kept.
            return L("Odwiedź: https://www.valmerex.de/pl  https://omv-polska.com/  https://forum.ithardware.pl/  https://winclub.pl/", "Visit: https://www.valmerex.de/pl  https://omv-polska.com/  https://forum.ithardware.pl/  https://winclub.pl/", "Besuchen Sie: https://www.valmerex.de/pl  https://omv-polska.com/  https://forum.ithardware.pl/  https://winclub.pl/");
        }

        if (normalized.Contains("jesli nie chcesz") || normalized.Contains("ponownie uruchamia"))
        {
            return L("Jeśli nie chcesz uruchamiać systemu ponownie teraz, zamknij to okno.", "If you do not want to restart now, close this window.", "Wenn Sie jetzt nicht neu starten mochten, schliessen Sie dieses Fenster.");
        }

        return L("[INFO] Pominięto nieczytelny komunikat ze skryptu BAT.", "[INFO] Skipped an unreadable BAT script message.", "[INFO] Unlesbare BAT-Skriptmeldung ubersprungen.");
    }

    /// <summary>
    /// The phrase tables are written with Polish diacritics, so NormalizePolishLogText runs first
    /// to turn ASCII script text into the spelled-out forms they expect. For example, "Czyszczenie
    /// plikow tymczasowych" becomes "plików", and the English table then gives "Cleaning temporary
    /// files".
    /// </summary>
    private string TranslateCommonBatchTerms(string line)
    {
        string working = NormalizePolishLogText(line);
        if (currentLanguage == AppLanguage.Polish)
        {
            return working;
        }

        if (currentLanguage == AppLanguage.English)
        {
            return ApplyPhraseTranslations(working, EnglishLogPhrases());
        }

        return ApplyPhraseTranslations(working, GermanLogPhrases());
    }

    /// <summary>
    /// Applies each table row in order as a case-insensitive regex, so earlier rows rewrite the
    /// text before later rows see it. Rows without \b also match inside longer words. After the
    /// table, a per-language pass replaces Polish word forms that the table left behind.
    /// </summary>
    private string ApplyPhraseTranslations(string text, string[,] replacements)
    {
        string result = text;
        for (int i = 0; i < replacements.GetLength(0); i++)
        {
            result = Regex.Replace(result, replacements[i, 0], replacements[i, 1], RegexOptions.IgnoreCase);
        }

        // This pass finishes rows that only translated part of a phrase. For example,
        // "Uruchamianie instalatora" first becomes "Starting instalatora", because the single-word
        // "Uruchamianie" row comes before the longer one, and the first replacement here turns it
        // into "Starting installer".
        if (currentLanguage == AppLanguage.English)
        {
            result = Regex.Replace(result, @"Starting instalatora", "Starting installer", RegexOptions.IgnoreCase);
            result = Regex.Replace(result, @"Cleaning cache", "Cleaning cache", RegexOptions.IgnoreCase);
            result = Regex.Replace(result, @"systemu", "system", RegexOptions.IgnoreCase);
            // "pliku wymiany" has to be replaced before the bare "pliku" further down. Otherwise
            // it would become "file wymiany".
            result = Regex.Replace(result, @"pliku wymiany", "pagefile", RegexOptions.IgnoreCase);
            result = Regex.Replace(result, @"jądra", "kernel", RegexOptions.IgnoreCase);
            result = Regex.Replace(result, @"pamięci", "memory", RegexOptions.IgnoreCase);
            result = Regex.Replace(result, @"usług", "services", RegexOptions.IgnoreCase);
            result = Regex.Replace(result, @"ustawień", "settings", RegexOptions.IgnoreCase);
            result = Regex.Replace(result, @"folderu", "folder", RegexOptions.IgnoreCase);
            result = Regex.Replace(result, @"pliku", "file", RegexOptions.IgnoreCase);
            result = Regex.Replace(result, @"dysku", "drive", RegexOptions.IgnoreCase);
        }
        else if (currentLanguage == AppLanguage.German)
        {
            // The German table maps "Uruchamianie" to "Starten", so the leftover form to fix here
            // is "Starten instalatora".
            result = Regex.Replace(result, @"Starten instalatora", "Installer wird gestartet", RegexOptions.IgnoreCase);
            result = Regex.Replace(result, @"systemu", "System", RegexOptions.IgnoreCase);
            result = Regex.Replace(result, @"pliku wymiany", "Auslagerungsdatei", RegexOptions.IgnoreCase);
            result = Regex.Replace(result, @"jądra", "Kernel", RegexOptions.IgnoreCase);
            result = Regex.Replace(result, @"pamięci", "Speicher", RegexOptions.IgnoreCase);
            result = Regex.Replace(result, @"usług", "Dienste", RegexOptions.IgnoreCase);
            result = Regex.Replace(result, @"ustawień", "Einstellungen", RegexOptions.IgnoreCase);
            result = Regex.Replace(result, @"folderu", "Ordner", RegexOptions.IgnoreCase);
            result = Regex.Replace(result, @"pliku", "Datei", RegexOptions.IgnoreCase);
            result = Regex.Replace(result, @"dysku", "Laufwerk", RegexOptions.IgnoreCase);
        }

        return result;
    }

    /// <summary>
    /// Each row is a regex pattern and its replacement, and ApplyPhraseTranslations applies them
    /// from top to bottom. A row placed below a shorter row that shares its first word, such as the
    /// "Uruchamianie ..." rows below the single "Uruchamianie", sees text already rewritten by that
    /// shorter row. A new array is built on every call.
    /// </summary>
    private string[,] EnglishLogPhrases()
    {
        return new[,]
        {
            { @"\bOPCJA\b", "OPTION" },
            { @"\bOpcja\b", "Option" },
            { @"\bWersja\b", "Version" },
            { @"\bBlad\b|\bBŁĄD\b|\bBłąd\b", "Error" },
            { @"\bUWAGA\b", "WARNING" },
            { @"\bGotowe\b", "Done" },
            { @"\bTak\b", "Yes" },
            { @"Nieprawidłowy wybór", "Invalid selection" },
            { @"Twój wybór", "Your choice" },
            { @"Wybierz opcję", "Choose an option" },
            { @"Wybierz tryb pracy systemu", "Choose the system operating mode" },
            { @"Wybierz typ skanowania Defendera", "Choose the Defender scan type" },
            { @"Szybkie", "Quick" },
            { @"Pełne", "Full" },
            { @"Obszary krytyczne", "Critical areas" },
            { @"Zrównoważony", "Balanced" },
            { @"Oszczędzanie energii", "Power saver" },
            { @"Aktywowanie", "Activating" },
            { @"został aktywowany", "has been activated" },
            { @"Zalecany restart systemu", "System restart is recommended" },
            { @"Wymagany jest restart systemu", "A system restart is required" },
            { @"Zmiany wymagają restartu systemu", "Changes require a system restart" },
            { @"Uruchamianie", "Starting" },
            { @"Restartowanie", "Restarting" },
            { @"Ponowne uruchomienie systemu za", "System restart in" },
            { @"Skrypt zakończył działanie", "The script has finished" },
            { @"zakończył działanie", "finished" },
            { @"zakończona poprawnie", "completed successfully" },
            { @"zakończona pomyślnie", "completed successfully" },
            { @"zakończone", "completed" },
            { @"zakończona", "completed" },
            { @"Czyszczenie", "Cleaning" },
            { @"Opróżnianie kosza", "Emptying Recycle Bin" },
            { @"plików tymczasowych", "temporary files" },
            { @"pamięci podręcznej", "cache" },
            { @"internetu", "internet" },
            { @"cache ikon i miniatur", "icon and thumbnail cache" },
            { @"Windows Update", "Windows Update" },
            { @"TEMP FILES", "TEMP FILES" },
            { @"Sprawdzanie typu dysku systemowego", "Checking system drive type" },
            { @"Typ systemu plików", "File system type" },
            { @"Nie można zablokować bieżącego dysku", "Cannot lock the current drive" },
            { @"wolumin jest używany przez inny proces", "the volume is used by another process" },
            { @"Czy chcesz zaplanować sprawdzenie tego woluminu", "Do you want to schedule this volume check" },
            { @"Analiza magazynu komponentów", "Component store analysis" },
            { @"magazynu komponentów", "component store" },
            { @"Naprawa obrazu systemu", "System image repair" },
            { @"Gruntowne skanowanie i naprawa systemu", "Deep scan and system repair" },
            { @"Skanowanie systemu", "System scan" },
            { @"Skanowanie bezpieczeństwa", "Security scan" },
            { @"Skanowanie Defender", "Defender scan" },
            { @"Microsoft Defender nie został znaleziony", "Microsoft Defender was not found" },
            { @"Aktualizacja definicji Microsoft Defender", "Updating Microsoft Defender definitions" },
            { @"Pobieranie ESET Online Scanner", "Downloading ESET Online Scanner" },
            { @"Nie udało się pobrać ESET Online Scanner", "Failed to download ESET Online Scanner" },
            { @"Usuwanie pliku instalacyjnego ESET", "Removing ESET installer file" },
            { @"Usuwanie aplikacji systemowych", "Removing system apps" },
            { @"USUNIĘCIE APLIKACJI PREINSTALOWANYCH", "REMOVE PREINSTALLED APPS" },
            { @"USUWANIE APLIKACJI PREINSTALOWANYCH", "REMOVING PREINSTALLED APPS" },
            { @"Trwa usuwanie", "Removing" },
            { @"Trwa instalacja", "Installing" },
            { @"Instalacja", "Installation" },
            { @"Uruchamianie instalatora", "Starting installer" },
            { @"Biblioteki DirectX Legacy są już obecne w systemie", "DirectX Legacy libraries are already present on the system" },
            { @"Upewnij się, że instalator DirectX znajduje się w lokalizacji", "Make sure the DirectX installer is located at" },
            { @"nie powiodła się", "failed" },
            { @"Kod", "Code" },
            { @"Sprawdź dzienniki instalacji", "Check installation logs" },
            { @"wszystko było już obecne", "everything was already present" },
            { @"Jeżeli nic się nie zainstalowało", "If nothing was installed" },
            { @"wymagane przez gry i aplikacje", "required by games and applications" },
            { @"Uruchamianie zaawansowanej optymalizacji sieci", "Starting advanced network optimization" },
            { @"Przyspieszenie działania sieci", "Network performance tuning" },
            { @"SIEĆ / INTERNET", "NETWORK / INTERNET" },
            { @"PRZYWRACANIE USTAWIEŃ FABRYCZNYCH", "RESTORING DEFAULT SETTINGS" },
            { @"Przywracanie", "Restoring" },
            { @"Reset ustawień sieci", "Resetting network settings" },
            { @"FULL RESTORE ZAKOŃCZONY", "FULL RESTORE COMPLETED" },
            { @"System przywrócony do domyślnych ustawień", "System restored to default settings" },
            { @"Eksploratora", "Explorer" },
            { @"planów zasilania i CPU", "power plans and CPU settings" },
            { @"schedulera i priorytetów CPU", "scheduler and CPU priorities" },
            { @"zarządzania pamięcią", "memory management" },
            { @"profili gier", "game profiles" },
            { @"ustawień systemu plików", "file system settings" },
            { @"usług systemowych", "system services" },
            { @"interfejsu", "interface" },
            { @"telemetrii i Defendera", "telemetry and Defender" },
            { @"Backup rejestru systemowego", "System registry backup" },
            { @"Tworzenie kopii zapasowej rejestru", "Creating registry backup" },
            { @"Punkt przywracania systemu", "System restore point" },
            { @"Ograniczanie zbędnych usług", "Limiting unnecessary services" },
            { @"Wymagane usługi", "Required services" },
            { @"Konfigurowanie wymaganych usług", "Configuring required services" },
            { @"Usługi zostały skonfigurowane", "Services were configured" },
            { @"Aplikacje w tle", "Background apps" },
            { @"blokada", "blocked" },
            { @"wyłączone", "disabled" },
            { @"wyłączenie", "disabled" },
            { @"Lokalizacja", "Location" },
            { @"Kamera", "Camera" },
            { @"Rozpoznawanie mowy", "Speech recognition" },
            { @"Porady", "Tips" },
            { @"Sugestie", "Suggestions" },
            { @"Prywatność", "Privacy" },
            { @"Telemetria", "Telemetry" },
            { @"Diagnostyka", "Diagnostics" },
            { @"Optymalizacja pamięci wirtualnej", "Virtual memory optimization" },
            { @"Pamięć wirtualna", "Virtual memory" },
            { @"Wykryto pamięć RAM", "Detected RAM" },
            { @"Profil jądra", "Kernel profile" },
            { @"Domyślne zachowanie jądra", "default kernel behavior" },
            { @"Preferuj RAM dla komponentów jądra", "prefer RAM for kernel components" },
            { @"Pagefile pozostaje kontrolowany przez system", "Pagefile remains system managed" },
            { @"Cel: preferować RAM bez agresywnego ograniczania pliku wymiany", "Goal: prefer RAM without aggressively limiting the pagefile" },
            { @"Ustawianie polityki jądra pamięci", "Setting memory kernel policy" },
            { @"Włączanie systemowego zarządzania pagefile", "Enabling system-managed pagefile" },
            { @"Usuwanie ręcznej konfiguracji pagefile", "Removing manual pagefile configuration" },
            { @"Włączanie kompresji pamięci", "Enabling memory compression" },
            { @"Kompresja pamięci i bezpieczne ustawienia pomagają dłużej utrzymać dane w RAM", "Memory compression and safe settings help keep data in RAM longer" },
            { @"Windows dalej może użyć pagefile, ale bez wymuszonego małego limitu", "Windows can still use the pagefile, but without a forced small limit" },
            { @"Czy usunąć wszystkie pliki z folderu Pobrane", "Delete all files from the Downloads folder" },
            { @"Pobrane", "Downloads" },
            { @"Pomijam", "Skipping" },
            { @"\bNie\b", "No" },
            { @"Odwiedź", "Visit" }
        };
    }

    /// <summary>
    /// Built the same way as EnglishLogPhrases, with the same row order and German replacements, so
    /// the same ordering effects apply. A new array is built on every call.
    /// </summary>
    private string[,] GermanLogPhrases()
    {
        return new[,]
        {
            { @"\bOPCJA\b", "OPTION" },
            { @"\bOpcja\b", "Option" },
            { @"\bWersja\b", "Version" },
            { @"\bBlad\b|\bBŁĄD\b|\bBłąd\b", "Fehler" },
            { @"\bUWAGA\b", "WARNUNG" },
            { @"\bGotowe\b", "Fertig" },
            { @"\bTak\b", "Ja" },
            { @"Nieprawidłowy wybór", "Ungultige Auswahl" },
            { @"Twój wybór", "Ihre Auswahl" },
            { @"Wybierz opcję", "Option auswahlen" },
            { @"Wybierz tryb pracy systemu", "Systemmodus auswahlen" },
            { @"Wybierz typ skanowania Defendera", "Defender-Scantyp auswahlen" },
            { @"Szybkie", "Schnell" },
            { @"Pełne", "Vollstandig" },
            { @"Obszary krytyczne", "Kritische Bereiche" },
            { @"Zrównoważony", "Ausbalanciert" },
            { @"Oszczędzanie energii", "Energiesparen" },
            { @"Aktywowanie", "Aktivieren" },
            { @"został aktywowany", "wurde aktiviert" },
            { @"Zalecany restart systemu", "Systemneustart empfohlen" },
            { @"Wymagany jest restart systemu", "Ein Systemneustart ist erforderlich" },
            { @"Zmiany wymagają restartu systemu", "Anderungen erfordern einen Neustart" },
            { @"Uruchamianie", "Starten" },
            { @"Restartowanie", "Neustarten" },
            { @"Ponowne uruchomienie systemu za", "Systemneustart in" },
            { @"Skrypt zakończył działanie", "Das Skript wurde abgeschlossen" },
            { @"zakończył działanie", "abgeschlossen" },
            { @"zakończona poprawnie", "erfolgreich abgeschlossen" },
            { @"zakończona pomyślnie", "erfolgreich abgeschlossen" },
            { @"zakończone", "abgeschlossen" },
            { @"zakończona", "abgeschlossen" },
            { @"Czyszczenie", "Bereinigung" },
            { @"Opróżnianie kosza", "Papierkorb leeren" },
            { @"plików tymczasowych", "temporare Dateien" },
            { @"pamięci podręcznej", "Cache" },
            { @"internetu", "Internet" },
            { @"cache ikon i miniatur", "Symbol- und Miniaturcache" },
            { @"Sprawdzanie typu dysku systemowego", "Systemlaufwerkstyp wird gepruft" },
            { @"Typ systemu plików", "Dateisystemtyp" },
            { @"Nie można zablokować bieżącego dysku", "Das aktuelle Laufwerk kann nicht gesperrt werden" },
            { @"wolumin jest używany przez inny proces", "das Volume wird von einem anderen Prozess verwendet" },
            { @"Czy chcesz zaplanować sprawdzenie tego woluminu", "Mochten Sie die Uberprufung dieses Volumes planen" },
            { @"Analiza magazynu komponentów", "Analyse des Komponentenspeichers" },
            { @"magazynu komponentów", "Komponentenspeicher" },
            { @"Naprawa obrazu systemu", "Systemabbildreparatur" },
            { @"Gruntowne skanowanie i naprawa systemu", "Tiefer Scan und Systemreparatur" },
            { @"Skanowanie systemu", "Systemscan" },
            { @"Skanowanie bezpieczeństwa", "Sicherheitsscan" },
            { @"Skanowanie Defender", "Defender-Scan" },
            { @"Microsoft Defender nie został znaleziony", "Microsoft Defender wurde nicht gefunden" },
            { @"Aktualizacja definicji Microsoft Defender", "Microsoft-Defender-Definitionen werden aktualisiert" },
            { @"Pobieranie ESET Online Scanner", "ESET Online Scanner wird heruntergeladen" },
            { @"Nie udało się pobrać ESET Online Scanner", "ESET Online Scanner konnte nicht heruntergeladen werden" },
            { @"Usuwanie pliku instalacyjnego ESET", "ESET-Installationsdatei wird entfernt" },
            { @"Usuwanie aplikacji systemowych", "System-Apps werden entfernt" },
            { @"USUNIĘCIE APLIKACJI PREINSTALOWANYCH", "VORINSTALLIERTE APPS ENTFERNEN" },
            { @"USUWANIE APLIKACJI PREINSTALOWANYCH", "VORINSTALLIERTE APPS WERDEN ENTFERNT" },
            { @"Trwa usuwanie", "Entfernen lauft" },
            { @"Trwa instalacja", "Installation lauft" },
            { @"Instalacja", "Installation" },
            { @"Uruchamianie instalatora", "Installer wird gestartet" },
            { @"Biblioteki DirectX Legacy są już obecne w systemie", "DirectX-Legacy-Bibliotheken sind bereits im System vorhanden" },
            { @"Upewnij się, że instalator DirectX znajduje się w lokalizacji", "Stellen Sie sicher, dass sich der DirectX-Installer hier befindet" },
            { @"nie powiodła się", "fehlgeschlagen" },
            { @"Kod", "Code" },
            { @"Sprawdź dzienniki instalacji", "Installationsprotokolle prufen" },
            { @"wszystko było już obecne", "alles war bereits vorhanden" },
            { @"Jeżeli nic się nie zainstalowało", "Wenn nichts installiert wurde" },
            { @"wymagane przez gry i aplikacje", "erforderlich fur Spiele und Anwendungen" },
            { @"Uruchamianie zaawansowanej optymalizacji sieci", "Erweiterte Netzwerkoptimierung wird gestartet" },
            { @"Przyspieszenie działania sieci", "Netzwerkleistung optimieren" },
            { @"SIEĆ / INTERNET", "NETZWERK / INTERNET" },
            { @"PRZYWRACANIE USTAWIEŃ FABRYCZNYCH", "STANDARDEINSTELLUNGEN WIEDERHERSTELLEN" },
            { @"Przywracanie", "Wiederherstellen" },
            { @"Reset ustawień sieci", "Netzwerkeinstellungen zurucksetzen" },
            { @"FULL RESTORE ZAKOŃCZONY", "FULL RESTORE ABGESCHLOSSEN" },
            { @"System przywrócony do domyślnych ustawień", "System auf Standardeinstellungen zuruckgesetzt" },
            { @"Eksploratora", "Explorer" },
            { @"planów zasilania i CPU", "Energieplane und CPU-Einstellungen" },
            { @"schedulera i priorytetów CPU", "Scheduler und CPU-Prioritaten" },
            { @"zarządzania pamięcią", "Speicherverwaltung" },
            { @"profili gier", "Spielprofile" },
            { @"ustawień systemu plików", "Dateisystemeinstellungen" },
            { @"usług systemowych", "Systemdienste" },
            { @"interfejsu", "Oberflache" },
            { @"telemetrii i Defendera", "Telemetrie und Defender" },
            { @"Backup rejestru systemowego", "Sicherung der Systemregistrierung" },
            { @"Tworzenie kopii zapasowej rejestru", "Registrierungssicherung wird erstellt" },
            { @"Punkt przywracania systemu", "Systemwiederherstellungspunkt" },
            { @"Ograniczanie zbędnych usług", "Unnotige Dienste werden eingeschrankt" },
            { @"Wymagane usługi", "Erforderliche Dienste" },
            { @"Konfigurowanie wymaganych usług", "Erforderliche Dienste werden konfiguriert" },
            { @"Usługi zostały skonfigurowane", "Dienste wurden konfiguriert" },
            { @"Aplikacje w tle", "Hintergrund-Apps" },
            { @"blokada", "blockiert" },
            { @"wyłączone", "deaktiviert" },
            { @"wyłączenie", "deaktiviert" },
            { @"Lokalizacja", "Standort" },
            { @"Kamera", "Kamera" },
            { @"Rozpoznawanie mowy", "Spracherkennung" },
            { @"Porady", "Tipps" },
            { @"Sugestie", "Vorschlage" },
            { @"Prywatność", "Datenschutz" },
            { @"Telemetria", "Telemetrie" },
            { @"Diagnostyka", "Diagnose" },
            { @"Optymalizacja pamięci wirtualnej", "Optimierung des virtuellen Speichers" },
            { @"Pamięć wirtualna", "Virtueller Speicher" },
            { @"Wykryto pamięć RAM", "Erkannter RAM" },
            { @"Profil jądra", "Kernelprofil" },
            { @"Domyślne zachowanie jądra", "Standardverhalten des Kernels" },
            { @"Preferuj RAM dla komponentów jądra", "RAM fur Kernelkomponenten bevorzugen" },
            { @"Pagefile pozostaje kontrolowany przez system", "Die Auslagerungsdatei bleibt systemverwaltet" },
            { @"Cel: preferować RAM bez agresywnego ograniczania pliku wymiany", "Ziel: RAM bevorzugen, ohne die Auslagerungsdatei aggressiv zu begrenzen" },
            { @"Ustawianie polityki jądra pamięci", "Kernelrichtlinie fur den Speicher wird gesetzt" },
            { @"Włączanie systemowego zarządzania pagefile", "Systemverwaltete Auslagerungsdatei wird aktiviert" },
            { @"Usuwanie ręcznej konfiguracji pagefile", "Manuelle Pagefile-Konfiguration wird entfernt" },
            { @"Włączanie kompresji pamięci", "Speicherkomprimierung wird aktiviert" },
            { @"Kompresja pamięci i bezpieczne ustawienia pomagają dłużej utrzymać dane w RAM", "Speicherkomprimierung und sichere Einstellungen helfen, Daten langer im RAM zu halten" },
            { @"Windows dalej może użyć pagefile, ale bez wymuszonego małego limitu", "Windows kann die Auslagerungsdatei weiter nutzen, aber ohne erzwungenes kleines Limit" },
            { @"Czy usunąć wszystkie pliki z folderu Pobrane", "Alle Dateien aus dem Downloads-Ordner loschen" },
            { @"Pobrane", "Downloads" },
            { @"Pomijam", "Uberspringe" },
            { @"\bNie\b", "Nein" },
            { @"Odwiedź", "Besuchen Sie" }
        };
    }

    /// <summary>
    /// Turns ASCII-only Polish from the script back into correctly accented words with ordinal,
    /// case-sensitive Replace calls in a fixed order. Longer forms come before their prefixes:
    /// "pamieci" must run before "pamiec", or "pamieci" would become "pamięći". Already-accented
    /// text passes through unchanged because the ASCII patterns no longer occur in it.
    /// </summary>
    private string NormalizePolishLogText(string text)
    {
        string result = text;
        result = result.Replace("pamiecia", "pamięcią");
        result = result.Replace("pamieci", "pamięci");
        result = result.Replace("Pamieci", "Pamięci");
        result = result.Replace("Pamiec", "Pamięć");
        result = result.Replace("pamiec", "pamięć");
        result = result.Replace("jadra", "jądra");
        result = result.Replace("komponentow", "komponentów");
        result = result.Replace("recznej", "ręcznej");
        result = result.Replace("Wlaczanie", "Włączanie");
        result = result.Replace("wlaczanie", "włączanie");
        result = result.Replace("uzyc", "użyć");
        result = result.Replace("malego", "małego");
        result = result.Replace("pomagaja", "pomagają");
        result = result.Replace("dluzej", "dłużej");
        result = result.Replace("utrzymac", "utrzymać");
        result = result.Replace("zbednych", "zbędnych");
        result = result.Replace("uslug", "usług");
        result = result.Replace("Uslugi", "Usługi");
        result = result.Replace("zostaly", "zostały");
        result = result.Replace("Oproznianie", "Opróżnianie");
        result = result.Replace("plikow", "plików");
        result = result.Replace("podrecznej", "podręcznej");
        result = result.Replace("magazynu komponentow", "magazynu komponentów");
        result = result.Replace("zakonczona", "zakończona");
        result = result.Replace("zakonczone", "zakończone");
        result = result.Replace("zakonczyl", "zakończył");
        result = result.Replace("pomyslnie", "pomyślnie");
        result = result.Replace("Blad", "Błąd");
        result = result.Replace("BLAD", "BŁĄD");
        result = result.Replace("Nie udalo sie", "Nie udało się");
        result = result.Replace("Upewnij sie", "Upewnij się");
        result = result.Replace("sa juz", "są już");
        result = result.Replace("prosze", "proszę");
        result = result.Replace("wybor", "wybór");
        result = result.Replace("Nieprawidlowy", "Nieprawidłowy");
        result = result.Replace("Pelne", "Pełne");
        result = result.Replace("Oszczedzanie", "Oszczędzanie");
        result = result.Replace("Zrownowazony", "Zrównoważony");
        result = result.Replace("dzialanie", "działanie");
        result = result.Replace("dzialania", "działania");
        result = result.Replace("Przywracanie ustawien", "Przywracanie ustawień");
        return result;
    }

    /// <summary>
    /// Builds the form that TranslateKnownBatchLogLine matches against. It removes diacritics,
    /// lowercases, deletes "[n/m]" counters, turns every character outside a-z, 0-9 and : / + ( ) .
    /// [ ] - into a space, and collapses spaces. For example, "[2/4] Włączanie systemowego
    /// zarządzania pagefile..." becomes "wlaczanie systemowego zarzadzania pagefile...".
    /// </summary>
    private string NormalizeLogLine(string text)
    {
        string working = RemovePolishDiacritics(text).ToLowerInvariant();
        // Counters are removed before the character filter, while their brackets and slash are
        // still present. Once removed, steps such as "[1/4]" and "[3/4]" normalise to the same
        // text as the bare phrase.
        working = Regex.Replace(working, @"\[[0-9]+/[0-9]+\]\s*", string.Empty);
        // Characters not in the kept set, including letters left garbled after repair, become
        // single spaces. This is why TranslateUnclearBatchLine can only match the readable stems.
        working = Regex.Replace(working, @"[^a-z0-9:/+().\[\] -]+", " ");
        working = Regex.Replace(working, @"\s+", " ").Trim();
        return working;
    }

    /// <summary>
    /// Maps the nine lower-case and nine upper-case Polish letters to their unaccented base
    /// letters. Every other character, including other accented letters, is left unchanged.
    /// </summary>
    private string RemovePolishDiacritics(string text)
    {
        string value = text;
        value = value.Replace("ą", "a").Replace("ć", "c").Replace("ę", "e").Replace("ł", "l").Replace("ń", "n").Replace("ó", "o").Replace("ś", "s").Replace("ź", "z").Replace("ż", "z");
        value = value.Replace("Ą", "A").Replace("Ć", "C").Replace("Ę", "E").Replace("Ł", "L").Replace("Ń", "N").Replace("Ó", "O").Replace("Ś", "S").Replace("Ź", "Z").Replace("Ż", "Z");
        return value;
    }

    /// <summary>
    /// Removes leftover garbled sequences that RepairMojibake did not resolve. Each character from
    /// the leading set, plus up to four following characters that are not letters, digits or common
    /// punctuation, becomes a space. Some fixed sequences become a hyphen or a space. Whitespace is
    /// then collapsed and trimmed, which also removes any leading indentation the script printed.
    /// </summary>
    private string RemoveKnownMojibakeNoise(string text)
    {
        string cleaned = text;
        cleaned = Regex.Replace(cleaned, @"[ÄĂÅÂÃ][^A-Za-z0-9\[\]\(\):/\.+-]{0,4}", " ");
        cleaned = cleaned.Replace("â€“", "-").Replace("â€”", "-").Replace("â€ž", " ").Replace("â€ś", " ").Replace("â€ť", " ").Replace("â€š", " ");
        cleaned = cleaned.Replace("Ă„", " ").Replace("Ä‚", " ").Replace("Ă˘", " ").Replace("Äą", " ").Replace("Äľ", " ").Replace("Ë\u0098", " ");
        cleaned = Regex.Replace(cleaned, @"\s+", " ").Trim();
        return cleaned;
    }

    /// <summary>
    /// True only for non-empty text made of '=', '-' and spaces, for example "----". An empty
    /// string does not match because the pattern needs at least one character.
    /// </summary>
    private bool IsSeparatorLine(string normalized)
    {
        return Regex.IsMatch(normalized, @"^[=\- ]+$");
    }

    /// <summary>
    /// Matches lines made only of '=', '-', '.', spaces, digits and '%', optionally inside one pair
    /// of brackets. For example, "[====   45.0%]" is kept as it stands and is never translated.
    /// </summary>
    private bool IsProgressLine(string line)
    {
        return Regex.IsMatch(line.Trim(), @"^\[?[= \-\.0-9%]+\]?$");
    }

    /// <summary>
    /// Picks one of the three fixed strings by currentLanguage. Any value other than English or
    /// German falls to the Polish text.
    /// </summary>
    private string L(string polish, string english, string german)
    {
        switch (currentLanguage)
        {
            case AppLanguage.English:
                return english;
            case AppLanguage.German:
                return german;
            default:
                return polish;
        }
    }

    /// <summary>
    /// Attempts at most two rounds of reading the text as if its 1252 bytes were UTF-8. A round is
    /// kept unless it raises the suspicious-character count; an equal count is accepted. For
    /// example, if a line has 4 suspicious characters and the first round gives 0, the result is
    /// kept. Text with no suspicious characters is returned untouched.
    /// </summary>
    private string RepairMojibake(string text)
    {
        if (!LooksMojibake(text))
        {
            return text;
        }

        string current = text;
        // The second round handles text that was garbled twice. If the first round was already
        // clean, the second is still tried and is kept unless its count rises.
        for (int attempt = 0; attempt < 2; attempt++)
        {
            string reinterpreted = Reinterpret1252AsUtf8(current);
            if (CountSuspiciousCharacters(reinterpreted) > CountSuspiciousCharacters(current))
            {
                break;
            }

            current = reinterpreted;
        }

        return current;
    }

    /// <summary>
    /// Encodes the text with code page 1252 and decodes those bytes as UTF-8. If the code page
    /// cannot be obtained or encoding throws, the input is returned unchanged, so repair simply
    /// does nothing.
    /// </summary>
    private string Reinterpret1252AsUtf8(string text)
    {
        try
        {
            byte[] bytes = Encoding.GetEncoding(1252).GetBytes(text);
            return Encoding.UTF8.GetString(bytes);
        }
        catch
        {
            return text;
        }
    }

    /// <summary>
    /// Any single character from the suspicious set counts, so even one occurrence triggers a
    /// repair attempt.
    /// </summary>
    private bool LooksMojibake(string text)
    {
        return CountSuspiciousCharacters(text) > 0;
    }

    /// <summary>
    /// Counts how many characters of text appear in the fixed suspicious set. Both the repair loop
    /// and the three-character threshold in TranslateBatchLogLine use this number.
    /// </summary>
    private int CountSuspiciousCharacters(string text)
    {
        int count = 0;
        string suspiciousCharacters = "ÂÃÄÅËâĂĹ�";
        foreach (char ch in text)
        {
            if (suspiciousCharacters.IndexOf(ch) >= 0)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Called from the output event threads and from the debloat action, so it checks
    /// InvokeRequired. Calls from other threads are queued with BeginInvoke instead of Invoke,
    /// which keeps the reader thread from waiting on a busy UI thread.
    /// </summary>
    private void AppendLog(string line)
    {
        if (InvokeRequired)
        {
            BeginInvoke(new Action<string>(AppendLog), line);
            return;
        }

        logBox.AppendText(line + Environment.NewLine);
    }

    /// <summary>
    /// Switches every interactive control between enabled and disabled together and sets the status
    /// text. The BeginInvoke branch lets it be called from a worker thread. isRunning is written
    /// only on the UI thread, where RunOptionAsync and RestartWindowsAsync read it.
    /// </summary>
    private void SetRunningState(bool running, string status)
    {
        if (InvokeRequired)
        {
            BeginInvoke(new Action<bool, string>(SetRunningState), running, status);
            return;
        }

        isRunning = running;
        runButton.Enabled = !running;
        restartButton.Enabled = !running;
        supportButton.Enabled = !running;
        clearButton.Enabled = !running;
        closeButton.Enabled = !running;
        optionsList.Enabled = !running;
        languageCombo.Enabled = !running;
        statusLabel.Text = status;
    }

    /// <summary>
    /// Returns null when the logo file is absent. The image is copied into a new Bitmap because an
    /// Image made by FromStream needs its stream open for its whole life; the copy lets both the
    /// stream and the temporary image be disposed here.
    /// </summary>
    private Image TryLoadLogoImage()
    {
        string logoPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logo-ValmeRex.png");
        if (!File.Exists(logoPath))
        {
            return null;
        }

        using (FileStream stream = new FileStream(logoPath, FileMode.Open, FileAccess.Read))
        using (Image image = Image.FromStream(stream))
        {
            return new Bitmap(image);
        }
    }

    /// <summary>
    /// Draws a 20x14 flag for each language on a white bitmap. Polish is a white top half over a
    /// red bottom half. English is a blue field with a white cross 4 px wide and a red cross 2 px
    /// wide centred on it. German is three bands, 5, 4 and 5 rows high. Any other language value
    /// gives a plain white bitmap.
    /// </summary>
    private Bitmap CreateFlagBitmap(AppLanguage language)
    {
        Bitmap bitmap = new Bitmap(20, 14);
        using (Graphics g = Graphics.FromImage(bitmap))
        {
            g.Clear(Color.White);
            switch (language)
            {
                case AppLanguage.Polish:
                    g.FillRectangle(Brushes.White, 0, 0, 20, 7);
                    g.FillRectangle(new SolidBrush(Color.FromArgb(220, 38, 38)), 0, 7, 20, 7);
                    break;
                case AppLanguage.English:
                    g.FillRectangle(new SolidBrush(Color.FromArgb(29, 78, 216)), 0, 0, 20, 14);
                    g.FillRectangle(Brushes.White, 8, 0, 4, 14);
                    g.FillRectangle(Brushes.White, 0, 5, 20, 4);
                    g.FillRectangle(new SolidBrush(Color.FromArgb(220, 38, 38)), 9, 0, 2, 14);
                    g.FillRectangle(new SolidBrush(Color.FromArgb(220, 38, 38)), 0, 6, 20, 2);
                    break;
                case AppLanguage.German:
                    g.FillRectangle(Brushes.Black, 0, 0, 20, 5);
                    g.FillRectangle(new SolidBrush(Color.FromArgb(220, 38, 38)), 0, 5, 20, 4);
                    g.FillRectangle(new SolidBrush(Color.FromArgb(250, 204, 21)), 0, 9, 20, 5);
                    break;
            }
        }

        return bitmap;
    }

    /// <summary>
    /// Builds the window icon from the same logo file, scaled to 64x64. GetHicon creates an
    /// unmanaged icon handle that the Icon from FromHandle does not own. The clone is therefore
    /// made before the handle is destroyed in finally, so the returned icon outlives it.
    /// </summary>
    private Icon TryLoadWindowIcon()
    {
        string logoPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logo-ValmeRex.png");
        if (!File.Exists(logoPath))
        {
            return null;
        }

        using (Bitmap source = new Bitmap(logoPath))
        using (Bitmap square = new Bitmap(source, new Size(64, 64)))
        {
            IntPtr handle = square.GetHicon();
            try
            {
                using (Icon tempIcon = Icon.FromHandle(handle))
                {
                    return (Icon)tempIcon.Clone();
                }
            }
            finally
            {
                // The handle from GetHicon is released whether or not cloning succeeded, so a
                // failed load does not leave a GDI icon handle behind.
                NativeMethods.DestroyIcon(handle);
            }
        }
    }

    /// <summary>
    /// The shared card style: it fills its cell with a pale background and a single-line border.
    /// Each caller passes its own inner padding and sets the outer margin afterwards.
    /// </summary>
    private Panel CreateCardPanel(Padding padding)
    {
        Panel panel = new Panel();
        panel.Dock = DockStyle.Fill;
        panel.BackColor = Color.FromArgb(244, 249, 255);
        panel.Padding = padding;
        panel.BorderStyle = BorderStyle.FixedSingle;
        return panel;
    }

    /// <summary>
    /// Styles the run button as a filled blue button of 216 x 46 with no border. The 12 px right
    /// margin spaces it from the next button in the flow panel.
    /// </summary>
    private void ConfigurePrimaryButton(Button button)
    {
        button.AutoSize = false;
        button.Size = new Size(216, 46);
        button.FlatStyle = FlatStyle.Flat;
        button.FlatAppearance.BorderSize = 0;
        button.BackColor = Color.FromArgb(37, 99, 235);
        button.ForeColor = Color.White;
        button.Font = new Font("Segoe UI Semibold", 10.5F, FontStyle.Bold, GraphicsUnit.Point);
        button.Margin = new Padding(0, 0, 12, 0);
        button.Padding = new Padding(0);
        button.TextAlign = ContentAlignment.MiddleCenter;
    }

    /// <summary>
    /// Same size rules as the primary button but with a white fill and a 1 px border. Only the
    /// width varies, and it is passed in by BuildLayout.
    /// </summary>
    private void ConfigureSecondaryButton(Button button, int width)
    {
        button.AutoSize = false;
        button.Size = new Size(width, 46);
        button.FlatStyle = FlatStyle.Flat;
        button.FlatAppearance.BorderColor = Color.FromArgb(193, 209, 229);
        button.FlatAppearance.BorderSize = 1;
        button.BackColor = Color.White;
        button.ForeColor = Color.FromArgb(30, 41, 59);
        button.Font = new Font("Segoe UI Semibold", 10.5F, FontStyle.Bold, GraphicsUnit.Point);
        button.Margin = new Padding(0, 0, 12, 0);
        button.Padding = new Padding(0);
        button.TextAlign = ContentAlignment.MiddleCenter;
    }

    /// <summary>
    /// Starts shutdown.exe with "/r /t 0", which asks for a restart with no delay, and waits for it
    /// to exit. A process that does not start, or an exit code other than 0, becomes an
    /// InvalidOperationException that RestartWindowsAsync reports and uses to re-enable the
    /// controls.
    /// </summary>
    private void PerformWindowsRestart()
    {
        ProcessStartInfo startInfo = new ProcessStartInfo();
        startInfo.FileName = "shutdown.exe";
        startInfo.Arguments = "/r /t 0";
        startInfo.UseShellExecute = false;
        startInfo.CreateNoWindow = true;
        startInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;

        using (Process process = new Process())
        {
            process.StartInfo = startInfo;
            if (!process.Start())
            {
                throw new InvalidOperationException(UiText.T(currentLanguage, "restart_failed"));
            }

            process.WaitForExit();
            if (process.ExitCode != 0)
            {
                throw new InvalidOperationException(UiText.T(currentLanguage, "restart_failed"));
            }
        }
    }
}
