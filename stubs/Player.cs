// Stand-in for Unity's player: builds each level's objects as its scene would, runs frames about 30 times a second, takes clicks, keys and typed lines from standard input and prints what each frame newly draws.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public static class Player {
	public static void Levels() {
		Engine.levels["Boot"] = () => {
			Boot();
			LoadAfterWait wait = new GameObject("Wait").AddComponent<LoadAfterWait>();
			wait.wait = 1;
			wait.level = "Loader";
		};
		Engine.levels["Loader"] = () => {
			Loader loader = new GameObject("Loader").AddComponent<Loader>();
			loader.clientLevel = "Client";
			loader.serverLevel = "Server";
		};
		Engine.levels["Server"] = () => {
			Network.InitializeServer(25000);
			new GameObject("Bank").AddComponent<Bank>();
		};
		Engine.levels["Client"] = () => {
			Network.Connect("127.0.0.1", 25000);
			AddComputer();
		};
	}
	// The Boot level's objects that stay across levels: the log, and the networked Info.
	public static void Boot() {
		GameObject log = new GameObject("Log");
		log.AddComponent<CLog>();
		log.AddComponent<KeepOnLoad>();
		GameObject info = new GameObject("Info");
		info.AddComponent<NetworkView>();
		info.AddComponent<Info>();
		info.AddComponent<KeepOnLoad>();
	}
	// The Client level's computer, its ping and random number pointed at this machine.
	public static Computer AddComputer() {
		GameObject computer = new GameObject("Computer");
		computer.AddComponent<NetworkView>();
		computer.AddComponent<AudioSource>();
		Computer c = computer.AddComponent<Computer>();
		c.pingAddress = "127.0.0.1";
		c.randomURL = c.randomURL.Replace("http://www.random.org/", RandomOrg.Start());
		return c;
	}
	public static void Main() {
		Levels();
		ConcurrentQueue<string> input = new ConcurrentQueue<string>();
		bool ended = false;
		new Thread(() => {
			for (string line; (line = Console.ReadLine()) != null;) input.Enqueue(line);
			ended = true;
		}) { IsBackground = true }.Start();
		Application.LoadLevel("Boot");
		List<string> before = new List<string>();
		// Stops once standard input closes and every queued line has run, unlike Unity's player,
		// which keeps running without input.
		while (!ended || !input.IsEmpty) {
			if (input.TryDequeue(out string line)) {
				if (line.StartsWith("/click ")) GUI.click = line.Substring(7);
				else if (line.StartsWith("/key ")) Enum.TryParse(line.Substring(5), out Event.current.keyCode);
				else {
					GUI.typed = line;
					Event.current.keyCode = KeyCode.Return;
				}
			}
			Engine.Frame();
			foreach (string drawn in GUI.drawn) if (!before.Remove(drawn)) Console.WriteLine(drawn);
			before = new List<string>(GUI.drawn);
			Thread.Sleep(33);
		}
	}
}
