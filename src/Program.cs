/*
 * Runs a Windows Forms app whose main window has a top bar, a left column of buttons and a body
 * area, and all child windows share one Function instance. Each side button builds a new child
 * form when clicked, and Show_Window embeds that form, borderless, in the body. On load, a false
 * Is_Latest_Version leads to Updates and nothing else. Otherwise it initializes, colors the panels
 * and makes sure Config/Setting.ini exists. It starts AcceptMatch in the background only when that
 * file reads "True", always starts Champion_Select, and then shows the home window.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

class Program
{
    [STAThread]
    static void Main()
    {
        Application.EnableVisualStyles();
        Application.Run(new MainForm());
    }
}

class MainForm : Form  // 메인 창: 맨위 패널, 왼쪽 패널, 각 창이 들어가는 패널
{
    private Function function = new Function();
    private Panel Title = new Panel { Dock = DockStyle.Top, Height = 40 };
    private Panel Side = new Panel { Dock = DockStyle.Left, Width = 160 };
    private Panel Body = new Panel { Dock = DockStyle.Fill };

    public MainForm()
    {
        Text = "rm2";
        ClientSize = new Size(760, 460);
        // Docking is laid out from the last added control back to the first, so Title takes the
        // full width, Side fills the left below it, and Body, added first, gets the space left
        // over.
        Controls.Add(Body);
        Controls.Add(Side);
        Controls.Add(Title);
        Side_Button("룬 가져오기", () => new RuneGetForm(function));  // docked at the top: the last one added stands first
        Side_Button("룬 재설정", () => new RuneResetForm(function));
        Side_Button("홈", () => new HomeForm(function));
        Load += MainForm_Load;
    }
    /// <summary>
    /// Takes a factory rather than a form, so every click builds a fresh window whose constructor
    /// reads current data again.
    /// </summary>
    private void Side_Button(string text, Func<Form> window)
    {
        Button button = new Button { Text = text, Dock = DockStyle.Top, Height = 45, FlatStyle = FlatStyle.Flat, ForeColor = Color.White };
        button.Click += (sender, e) => Show_Window(window());
        Side.Controls.Add(button);
    }
    private void Show_Window(Form form)
    {
        // Removes the previously shown window so that only one child fills the body at a time.
        Body.Controls.Clear();
        form.FormBorderStyle = FormBorderStyle.None;
        form.Dock = DockStyle.Fill;
        function.Home_Panel_Set(Body, form);
    }
    private void MainForm_Load(object sender, EventArgs e)
    {
        // When the version check fails, the return skips initialization, both threads and the home
        // window.
        if (!function.Is_Latest_Version())
        {
            function.Updates();
            return;
        }
        function.Initialize();
        function.Initialize_Panel_Color(Title, Side);
        if (!File.Exists("./Config/Setting.ini"))
        {
            // A first run writes "True", so AcceptMatch starts by default.
            function.File_Create("./Config/Setting.ini", "True");
        }
        // Trim lets a trailing newline still match. The comparison is case-sensitive, so "true" or
        // "False" leaves AcceptMatch off.
        if (File.ReadAllText("./Config/Setting.ini").Trim() == "True")
        {
            // Background threads do not keep the process alive after the main window closes.
            new Thread(function.AcceptMatch) { IsBackground = true }.Start();
        }
        new Thread(function.Champion_Select) { IsBackground = true }.Start();
        Show_Window(new HomeForm(function));
    }
}

class HomeForm : Form  // 홈 창
{
    /// <summary>
    /// The label reads the shared vari fields once at construction, and Wallet runs just before it
    /// so that BE and RP are current, for example "Name\nLevel 30 (120 / 500)\nBE 1000\nRP 50".
    /// </summary>
    public HomeForm(Function function)
    {
        PictureBox icon = new PictureBox { Location = new Point(20, 20), Size = new Size(100, 100), SizeMode = PictureBoxSizeMode.Zoom };
        function.Summoner_Profile_Icon(icon);
        function.Wallet();
        Label info = new Label { Location = new Point(140, 20), AutoSize = true, Font = new Font(Font.FontFamily, 12) };
        info.Text = vari.SUMMONER_NAME + "\nLevel " + vari.SUMMONER_LEVEL + " (" + vari.SUMMONER_LEVEL_NOW + " / " + vari.SUMMONER_LEVEL_LAST + ")\nBE " + vari.SUMMONER_BE + "\nRP " + vari.SUMMONER_RP;
        Controls.Add(icon);
        Controls.Add(info);
    }
}

class RuneResetForm : Form  // 룬 재설정 창
{
    public RuneResetForm(Function function)
    {
        ListBox list = new ListBox { Location = new Point(20, 20), Size = new Size(260, 380) };
        Button apply = new Button { Text = "적용", Location = new Point(300, 20), Width = 120 };
        TextBox champ = new TextBox { Location = new Point(300, 80), Width = 260 };
        Button download = new Button { Text = "다운로드", Location = new Point(300, 110), Width = 120 };
        // Async handlers keep the window responsive while the rune page is applied or the download
        // runs.
        apply.Click += async (sender, e) => await function.Set_Runes(list);
        download.Click += async (sender, e) => await function.Download_Champ(champ.Text, list);
        Controls.AddRange(new Control[] { list, apply, champ, download });
        // Add_Runes fills the list after the controls exist; per the tests it lists only ./Data
        // .ini files, without the extension.
        function.Add_Runes(list);
    }
}

class RuneGetForm : Form  // 룬 가져오기 창
{
    public RuneGetForm(Function function)
    {
        Button get = new Button { Text = "Get last rune", Location = new Point(20, 20), Width = 160 };
        get.Click += async (sender, e) => await function.Get_Last_Rune();
        Controls.Add(get);
    }
}
