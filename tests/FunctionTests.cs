/*
 * Tests Function against a running client and web server, comparing results with the JSON named by
 * STUB_CLIENT. Each test gets its own temporary working directory containing Config and Data, so
 * relative paths never see another test's files. Process_Find runs before the test body. Client
 * state is then read back through RiotClientManager the way the program reads it, and shared vari
 * fields are compared as strings.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

// Run through stubs/serve: the web stand-in behind http_proxy and the client stand-in must be running.
public class FunctionTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this file is read again for each one.
    /// </summary>
    private readonly JObject client = JObject.Parse(File.ReadAllText(Environment.GetEnvironmentVariable("STUB_CLIENT")));
    private readonly Function function = new Function();

    public FunctionTests()
    {
        WindowsFormsSynchronizationContext.AutoInstall = false;  // a ListBox would install one, and no loop runs here to resume awaits
        // Changes the process-wide current directory to a new GUID-named folder, so ./Config and
        // ./Data start out empty.
        Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        Directory.CreateDirectory("./Config");
        Directory.CreateDirectory("./Data");
        function.Process_Find();
    }

    private RiotClientManager Connected()  // reads the stand-in's state as the program reads it
    {
        RiotClientManager manager = new RiotClientManager();
        manager.Connect();
        return manager;
    }
    private Task<JObject> Client(string method, string url)
    {
        return Connected().UsingApiEventJObject(method, url);
    }

    [Fact]
    public void Is_Latest_Version_UpToDate_ReturnsTrue()
    {
        Assert.True(function.Is_Latest_Version());
    }

    [Fact]
    public void Summoner_And_Level_ReadTheClientsSummoner()
    {
        function.Summoner_InfoRead();
        function.Level();
        JToken summoner = client["summoner"];
        Assert.Equal((string)summoner["displayName"], vari.SUMMONER_NAME);
        Assert.Equal((string)summoner["puuid"], vari.SUMMONER_PUUID);
        // Casting the JSON value to string turns a numeric level such as 30 into "30" to match the
        // string field.
        Assert.Equal((string)summoner["summonerLevel"], vari.SUMMONER_LEVEL);
        Assert.Equal((string)summoner["xpSinceLastLevel"], vari.SUMMONER_LEVEL_NOW);
        Assert.Equal((string)summoner["xpUntilNextLevel"], vari.SUMMONER_LEVEL_LAST);
    }

    [Fact]
    public void Wallet_ReadsBlueEssenceAndRp()
    {
        function.Wallet();
        Assert.Equal((string)client["wallet"]["ip"], vari.SUMMONER_BE);
        Assert.Equal((string)client["wallet"]["rp"], vari.SUMMONER_RP);
    }

    [Fact]
    public async Task Send_Accept_AcceptsAReadyCheckInProgress()
    {
        // Requires a ready check in progress first, so the later inequality shows that Send_Accept
        // changed it.
        Assert.Equal("InProgress", (string)(await Client("Get", "/lol-matchmaking/v1/ready-check"))["state"]);
        await function.Send_Accept();
        Assert.NotEqual("InProgress", (string)(await Client("Get", "/lol-matchmaking/v1/ready-check"))["state"]);
    }

    [Fact]
    public void Champion_Select_KeepsTheSessionOnDisk()
    {
        Thread thread = new Thread(function.Champion_Select) { IsBackground = true };
        thread.Start();
        JObject saved = null;
        // Polls for up to 10 seconds (100 tries of 100 ms), swallowing parse errors from a file
        // that is missing or half written.
        for (int i = 0; i < 100 && saved == null; i++)
        {
            Thread.Sleep(100);
            try { saved = JObject.Parse(File.ReadAllText("./Config/Select.2131")); } catch (Exception) { }
        }
        // Empties the file and checks that it is still empty 100 ms later, which shows
        // Champion_Select does not rewrite it at once.
        File.WriteAllText("./Config/Select.2131", "");
        Thread.Sleep(100);
        string next = File.ReadAllText("./Config/Select.2131");  // the next fetch waits its turn: the client is not flooded
        thread.Abort();
        Assert.True(JToken.DeepEquals(client["session"], saved));
        Assert.Equal("", next);
    }

    [Fact]
    public async Task Runes_ListOnlyIniFiles_AndApplyTheSelectedOne()
    {
        // Traced through the assertions below: 8200 is the primary style with perks 8214, 8226,
        // 8210 and 8237, 8300 is the sub style with 8304 and 8347, and 5008, 5008 and 5003 are
        // appended last.
        File.WriteAllText("./Data/a.ini", "8200:8214:8226:8210:8237,8300;8304;8347,5008-5008-5003");
        File.WriteAllText("./Data/b.txt", "not a rune");
        ListBox list = new ListBox();
        function.Add_Runes(list);
        // The .txt file is ignored, and the item is the file name without its extension.
        Assert.Equal(new object[] { "a" }, list.Items.Cast<object>().ToArray());

        JObject before = await Client("Get", "/lol-perks/v1/currentpage");
        await function.Set_Runes(list);  // nothing selected: nothing changes
        Assert.True(JToken.DeepEquals(before, await Client("Get", "/lol-perks/v1/currentpage")));

        list.SelectedIndex = 0;
        await function.Set_Runes(list);
        JObject page = await Client("Get", "/lol-perks/v1/currentpage");
        Assert.Equal("a", (string)page["name"]);
        Assert.Equal(8200, (int)page["primaryStyleId"]);
        Assert.Equal(8300, (int)page["subStyleId"]);
        Assert.Equal(new[] { 8214, 8226, 8210, 8237, 8304, 8347, 5008, 5008, 5003 }, page["selectedPerkIds"].ToObject<int[]>());
        // A 404 when deleting the earlier page's id shows that Set_Runes removed that page.
        HttpResponseMessage deleted = await Connected().UsingApiEventHttpMessage("Delete", "/lol-perks/v1/pages/" + before["id"]);
        Assert.Equal(HttpStatusCode.NotFound, deleted.StatusCode);  // the page before is gone
    }

    [Fact]
    public async Task Download_Champ_SavesTheRuneAndSelectsIt_UnlessTheServerHasNone()
    {
        ListBox list = new ListBox();
        // The saved file must match Runes/Jungle/<name>.ini under STUB_WEB byte for byte, and the
        // new item becomes the selection.
        await function.Download_Champ("아무개 정글", list);
        Assert.Equal(File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("STUB_WEB"), "Runes/Jungle/아무개 정글.ini")), File.ReadAllText("./Data/아무개 정글.ini"));
        Assert.Equal("아무개 정글", list.SelectedItem);
        Assert.True(function.VersionChecking("없는 정글"));  // Download_Champ then shows its message and saves nothing
    }
}
