/*
 * Runs the game's network features against a local GameServer on a free loopback port, which Serve
 * announces through the GAME_SERVER variable before the game boots. The server log and the
 * redirected console are captured, so tests can count requests and read ad and store messages.
 * ToRoom saves a stage-4, 5000-coin profile and walks from title to room. BadServer drops
 * connections or never answers them, to show how the request queue fails and then resumes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Play;
using Prime31;
using UnityEngine;
using Xunit;

public class NetworkTests : GameTest
{
	GameServer server;
	readonly StringWriter log = new StringWriter(), console = new StringWriter();
	/// <summary>
	/// Kept so that Dispose can restore the console the constructor replaces.
	/// </summary>
	readonly TextWriter stdout = Console.Out;

	public NetworkTests() { Console.SetOut(console); }

	public override void Dispose()
	{
		// Stopped before base.Dispose deletes the data folder, which also holds the server's data.
		server?.Stop();
		Console.SetOut(stdout);
		base.Dispose();
	}

	static int FreePort()
	{
		// Port 0 lets the system pick an unused port, which is read back and released for the
		// server to bind.
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	void Serve(ServerOptions o = null)
	{
		o ??= new ServerOptions();
		o.DataFolder = Path.Combine(DataPath, "server");
		// Synchronized so that the server can write to the shared log while the test reads it.
		o.Log = TextWriter.Synchronized(log);
		string hostPort = "127.0.0.1:" + FreePort();
		server = new GameServer(hostPort, o);
		server.Start();
		// Set after Start, so the game, which boots later, finds the server already listening.
		Environment.SetEnvironmentVariable("GAME_SERVER", hostPort);
	}

	void ToRoom()
	{
		define.Instance.initialize();
		// Stage 4 fixes the video reward checked later, and 5000 coins is the baseline the
		// purchase tests compare against.
		define._stageno = 4;
		define._coin = 5000;
		// Saved before the boot, so the game loads this profile.
		define.Instance.save_information();
		ToMenu();
		Play();
	}

	void ToMenu()
	{
		BootTo("GameTitle");
		Menu();
	}

	void Menu()
	{
		Engine.Step();
		// The title needs one step to exist, then up to 8 s until its press-any-key prompt is
		// active.
		RunUntil(() => GameTitle.GetTitle().m_pressanykey.gameObject.activeSelf, 8);
		Run("click m_BtnPressAnyKey");
	}

	void Play()
	{
		Run("click m_BtnPlay");
		RunUntil(() => GameRoom.GetRoom() != null && !AutoFade.Fading, 5);
	}

	static GameObject Loading { get { return GameRoom.GetRoom().m_loading; } }

	[Fact]
	public void ResourceCheckSetsAdFlagsAndLinkedGames()
	{
		Serve(new ServerOptions { Banner = false });
		BootTo("GameTitle");
		// The Banner option turns banners off, video stays on, and the two linked games are the
		// server's default list.
		Assert.False(define._isEnableBanner);
		Assert.True(define._isEnableVideo);
		Assert.Equal(new[] { "Sky Orchard", "Tin Knights" }, GameLogo._arrGameMoreInfos.Select(g => g.Title));
	}

	[Fact]
	public void ResourceCheckWithTheServerDownStillReachesTheTitle()
	{
		// Nothing listens on the fresh port, so the resource check fails, yet the boot must still
		// reach the title without errors within 10 s.
		Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:" + FreePort());
		BootTo("GameTitle", 10);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void MoreGamesDownloadsEachImageOnceAndOpensTheStore()
	{
		Serve();
		ToMenu();
		Run("click m_BtnMoreGame");
		UIPanelMoreGameContents[] tiles = Engine.AllObjects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<UIPanelMoreGameContents>()).Where(c => c != null).ToArray();
		Assert.Equal(2, tiles.Length);
		// A width of 8 marks a tile whose downloaded image has been applied.
		RunUntil(() => tiles.All(t => t.m_tex.mainTexture.width == 8), 3);
		// The downloaded image is kept in the data folder under a name built from the game's app
		// id.
		Assert.True(File.Exists(Path.Combine(DataPath, ".example.tinknights.png")));
		Run("click PanelMoreGame/m_BtnExit");
		Run("click m_BtnMoreGame");
		Engine.Run(0.5f);
		// Only two image requests are made over both openings, because the second opening uses the
		// kept files.
		Assert.Equal(2, Regex.Matches(log.ToString(), "GET /images/").Count);
		Assert.Equal(8, Find<UIPanelMoreGameContents>("PanelMoreGame/m_grid/m_contents").m_tex.mainTexture.width);
		Run("click PanelMoreGame/m_grid/m_contents");
		// The store link is checked through the console line it prints.
		Assert.Contains("open URL: https://play.google.com/store/apps/details?id=com.example.skyorchard", console.ToString());
	}

	[Fact]
	public void MoreGamesKeepsNoFailedImageAndAsksForItAgain()
	{
		Serve(new ServerOptions { Games = new List<LinkedGame> { new LinkedGame { Title = "Lost", AppID = ".example.lost", ImageURL = "http://img.example/images/lost.jpg" } } });
		ToMenu();
		Run("click m_BtnMoreGame");
		Engine.Run(1);
		Run("click PanelMoreGame/m_BtnExit");
		Run("click m_BtnMoreGame");
		Engine.Run(1);
		Assert.Empty(Engine.Errors);
		// Nothing is kept for an image that failed, so each opening asks for it again.
		Assert.False(File.Exists(Path.Combine(DataPath, "lost.jpg")));
		Assert.Equal(2, Regex.Matches(log.ToString(), "GET /images/lost.jpg").Count);
	}

	[Fact]
	public void TitleCloudLoadShowsAFailureThenBringsBackTheSavedProfile()
	{
		Serve();
		ToMenu();
		Run("click m_BtnCloudLoad");
		// Nothing has been saved yet, so the first cloud load fails and the loading indicator is
		// hidden again.
		RunUntil(() => Text("PanelMessageBox/m_label") == Localization.Get("CloudLoadFail"), 3);
		Assert.False(GameTitle.GetTitle().m_Loading.activeSelf);
		define._stageno = 6;
		define._coin = 4321;
		UIPanelOption.ServerSaveAskCallback();
		// Waits until the server holds data for this player's id.
		RunUntil(() => server.GetGameData(define.Instance.GetGameCenterIdnr()) != null, 3);
		// The local profile is reset, so stage 6 and 4321 coins can only come back from the
		// server.
		GameTitle.reset_gameinfo();
		Run("click PanelMessageBox/m_btnOK");
		Run("click m_BtnCloudLoad");
		RunUntil(() => GameRoom.GetRoom() != null, 5);
		Engine.Step();
		Assert.Equal(6, define._stageno);
		Assert.Equal("4321", Text("m_labelTotalGold"));
	}

	[Fact]
	public void CloudLoadWithoutSignInAsksToSignIn()
	{
		Serve();
		// With LoginGameCenter set and the player id variable cleared by the harness, cloud load
		// asks the player to sign in and sends no request.
		PlayerPrefs.SetInt("LoginGameCenter", 1);
		ToMenu();
		Run("click m_BtnCloudLoad");
		Assert.Equal(Localization.Get("NotLoginPlayGame"), Text("PanelMessageBox/m_label"));
		Assert.DoesNotContain("loadgamedata", log.ToString());
	}

	[Fact]
	public void RoomCloudSaveThenLoadReloadsTheRoomWithTheSavedProfile()
	{
		Serve();
		ToRoom();
		// The profile saved to the server has hard mode on and 5000 coins.
		define._hard = 1;
		Run("click m_btnOption");
		Run("click m_btnServerSave");
		Run("click PanelMessageBox/m_btnYes");
		RunUntil(() => Text("PanelMessageBox/m_label") == Localization.Get("ServerSave"), 3);
		Assert.False(Loading.activeSelf);
		define._coin = 1;
		define._hard = 0;
		// After the save, the local profile differs in coins and hard mode, and the waves are read
		// with hard mode off.
		define.Instance.save_information();
		GameRuns.read_regeninfos(GameRuns.m_regens);
		Run("click PanelMessageBox/m_btnOK");
		Run("click m_btnServerLoad");
		Run("click PanelMessageBox/m_btnYes");
		GameRoom first = GameRoom.GetRoom();
		// A load replaces the room, so the wait is for a different GameRoom instance.
		RunUntil(() => GameRoom.GetRoom() != null && GameRoom.GetRoom() != first, 5);
		Engine.Step();
		Assert.Equal("5000", Text("m_labelTotalGold"));
		// The next battle takes its waves from the loaded profile's hard table.
		List<_Regen> hardWaves = new List<_Regen>();
		GameRuns.read_regeninfos(hardWaves);
		GameRuns.read_regeninfos(GameRuns.m_regens);
		Assert.Equal(hardWaves[0].totalcount, GameRuns.m_regens[0].totalcount);
	}

	[Fact]
	public void OwnedPurchaseIsRestoredAndAnUnpaidOneClosesTheShop()
	{
		Serve();
		define.Instance.init_purchase();
		// The store reports products[1] as already owned, and restoring it raises the coins from
		// 5000 to 30000.
		GoogleIAB.AddOwnedPurchaseForTest(define._arrProducts[1]);
		ToRoom();
		RunUntil(() => GameRoom.GetRoom().panelMain.BtnQueryInventory.activeSelf, 1);
		Run("click m_BtnQueryInventory");
		RunUntil(() => define._coin == 30000, 1);
		Assert.False(GameRoom.GetRoom().panelMain.BtnQueryInventory.activeSelf);
		Run("click m_btnAlice");
		Run("click m_btnBuyCoin");
		UIEventListener.Click(Program.Find("PanelCash/m_btnCash[0]", g => true));
		// The loading window shows at once. The purchase is never paid, so within 0.1 s the window
		// and the shop both close and no coins are added.
		Assert.True(Loading.activeSelf);
		Engine.Run(0.1f);
		Assert.False(Loading.activeSelf);
		Assert.False(Shown("PanelCash/m_btnExit"));
		Assert.Equal(30000, define._coin);
	}

	[Fact]
	public void PurchaseRefusedByTheServersVerificationCreditsNothing()
	{
		Serve();
		ToRoom();
		// Turned on by hand, so its going off marks the end of the verification round trip.
		GameRoom.GetRoom().LoadingWindowActivity(true);
		GoogleIABEventListener._ProductID = define._arrProducts[0];
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent("receipt", "signature");
		GoogleIABManager.purchaseSucceededEvent(new GooglePurchase { productId = define._arrProducts[0], orderId = "GPA.1" });
		RunUntil(() => !Loading.activeSelf, 3);
		// The server rejects the receipt, so the coins stay at 5000.
		Assert.Contains("POST /verifyinapppurchase -> false", log.ToString());
		Assert.Equal(5000, define._coin);
	}

	[Fact]
	public void VideoRewardPaysTheStageCoinsAndItsCountdownSurvivesARestart()
	{
		Serve();
		ToRoom();
		Run("click m_BtnShowAdsVideo");
		RunUntil(() => Text("PanelAdsReward/m_strRewardNum[0]") == "+ 300", 1);
		// For stage 4 this is the 300 shown on the reward panel.
		Assert.Equal(5000 + CommonDefine.GetVideoRewardCoin(4), define._coin);
		Assert.False(Loading.activeSelf);
		Engine.Step();
		Assert.False(Find<BoxCollider>("m_BtnShowAdsVideo").enabled);
		// The show time is stored in PlayerPrefs.json, which outlives the restart below.
		Assert.Contains("LastAdsVideoShowTime", File.ReadAllText(Path.Combine(DataPath, "PlayerPrefs.json")));
		GameRoom._MaxVideoTime = 0;
		// _MaxVideoTime is zeroed in memory, yet after the restart and 1.5 s the countdown reads
		// 03:xx or 04:xx, so the restart sets it again.
		GameRoom._LastAdsVideoShowTime = DateTime.Now;
		Run("click m_btnBackTitle");
		RunUntil(() => Engine.SceneName == "GameTitle", 5);
		Menu();
		Play();
		Engine.Run(1.5f);
		Assert.Matches("^0[34]:[0-5][0-9]$", Text("m_strRemainAdsVideoTime"));
		Assert.False(Find<BoxCollider>("m_BtnShowAdsVideo").enabled);
	}

	[Fact]
	public void VideoNetworksRotateAndLockForSixHoursAfterAFailure()
	{
		Serve();
		foreach (string key in new[] { "CggA", "CggB", "CggC" }) PlayerPrefs.SetString(key, DateTime.Now.ToBinary().ToString());
		// Three stamps are from now, and only CggD is seven hours old, past the six-hour lock. So
		// AdColony shows the video and its stamp is cleared.
		PlayerPrefs.SetString("CggD", DateTime.Now.AddHours(-7).ToBinary().ToString());
		ToRoom();
		Run("click m_BtnShowAdsVideo");
		RunUntil(() => define._coin > 5000, 1);
		Assert.Contains("[ads] AdColony video shown", console.ToString());
		Assert.False(PlayerPrefs.HasKey("CggD"));
		AdColony.OnVideoFinished(false);
		// The failed AdColony video stamps CggD again, which locks it.
		Assert.True(PlayerPrefs.HasKey("CggD"));
		UnityAdsManager.Instance.ShowAdsVideo(0, null, null);
		UnityAdsManager.Instance.ShowAdsVideo(0, null, null);
		// With every stamp inside six hours, asking for a video ends in this message and no other
		// network is tried.
		Assert.Equal("Please, Try again tomorrow.", Text("PanelMessageBox/m_label"));
		Assert.DoesNotMatch("Unity Ads|Chartboost|Vungle", console.ToString());
	}

	[Fact]
	public void QueuedRequestsRunOneAtATimeInOrder()
	{
		Serve();
		define.Instance.initialize();
		List<string> answers = new List<string>();
		Server.Instance.ReqSaveGameData("player-1", "DATA", (ok, code, data) => answers.Add("save " + ok));
		Server.Instance.ReqLoadGameData("player-1", (ok, code, data) => answers.Add("load " + ok + " " + data));
		RunUntil(() => answers.Count == 2, 3);
		Assert.Equal("save True", answers[0]);
		Assert.StartsWith("load True", answers[1]);
		// The load, queued after the save, answers second and carries the data just saved.
		Assert.Contains("\"GameData\":\"DATA\"", answers[1]);
	}

	// Accepts connections, then drops them (a failed request) or holds them unanswered (a time-out).
	sealed class BadServer : IDisposable
	{
		readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		readonly List<Socket> held = new List<Socket>();
		public int Connections;

		public BadServer(bool hang)
		{
			listener.Start();
			Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
			Task.Run(async () =>
			{
				try
				{
					while (true)
					{
						Socket s = await listener.AcceptSocketAsync();
						Interlocked.Increment(ref Connections);
						// Close(0) resets the connection at once, while a held socket leaves the
						// request unanswered.
						if (hang) lock (held) held.Add(s); else s.Close(0);
					}
				}
				catch (Exception) { }
			});
		}

		/// <summary>
		/// Stopping the listener makes the pending accept throw, and the catch ends the loop.
		/// </summary>
		public void Dispose() { listener.Stop(); lock (held) held.ForEach(s => s.Close()); }
	}

	// Both requests of the stopped queue are answered as failed.
	string QueueTwo()
	{
		define.Instance.initialize();
		string answered = "";
		Server.Instance.ReqSaveGameData("player-1", "DATA", (ok, b, c) => answered += "save " + ok + ";");
		Server.Instance.ReqLoadGameData("player-1", (ok, b, c) => answered += "load " + ok + ";");
		// Two seconds of steps cover the one-second time-out set in the time-out test.
		Engine.Run(2);
		return answered;
	}

	[Fact]
	public void FailedRequestOrNoNetworkStopsTheQueue()
	{
		// The harness clears GAME_SERVER, so there is no network and both requests fail.
		Assert.Equal("save False;load False;", QueueTwo());
		using BadServer bad = new BadServer(false);
		Assert.Equal("save False;load False;", QueueTwo());
		// Only one connection is made, so once the save fails, the load is answered as failed
		// without being sent.
		Assert.Equal(1, bad.Connections);
	}

	[Fact]
	public void TimedOutRequestStopsTheQueueAndALaterRequestIsSent()
	{
		using BadServer bad = new BadServer(true);
		define.Instance.initialize();
		// A one-second time-out makes the held connection fail within the two seconds QueueTwo
		// runs.
		WWWManager.Instance.timeout_time = 1;
		Assert.Equal("save False;load False;", QueueTwo());
		Assert.Equal(1, bad.Connections);
		Server.Instance.ReqLoadGameData("player-1", null);
		// A request made after the queue stopped opens a second connection.
		RunUntil(() => bad.Connections == 2, 1);
	}
}
