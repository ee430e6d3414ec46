/*
 * xUnit tests that drive the game by stepping Engine.Frame by hand and typing into the terminal.
 * One further test starts three player processes that talk over the network. The constructor
 * rebuilds the scene, then runs frames until the log reports the ip and reads the ip and both
 * passwords from the log. Engine, GUI, Network and Info hold static state, so the assembly
 * attribute makes the tests run one at a time.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test boots a computer in a process that is also the server: the Boot level's objects, the Server level's Bank, the Client level's computer.
public class GameTests {
	Computer computer;
	string ip, bankPassword, computerPassword;

	public GameTests() {
		// Earlier tests leave objects and sessions in the static lists. isServer makes
		// RPCMode.Server calls run locally in NetworkView.RPC instead of only going to peers.
		Engine.objects.Clear();
		Info.sessions.Clear();
		Network.isServer = true;
		Player.Levels();
		Player.Boot();
		// The Bank is added directly rather than through the Server level, which would also open
		// port 25000.
		new GameObject("Bank").AddComponent<Bank>();
		computer = Player.AddComputer();
		Run(() => Logged("Ip found at") != null);
		ip = Logged("Your IP Adress Is - ");
		bankPassword = Logged("Your Bank Password Is - ");
		computerPassword = Logged("Your Computer Password Is - ");
	}

	static string[] Log() { return ((CLog)CLog.o).log.Cast<string>().ToArray(); }
	static string Logged(string prefix) { return Log().Where(l => l.Contains(prefix)).Select(l => l.Substring(l.IndexOf(prefix) + prefix.Length)).FirstOrDefault(); }
	static void Run(Func<bool> until) {
		// Up to 3000 frames, sleeping 1 ms each so background Ping and WWW tasks can finish. It
		// returns quietly if until never holds, leaving the following asserts to fail.
		for (int i = 0; i < 3000; i++, Thread.Sleep(1)) {
			Engine.Frame();
			if (until()) return;
		}
	}
	// Types a line into the terminal as the player does and returns the lines it added to the screen.
	string Type(string line) {
		int start = computer.screen.length;
		// TextField appends typed text only to the field whose name equals GUI.focus, and Frame
		// clears typed and the key afterwards, so one frame takes exactly one line.
		GUI.FocusControl("input");
		GUI.typed = line;
		Event.current.keyCode = KeyCode.Return;
		Engine.Frame();
		return string.Join("\n", computer.screen.Cast<string>().Skip(start));
	}

	[Fact]
	public void ClientLevelBootsComputer() {
		// Empties the log so Logged sees only lines from the reloaded level; LoadLevel takes
		// effect at the end of the next frame.
		Type("clearlog");
		Application.LoadLevel("Client");
		Run(() => Logged("Ip found at") != null);
		Assert.Matches(@"^\d+\.\d+\.\d+\.\d+$", Logged("Your IP Adress Is - "));
		Assert.Matches(@"^\d{4}$", Logged("Your Bank Password Is - "));
		Assert.Matches(@"^\d{4}$", Logged("Your Computer Password Is - "));
	}

	[Fact]
	public void PingAndUnknownCommand() {
		Assert.Equal("pong", Type("ping"));
		Assert.Equal("Command Not Recognized", Type("pong"));
	}

	[Fact]
	public void ElevateAndPassword() {
		// Changing the password needs root, and "elevate 0" uses a wrong password.
		Assert.Equal("Access Denied!", Type("password " + computerPassword + " 1"));
		Assert.Equal("Access Denied!", Type("elevate 0"));
		Assert.Equal("Elevated To Root", Type("elevate " + computerPassword));
		Assert.Equal("User local Elevated to Root Access!", Logged("[Warning] "));
		Type("password " + computerPassword + " 1");
		// After the change to 1, the old password no longer elevates.
		Assert.Equal("Access Denied!", Type("elevate " + computerPassword));
		Assert.Equal("Elevated To Root", Type("elevate 1"));
	}

	[Fact]
	public void BankAnswersThroughInfo() {
		((Info)Info.o).BankAccount("1.2.3.4", "other");
		Assert.Equal("Bank: Balance Is 100", Type($"balance {ip} {bankPassword}"));
		Assert.Equal("Bank: Access Denied!", Type($"balance {ip} 0"));
		Assert.Equal("Bank: No Such Account!", Type("balance 9.9.9.9 0"));
		Assert.Equal("Bank: Transferred 30 To 1.2.3.4", Type($"transfer {ip} {bankPassword} 1.2.3.4 30"));
		// 100 minus 30 leaves 70, so 71 is more than the balance.
		Assert.Equal("Bank: Insufficient Funds!", Type($"transfer {ip} {bankPassword} 1.2.3.4 71"));
		Assert.Equal("Bank: Insufficient Funds!", Type($"transfer {ip} {bankPassword} 1.2.3.4 -30"));
		Assert.Equal("Bank: No Such Account!", Type($"transfer {ip} {bankPassword} 9.9.9.9 1"));
		Assert.Equal("Bank: Access Denied!", Type($"bankpassword {ip} 0 new"));
		Assert.Equal("Bank: Password Changed", Type($"bankpassword {ip} {bankPassword} new"));
		// 70 shows that the refused transfers moved nothing.
		Assert.Equal("Bank: Balance Is 70", Type($"balance {ip} new"));
	}

	[Fact]
	public void ChatReachesLog() {
		Type("chat hello all");
		Assert.Equal("hello all", Logged($"[Debug] {ip}: "));
	}

	[Fact]
	public void SessionRunsCommandsAndTriggers() {
		// With no connect yet, sendcommand adds no line.
		Assert.Equal("", Type($"sendcommand {ip} ping"));
		Assert.Equal($"{ip}: Secure Tunnel Established", Type($"connect {ip}"));
		// The ping runs on this same computer through its Session, so its own pong is followed by
		// the reply line tagged with the ip.
		Assert.Equal($"pong\n{ip}: pong", Type($"sendcommand {ip} ping"));
		Type("elevate " + computerPassword);
		Assert.Equal("Trigger ID is: 0", Type($"trigger {ip} chat fired"));
		// The trigger's chat runs after the ping, and its text reaches the log.
		Type($"sendcommand {ip} ping");
		Assert.Equal("fired", Logged($"[Debug] {ip}: "));
		Assert.Equal($"{ip}: Secure Tunnel Closed", Type($"disconnect {ip}"));
		Assert.Equal("", Type($"sendcommand {ip} ping"));
	}

	[Fact]
	public void WindowsAndControls() {
		Assert.Equal("Window ID is: 0", Type("window tools 0 0 200 100"));
		Assert.Equal("Control ID is: 0", Type("label 0 0 0 100 20 hello there"));
		Assert.Equal("Access Denied!", Type("button 0 0 20 100 20 go 1"));
		Assert.Equal("Control ID is: 1", Type("textfield 0 0 40 100 20 edit"));
		// Frame clears GUI.drawn first, so a fresh frame shows the windows as they stand after the
		// commands.
		Engine.Frame();
		Assert.Contains("== tools ==", GUI.drawn);
		Assert.Contains("hello there", GUI.drawn);
		Assert.Contains("> edit", GUI.drawn);
		Type("removecontrol 0 0");
		Engine.Frame();
		Assert.DoesNotContain("hello there", GUI.drawn);
		Type("removewindow 0");
		Engine.Frame();
		Assert.DoesNotContain("== tools ==", GUI.drawn);
	}

	[Fact]
	public void ButtonAndShellEvaluate() {
		Assert.Equal("Access Denied!", Type("shell"));
		Type("elevate " + computerPassword);
		Type("window tools 0 0 200 100");
		Type("button 0 0 20 100 20 go ((Computer)Computer.o).Command(\"ping\")");
		// Button returns true for the text equal to click, so the next frame's OnGUI presses "go";
		// Frame then clears click.
		GUI.click = "go";
		Engine.Frame();
		Assert.Equal("pong", computer.screen[computer.screen.length - 1]);
		Assert.Equal("Opened Local Shell", Type("shell"));
		Assert.Equal(">>> 3", Type("1 + 2"));
		Assert.Equal("Closed Local Shell", Type("exit"));
		Assert.Equal("pong", Type("ping"));
	}

	[Fact]
	public void VolumeAndClearing() {
		Type("volume 50");
		Assert.Equal(0.5f, computer.gameObject.audio.volume);
		Type("clear");
		Assert.Equal(0, computer.screen.length);
		Type("clearlog");
		Assert.Equal(0, ((CLog)CLog.o).log.length);
		Assert.Equal(5, ((CLog)CLog.o).y);
	}

	[Fact]
	public void LoadLevelKeepsInfo() {
		((Info)Info.o).LoadLevel("Loader", 2);
		Run(() => Network.isMessageQueueRunning && Engine.objects.Any(g => g.name == "Loader"));
		Assert.Equal(2, Info.lastLevelPrefix);
		Assert.True(Network.isMessageQueueRunning);
		// Computer was not kept and is dropped on load, while Info survives through KeepOnLoad.
		Assert.DoesNotContain(Engine.objects, g => g.name == "Computer");
		Assert.Contains(Engine.objects, g => g.name == "Info");
	}

	// A player process started as the README says, typed into and read from.
	class Game : IDisposable {
		Process process;
		StringBuilder output = new StringBuilder();
		public Game() {
			// Runs the built player assembly with dotnet, with standard input and output
			// redirected.
			process = Process.Start(new ProcessStartInfo("dotnet", typeof(Player).Assembly.Location) { RedirectStandardInput = true, RedirectStandardOutput = true });
			process.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
			process.BeginOutputReadLine();
		}
		public void Type(string line) { process.StandardInput.WriteLine(line); }
		/// <summary>
		/// Polls the output every 100 ms for about 30 s. It returns the last group, which is the
		/// whole match when the pattern has no group, and otherwise throws with all output seen.
		/// </summary>
		public string Await(string pattern) {
			for (int i = 0; i < 300; i++, Thread.Sleep(100)) {
				lock (output) {
					Match match = Regex.Match(output.ToString(), pattern);
					if (match.Success) return match.Groups[match.Groups.Count - 1].Value;
				}
			}
			lock (output) throw new TimeoutException(pattern + " not seen in:\n" + output);
		}
		public void Dispose() { process.Kill(); }
	}

	[Fact]
	public void ServerBankAnswersAcrossPlayers() {
		using Game server = new Game(), a = new Game(), b = new Game();
		server.Await(@"\[Server\]");
		server.Type("/click Server");
		// Gives the server time to listen on 25000 before the clients connect.
		Thread.Sleep(500);
		string[][] players = new[] { a, b }.Select(p => {
			p.Await(@"\[Client\]");
			p.Type("/click Client");
			p.Type("/key BackQuote");
			return new[] { p.Await(@"IP Adress Is - (\S+)"), p.Await(@"Bank Password Is - (\d+)") };
		}).ToArray();
		a.Type($"transfer {players[0][0]} {players[0][1]} {players[1][0]} 30");
		// b started with 100 and received 30, so its balance is 130.
		b.Await($"Bank: Received 30 From {Regex.Escape(players[0][0])}");
		b.Type($"balance {players[1][0]} {players[1][1]}");
		b.Await("Bank: Balance Is 130");
		// A player who joins later is handed what the server kept, and no bank password is in it.
		using TcpClient late = new TcpClient("127.0.0.1", 25000);
		Thread.Sleep(500);
		byte[] handed = new byte[65536];
		// A single read of up to 64 KiB. JSON strings are quoted, so each password is looked for
		// with its quotes.
		string kept = Encoding.UTF8.GetString(handed, 0, late.GetStream().Read(handed));
		Assert.All(players, p => Assert.DoesNotContain($"\"{p[1]}\"", kept));
		a.Type("chat hi");
		b.Await($"{Regex.Escape(players[0][0])}: hi");
		// Chat reaches b and the server as well as the sender.
		server.Await($"{Regex.Escape(players[0][0])}: hi");
	}
}
