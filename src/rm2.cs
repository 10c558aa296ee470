/*
 * Drives a desktop helper for the game client through the client's local HTTPS API. Process_Find
 * finds the running client, reads its lockfile into the static ClientData fields and connects
 * clientManager. The other Function methods then send requests through clientManager; most write
 * each JSON reply to a file under ./Config and read values back out by fixed line positions into
 * the static vari properties. Rune pages move between the client and ./Data .ini files in one
 * compact text format, and two endless loops poll champion select and match ready checks.
 * Initialize must run first, because the summoner readers need the connection and Summoner.2131.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

/// <summary>
/// Static connection state shared by every Function instance, filled in by Process_Find and
/// overwritten on each call to it.
/// </summary>
class ClientData
{
    public const string CLIENT_NAME = "LeagueClientUx";  // 클라이언트 이름
    public const string GAME_CLIENT_NAME = "League of Legends";  // 게임 클라이언트 이름
    public static Process clientProcess;
    public static Process gameClientProcess;
    public static string LeaguePath { get; set; }  // 롤 경로
    public static string Token { get; set; }  // 락 토큰
    public static ushort Port { get; set; }  // 락 포트
    public static string ApiUrl { get; set; }  // 프로세스로 가져온거 합치는거
}

class Function
{
    /// <summary>
    /// Every API call in Function goes through this single manager, which Process_Find connects.
    /// </summary>
    private RiotClientManager clientManager = new RiotClientManager();
    public string rune_url;

    // 기타
    public void Initialize()  // 기본 함수
    {
        // The order matters: Process_Find must connect before Summoner_InfoRead requests data, and
        // Level reads the file that Summoner_InfoRead has just written.
        try
        {
            Directory.CreateDirectory("./Config");
            Directory.CreateDirectory("./Data");
            Update_Content();
            Process_Find();  // 롤 클라이언트 찾기
            Summoner_InfoRead();  // 소환사 정보 읽기
            Level();  // 레벨 가져오기
        }
        catch (Exception ex)
        {
            // Any failure in the chain shows the innermost exception message and relaunches the
            // application, so the whole sequence runs again from the start.
            MessageBox.Show(ex.GetBaseException().Message);
            Application.Restart();
        }
    }
    public void Update_Content()
    {
        FileInfo info = new FileInfo("./Config/dd");
        // The notice appears only while ./Config/dd is missing; the file is created right after,
        // so later starts skip it.
        if (!info.Exists)
        {
            MessageBox.Show("기능: \"Get last rune\", \"매칭 자동 수락 (수정)\"\n\n\"Get last rune\": 자신이 마지막에 사용한 룬의 정보를 .ini파일로 가져올 수 있습니다.\n\"매칭 자동 수락\": /Config/Setting.ini 파일에서 True를 False로 고쳐 비활성화할 수 있습니다. True 시 기능이 무한 반복 됩니다.\n\n2021-05-23", "Update");
            File_Create("./Config/dd", "V");
        }
        else
        {
            return;
        }
    }
    public bool Is_Latest_Version()
    {
        string now_version = "1.1.4";  // 여기에 쓰여진 버전과 Version.2131의 맨 윗줄과 동일하지 않은 경우 최신버전으로 업데이트됨.
        using (WebResponse response = WebRequest.CreateHttp("http://resources.example/Version.2131").GetResponse())
        {
            using (Stream stream = response.GetResponseStream())
            {
                using (StreamReader sr = new StreamReader(stream))
                {
                    // Only the first line of the response is compared, after trailing whitespace
                    // is trimmed.
                    string line = sr.ReadLine().TrimEnd();
                    // An HTML page instead of a version string is treated as "server is updating",
                    // and the process ends at once.
                    if (line.Contains(@"<!DOCTYPE html>"))
                    {
                        // 업데이트 중
                        MessageBox.Show("프로그램이 업데이트 중입니다.");
                        Environment.Exit(0);
                        return true;
                    }
                    if (line == now_version)
                    {
                        // 업데이트 필요없음
                        return true;
                    }
                    else
                    {
                        // 업데이트 필요
                        MessageBox.Show("최신 버전이 발견되었습니다. 업데이트를 진행합니다");
                        // On a version mismatch the message loop is asked to close and false is
                        // returned.
                        Application.Exit();
                        return false;
                    }
                }
            }
        }
    }
    public void Updates()
    {
        // Starts PowerShell without waiting for it: the command deletes Extract.exe in the working
        // directory and then downloads a new copy under the same name.
        Process.Start("powershell.exe", "-COMMAND DEL Extract.exe\r\n" +
        @"Invoke-WebRequest -Uri ""http://resources.example/Extract.exe"" -OutFile ""Extract.exe""");
    }
    public void Process_Find()  // 실행중인 롤 게임클라 프로세스 찾기
    {
        try  // 롤 클라가 키진 상태를 감지
        {
            // Indexing [0] throws when no matching process exists, which drops into the catch
            // below and ends the program.
            ClientData.clientProcess = Process.GetProcessesByName(ClientData.CLIENT_NAME)[0];
            ClientData.LeaguePath = Path.GetDirectoryName(ClientData.clientProcess.MainModule.FileName);

            // FileShare.ReadWrite lets the lockfile be opened while the running client still holds
            // it open.
            using (FileStream fs = new FileStream(Path.Combine(ClientData.LeaguePath, "lockfile"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (var sr = new StreamReader(fs))
                {
                    // The lockfile is one colon-separated line, and the port is field 2 and the
                    // token field 3; for "a:b:5000:xyz:c" Port becomes 5000 and Token becomes
                    // "xyz".
                    string[] split = sr.ReadToEnd().Split(':');
                    ClientData.Token = split[3];
                    ClientData.Port = ushort.Parse(split[2]);
                    ClientData.ApiUrl = "https://127.0.0.1:" + ClientData.Port + "/";

                    System.Console.WriteLine($"Port : {ClientData.Port}");
                    System.Console.WriteLine("ApiUri : " + ClientData.ApiUrl);
                }
            }
            clientManager.Connect();
        }
        catch  // 실행되지 않았으면 에러 메시지 전송 후 종료
        {
            MessageBox.Show("프로그램을 찾을 수 없습니다.");
            Environment.Exit(0);
        }
    }
    public void Initialize_Panel_Color(Panel Title, Panel Side)  // 각각 맨위 패널과 왼쪽 패널의 색상을 초기화시켜주는 창
    {
        Title.BackColor = System.Drawing.ColorTranslator.FromHtml("#1B1D23");
        Side.BackColor = System.Drawing.ColorTranslator.FromHtml("#272C36");
    }
    
    // 홈 창
    public void Home_Panel_Set(Panel panel, Form form)  // 홈 화면의 패널에 폼 집어넣기
    {
        // A Form must stop being top-level before WinForms lets it be added as a child control of
        // the panel.
        form.TopLevel = false;
        panel.Controls.Add(form);
        form.Show();
    }
    public void Wallet()  // 값 읽어오기
    {
        try
        {
            // Wait blocks until the JSON has been written, so the file read below sees the new
            // reply.
            Get_Data("./Config/Wallet.2131", "Get", "/lol-store/v1/wallet").Wait();
            string[] Text = File.ReadAllLines("./Config/Wallet.2131");
            for (int i = 0; i < Text.Length; i++)
            {
                if (i == 1)
                {
                    vari.SUMMONER_BE = Text[i].Split(':')[1].Replace(",", "").Replace(" ", "");
                }
                if (i == 2)
                {
                    vari.SUMMONER_RP = Text[i].Split(':')[1].Replace(",", "").Replace(" ", "");
                }
            }
        }
        catch (Exception ex)  // 실패 시 프로그램 다시시작
        {
            MessageBox.Show(ex.GetBaseException().Message);
            Application.Restart();
        }
    }
    public void Champion_Select()  // 챔피언 선텍 정보를 계속 가져옴
    {
        // Never returns; every 500 ms it overwrites Select.2131 with the current champion-select
        // session, so it blocks whichever thread calls it.
        while (true)
        {
            Get_Data("./Config/Select.2131", "Get", "/lol-champ-select/v1/session").Wait();
            Thread.Sleep(500);
        }
    }
    public async Task Get_Data(string fileName, string Method, string Command, string Data = null)
    {
        // ConfigureAwait(false) lets the continuation run off the UI thread, which keeps callers
        // that block on .Wait() from waiting on themselves.
        var json = await clientManager.UsingApiEventJObject(Method, Command, Data).ConfigureAwait(false);
        // Each call replaces the whole file, so a file always holds only the latest reply.
        File_Create(fileName, json.ToString());
        System.Console.WriteLine(json);
    }
    public void Summoner_InfoRead()  // 소환사 정보 읽기
    {
        Get_Data("./Config/Summoner.2131", "Get", "/lol-summoner/v1/current-summoner").Wait();
        string[] Text = File.ReadAllLines("./Config/Summoner.2131");
        for (int i = 0; i < Text.Length; i++)
        {
            if (i == 2)
            {
                vari.SUMMONER_NAME = Text[i].Split(':')[1].Replace("\"", "").Replace(",", "").Replace(" ", "");
            }
            if (i == 7)
            {
                vari.SUMMONER_PUUID = Text[i].Split(':')[1].Replace("\"", "").Replace(",", "").Replace(" ", "");
            }
        }
    }
    public void Summoner_Profile_Icon(PictureBox pictureBox)  // 소환사 아이콘 가져오기
    {
        // Uses the Summoner.2131 file written by Summoner_InfoRead rather than asking the client
        // again, so it must be called after that method.
        string[] Text = File.ReadAllLines("./Config/Summoner.2131");
        for (int i = 0; i < Text.Length; i++)
        {
            if (i == 6)
            {
                string num = Text[i].Split(':')[1].Replace("\"", "").Replace(",", "").Replace(" ", "");
                WebClient webClient = new WebClient();
                Uri iconUri = new Uri("http://ddragon.leagueoflegends.com/cdn/10.24.1/img/profileicon/" + num + ".png");
                webClient.DownloadFile(iconUri, "./Config/MyProfileIcon.jpg");
                vari.SUMMONER_PROFILE_ICON_ADDRESS = iconUri.ToString();
                pictureBox.Load(@"./Config/MyProfileIcon.jpg");
            }
        }
    }
    public async Task Send_Accept()  // 매치 자동 수락
    {
        string readyCheck = (await clientManager.UsingApiEventJObject("Get", "/lol-matchmaking/v1/ready-check")).ToString();
        // The ready check is tested by a plain substring match on the serialized reply, and the
        // accept POST is sent only when "InProgress" appears.
        if (readyCheck.Contains("InProgress"))
        {
            string accepted = (await clientManager.UsingApiEventJObject("Post", "/lol-matchmaking/v1/ready-check/accept")).ToString();
            System.Console.WriteLine(accepted);
        }
    }
    public void AcceptMatch()  // 매치 매칭 수락을 500밀리초 (0.5초)마다 함
    {
        while (true)
        {
            // The returned task is not awaited, so a new check starts every 500 ms whether or not
            // the previous one has finished.
            Send_Accept();
            Thread.Sleep(500);
        }
    }
    public void Level()  // 소환사의 레벨 가져오기
    {
        string[] Text = File.ReadAllLines("./Config/Summoner.2131");
        if (Text.Length != 0)
        {
            for (int i = 0; i < Text.Length; i++)
            {
                if (i == 16)
                {
                    vari.SUMMONER_LEVEL = Text[i].Replace(" ", "").Split(':')[1].Replace(",", "");
                }
                if (i == 18)
                {
                    vari.SUMMONER_LEVEL_NOW = Text[i].Replace(" ", "").Split(':')[1].Replace(",", "");
                }
                if (i == 19)
                {
                    vari.SUMMONER_LEVEL_LAST = Text[i].Replace(" ", "").Split(':')[1].Replace(",", "");
                }
            }
        }
    }
    public void File_Create(string Title, string Text)
    {
        // StreamWriter(path) overwrites any existing file, and the file is closed before returning
        // so it can be read back at once.
        StreamWriter sw = new StreamWriter(Title);
        sw.Write(Text);
        sw.Close();
    }
    // 룬 재설정 창
    public void Add_Runes(ListBox listBox1)
    {
        // Refreshes the lockfile data and connection first; if the client is no longer running,
        // Process_Find ends the program.
        Process_Find();
        listBox1.Items.Clear();
        Directory.CreateDirectory("./Data");
        DirectoryInfo dInfo = new DirectoryInfo("./Data");
        foreach (FileInfo fileInfo in dInfo.GetFiles())
        {
            // Extension matching ignores case, and the last four characters are cut off, so
            // "Ahri.INI" is listed as "Ahri".
            if (fileInfo.Extension.ToLower().CompareTo(".ini") == 0)
            {
                string result = fileInfo.Name.Substring(0, fileInfo.Name.Length - 4);
                listBox1.Items.Add(result);
            }
        }
    }
    public async Task Set_Runes(ListBox listBox1)  // 룬 설정 하기
    {
        if (listBox1.SelectedItem != null)
        {
            try
            {
                // 룬 이름을 가져온 후 JObject에 저장
                var jsonText = RunePage(listBox1);

                // 저장된 룬을 가져옴
                var currentPage = await clientManager.UsingApiEventJObject("Get", "/lol-perks/v1/currentpage");
                File_Create("./Config/MyRune.2131", currentPage.ToString());
                string Rune_Data_Address = "./Config/MyRune.2131";
                string[] text = File.ReadAllLines(Rune_Data_Address);
                if (text.Length != 0)
                {
                    for (int i = 0; i < text.Length; i++)
                    {
                        if (i == 3)
                        {
                            string Page_ID_Num = text[i].Split(':')[1].Replace(" ", "").Replace(",", "");
                            await clientManager.UsingApiEventHttpMessage("Delete", "/lol-perks/v1/pages/" + Page_ID_Num);
                            await clientManager.UsingApiEventHttpMessage("Post", "/lol-perks/v1/pages", jsonText);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
    private JObject RunePage(ListBox listBox1)
    {
        // Only the first line of ./Data/<selected item>.ini is read.
        StreamReader sr = new StreamReader(string.Format("./Data/{0}.ini", listBox1.SelectedItem));
        string line = sr.ReadLine();
        sr.Close();
        string Name = listBox1.SelectedItem.ToString();
        // Expects the format that Get_Last_Rune writes, "p:s1:s2:s3:s4,sub;s5;s6,s7-s8-s9". For
        // "10:1:2:3:4,20;5;6,7-8-9", primaryStyleId is 10, subStyleId is 20 and selectedPerkIds is
        // [1,2,3,4,5,6,7,8,9]. A missing part or a non-number throws.
        string RuneA = line.Split(',')[0];
        string RuneB = line.Split(',')[1];
        string RuneC = line.Split(',')[2];

        int primaryStyleId = Convert.ToInt32(RuneA.Split(':')[0]);
        int slot1 = Convert.ToInt32(RuneA.Split(':')[1]);
        int slot2 = Convert.ToInt32(RuneA.Split(':')[2]);
        int slot3 = Convert.ToInt32(RuneA.Split(':')[3]);
        int slot4 = Convert.ToInt32(RuneA.Split(':')[4]);
        int subStyleId = Convert.ToInt32(RuneB.Split(';')[0]);
        int slot5 = Convert.ToInt32(RuneB.Split(';')[1]);
        int slot6 = Convert.ToInt32(RuneB.Split(';')[2]);
        int slot7 = Convert.ToInt32(RuneC.Split('-')[0]);
        int slot8 = Convert.ToInt32(RuneC.Split('-')[1]);
        int slot9 = Convert.ToInt32(RuneC.Split('-')[2]);

        JObject jo = new JObject();
        JArray ja = new JArray();

        ja.Add(slot1);
        ja.Add(slot2);
        ja.Add(slot3);
        ja.Add(slot4);
        ja.Add(slot5);
        ja.Add(slot6);
        ja.Add(slot7);
        ja.Add(slot8);
        ja.Add(slot9);

        jo.Add("primaryStyleId", primaryStyleId);
        jo.Add("subStyleId", subStyleId);
        jo.Add("selectedPerkIds", ja);
        // The page is named after the list item, which is the .ini file name without its
        // extension.
        jo.Add("name", Name);
        return jo;
    }
    public bool VersionChecking(string Champ)
    {
        string lane = "";
        // Picks the server folder from a lane word in the name, testing 정글, 탑, 미드, 원딜, 서포터 in that
        // order. The first match wins, so a name with both 탑 and 미드 goes to Top. When no word
        // matches, lane stays empty.
        if (Champ.Contains("정글"))
        {
            lane = "Jungle";
        }
        else if (Champ.Contains("탑"))
        {
            lane = "Top";
        }
        else if (Champ.Contains("미드"))
        {
            lane = "Mid";
        }
        else if (Champ.Contains("원딜"))
        {
            lane = "Bottom";
        }
        else if (Champ.Contains("서포터"))
        {
            lane = "Support";
        }
        using (WebResponse response = WebRequest.CreateHttp("http://resources.example/Runes/" + lane + "/" + Champ + ".ini").GetResponse())
        {
            using (Stream stream = response.GetResponseStream())
            {
                using (StreamReader sr = new StreamReader(stream))
                {
                    string line = sr.ReadLine().TrimEnd();
                    // The return value is inverted relative to the method name: true means an HTML
                    // page came back instead of rune data. Only on false is rune_url set, so
                    // Download_Champ must check this result before using it.
                    if (line.Contains(@"<!DOCTYPE html>"))
                    {
                        return true;
                    }
                    rune_url = "http://resources.example/Runes/" + lane + "/" + Champ + ".ini";
                    return false;
                }
            }
        }
    }
    public async Task Download_Champ(string name, ListBox listBox1)
    {
        if (!(VersionChecking(name)))
        {
            WebClient webClient = new WebClient();
            // Saves into ./Data under the given name, which puts it in the list that Add_Runes
            // rebuilds next.
            webClient.DownloadFile(rune_url, "./Data/" + name + ".ini");
            Add_Runes(listBox1);
            // FindString matches by prefix, so the first list entry starting with the name is
            // selected.
            int index = listBox1.FindString(name);
            listBox1.SetSelected(index, true);
        }
        else
        {
            MessageBox.Show("해당 룬이 업데이트가 안되었습니다. 관리자에게 문의해주세요");
        }
    }

    // 룬 가져오기 창
    public string rune_name = "";
    /// <summary>
    /// These fields hold the pieces parsed by Get_Last_Rune and keep their values between calls.
    /// </summary>
    public string primaryStyleId = "";
    public string slot1 = "";
    public string slot2 = "";
    public string slot3 = "";
    public string slot4 = "";
    public string subStyleId = "";
    public string slot5 = "";
    public string slot6 = "";
    public string slot7 = "";
    public string slot8 = "";
    public string slot9 = "";
    public async Task Get_Last_Rune()
    {
        var json = await clientManager.UsingApiEventJObject("Get", "/lol-perks/v1/currentpage");
        File_Create("./Config/MyRune.2131", json.ToString());
        string[] text = File.ReadAllLines("./Config/MyRune.2131");
        if (text.Length != 0)
        {
            for (int i = 0; i < text.Length; i++)
            {
                if (i == 9)
                {
                    rune_name = text[i].Split(':')[1].Replace(" ", "").Replace(",", "").Replace("\"", "");
                }
                if (i == 11)
                {
                    primaryStyleId = text[i].Split(':')[1].Replace(" ", "").Replace(",", "");
                }
                if (i == 13)
                {
                    slot1 = text[i].Replace(" ", "").Replace(",", "");
                }
                if (i == 14)
                {
                    slot2 = text[i].Replace(" ", "").Replace(",", "");
                }
                if (i == 15)
                {
                    slot3 = text[i].Replace(" ", "").Replace(",", "");
                }
                if (i == 16)
                {
                    slot4 = text[i].Replace(" ", "").Replace(",", "");
                }
                if (i == 17)
                {
                    slot5 = text[i].Replace(" ", "").Replace(",", "");
                }
                if (i == 18)
                {
                    slot6 = text[i].Replace(" ", "").Replace(",", "");
                }
                if (i == 19)
                {
                    slot7 = text[i].Replace(" ", "").Replace(",", "");
                }
                if (i == 20)
                {
                    slot8 = text[i].Replace(" ", "").Replace(",", "");
                }
                if (i == 21)
                {
                    slot9 = text[i].Replace(" ", "").Replace(",", "");
                }
                if (i == 23)
                {
                    subStyleId = text[i].Split(':')[1].Replace(" ", "").Replace(",", "");
                }
            }
        }

        SaveFileDialog dlg = new SaveFileDialog();
        dlg.Filter = "ini File (*.ini)|*.ini";
        dlg.FileName = rune_name;
        // The default file name is the page name. A file saved into ./Data with the .ini extension
        // shows up in Add_Runes.
        dlg.InitialDirectory = "./";
        if (dlg.ShowDialog() == DialogResult.OK)
        {
            StreamWriter sw = new StreamWriter(dlg.FileName);
            // Writes the same separators that RunePage splits on: colons for the primary part,
            // semicolons for the secondary part, and hyphens for the last three slots.
            sw.Write(primaryStyleId + ":" + slot1 + ":" + slot2 + ":" + slot3 + ":" + slot4 + "," + subStyleId + ";" + slot5 + ";" + slot6 + "," + slot7 + "-" + slot8 + "-" + slot9);
            sw.Close();
        }
    }
}

/// <summary>
/// Static string values filled by Function's readers and left null until the matching method has
/// run.
/// </summary>
class vari  // 동알한 프로ㅡ래ㅇ.exe에서 사용되는 전역변수들을 모아놓은 클래스
{
    public static string SUMMONER_NAME { get; set; }  // 소환사 이름
    public static string SUMMONER_PUUID { get; set; }  // 소환사 PUUID
    public static string SUMMONER_PROFILE_ICON_ADDRESS { get; set; }  // 소환사 프로필 주소
    public static string SUMMONER_LEVEL { get; set; }  // 소환사 레벨
    public static string SUMMONER_LEVEL_NOW { get; set; }  // 소환사 레벨 (현재 경험치)
    public static string SUMMONER_LEVEL_LAST { get; set; }  // 소환사 레벨 (이번 레벨에 필요한 최대 경험치)
            
    public static string SUMMONER_BE { get; set; }  // 소환사 블루 에센스
    public static string SUMMONER_RP { get; set; }  // 소환사 RP
}
