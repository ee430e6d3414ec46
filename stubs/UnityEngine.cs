// Stand-in for Unity's engine (UnityEngine): the members the game's scripts call; it holds the live objects, runs frames, coroutines and RPCs, and draws the GUI as text lines.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine {
	public class Object {
		public static void Destroy(Object o) {
			if (o is Component c) c.gameObject.components.Remove(c);
			else Engine.objects.Remove((GameObject)o);
		}
		/// <summary>
		/// Keeps only the object passed: a kept Component does not keep its GameObject, which Frame
		/// then drops on load. Unity, by contrast, keeps the component's whole object.
		/// </summary>
		public static void DontDestroyOnLoad(Object o) { Engine.kept.Add(o); }
	}
	public class GameObject : Object {
		public string name;
		public List<Component> components = new List<Component>();
		public GameObject(string name) { this.name = name; Engine.objects.Add(this); }
		/// <summary>
		/// No Awake or OnEnable is called here, unlike Unity, which calls them as the component is
		/// added; Start comes later from Frame.
		/// </summary>
		public T AddComponent<T>() where T : Component, new() {
			T c = new T { gameObject = this };
			components.Add(c);
			return c;
		}
		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
	}
	public class Component : Object {
		public GameObject gameObject;
		public NetworkView networkView { get { return gameObject.GetComponent<NetworkView>(); } }
	}
	public class Behaviour : Component { }
	public class MonoBehaviour : Behaviour { internal bool started; }
	public class AudioSource : Behaviour { public float volume = 1; }
	public class RPC : Attribute { }
	public enum RPCMode { Server, AllBuffered }
	public class NetworkView : Behaviour {
		public int group;
		/// <summary>
		/// Delivered to every live behaviour with a public [RPC] method of that name, not only to
		/// the scripts on this view's object as in Unity, and group is ignored.
		/// </summary>
		public virtual void RPC(string name, RPCMode mode, params object[] args) {
			if (mode == RPCMode.AllBuffered || !Network.isServer) Network.Send(JsonSerializer.Serialize(args.Prepend(name).Prepend(mode)), null);
			if (mode == RPCMode.AllBuffered || Network.isServer) Engine.Receive(name, args);
		}
	}

	// The player's loop as Unity runs it: Start on new behaviours, coroutines, received RPCs, OnGUI, then a pending level.
	public static class Engine {
		public static List<GameObject> objects = new List<GameObject>();
		public static HashSet<Object> kept = new HashSet<Object>();
		public static Dictionary<string, Action> levels = new Dictionary<string, Action>();
		public static string level;
		static int frame;
		class Coroutine { public MonoBehaviour owner; public IEnumerator routine; public Func<bool> ready; }
		static List<Coroutine> coroutines = new List<Coroutine>();
		static bool Alive(Component c) { return objects.Contains(c.gameObject) && c.gameObject.components.Contains(c); }
		static List<MonoBehaviour> Behaviours() { return objects.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList(); }
		static void Call(MonoBehaviour b, MethodInfo m, object[] args) {
			try {
				if (m.Invoke(b, args) is IEnumerator routine) Step(new Coroutine { owner = b, routine = routine });
			} catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
		}
		static void Step(Coroutine c) {
			coroutines.Remove(c);
			try {
				if (!c.routine.MoveNext()) return;
			} catch (Exception e) { Debug.LogError(e); return; }
			int f = frame;
			float t = Time.time;
			object y = c.routine.Current;
			if (y is WaitForSeconds w) c.ready = () => Time.time >= t + w.seconds;
			else if (y is WWW www) c.ready = () => www.isDone;
			else c.ready = () => frame > f;
			coroutines.Add(c);
		}
		public static void Receive(string name, object[] args) {
			foreach (MonoBehaviour b in Behaviours()) {
				MethodInfo m = b.GetType().GetMethod(name);
				if (m != null && m.IsDefined(typeof(RPC))) Call(b, m, args);
			}
		}
		static void Broadcast(string message) {
			foreach (MonoBehaviour b in Behaviours()) {
				MethodInfo m = b.GetType().GetMethod(message, Type.EmptyTypes);
				if (m != null && Alive(b) && (message != "Start" || !b.started)) {
					b.started = true;
					Call(b, m, null);
				}
			}
		}
		public static void Frame() {
			frame++;
			// Time advances a fixed 1/30 s each frame, not by real elapsed time as in Unity.
			Time.time += 1 / 30f;
			GUI.drawn.Clear();
			GUI.fields = 0;
			Broadcast("Start");
			foreach (Coroutine c in coroutines.ToList()) {
				if (!Alive(c.owner)) coroutines.Remove(c);
				else if (c.ready()) Step(c);
			}
			Network.Receive();
			Broadcast("OnGUI");
			GUI.click = GUI.typed = null;
			Event.current.keyCode = KeyCode.None;
			if (level == null) return;
			objects.RemoveAll(g => !kept.Contains(g));
			string loading = level;
			level = null;
			levels[loading]();
		}
	}

	public static class Network {
		public static bool isServer, isMessageQueueRunning = true;
		static List<StreamWriter> peers = new List<StreamWriter>();
		static List<string> buffered = new List<string>();
		static ConcurrentQueue<(string line, StreamWriter from)> inbox = new ConcurrentQueue<(string, StreamWriter)>();
		/// <summary>
		/// Both do nothing here. In Unity, the first stops a group's RPCs from being sent and the
		/// second sets the prefix of network view IDs.
		/// </summary>
		public static void SetSendingEnabled(int group, bool enabled) { }
		public static void SetLevelPrefix(int prefix) { }
		public static void InitializeServer(int port) {
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			isServer = true;
			Task.Run(() => { while (true) Join(listener.AcceptTcpClient()); });
		}
		public static void Connect(string host, int port) {
			try { Join(new TcpClient(host, port)); } catch (SocketException e) { Debug.LogError(e.Message); }
		}
		static void Join(TcpClient client) {
			StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
			StreamReader reader = new StreamReader(client.GetStream());
			lock (peers) {
				foreach (string line in buffered) writer.WriteLine(line);
				peers.Add(writer);
			}
			Task.Run(() => {
				try {
					for (string line; (line = reader.ReadLine()) != null;) inbox.Enqueue((line, writer));
				} catch (IOException) { }
				lock (peers) peers.Remove(writer);
			});
		}
		// Sends one RPC line to the other peers; the server keeps it for clients that join later.
		public static void Send(string line, StreamWriter from) {
			lock (peers) {
				if (isServer) buffered.Add(line);
				foreach (StreamWriter peer in peers) if (peer != from) peer.WriteLine(line);
			}
		}
		public static void Receive() {
			while (isMessageQueueRunning && inbox.TryDequeue(out var message)) {
				JsonElement[] e = JsonSerializer.Deserialize<JsonElement[]>(message.line);
				if (isServer && e[0].GetInt32() == (int)RPCMode.AllBuffered) Send(message.line, message.from);
				// Only int and string arguments come through, unlike Unity, which also carries
				// floats, vectors and other types.
				Engine.Receive(e[1].GetString(), e.Skip(2).Select(a => a.ValueKind == JsonValueKind.Number ? (object)a.GetInt32() : a.GetString()).ToArray());
			}
		}
	}

	public static class GUI {
		public delegate void WindowFunction(int id);
		public static Color color, backgroundColor, contentColor;
		public static GUISkin skin = new GUISkin();
		// The lines drawn this frame; the click, typed line and focused text field the player hands in.
		public static List<string> drawn = new List<string>();
		public static string click, typed, focus;
		public static int fields;
		static string nextName;
		public static Rect Window(int id, Rect rect, WindowFunction function, string text) {
			drawn.Add("== " + text + " ==");
			function(id);
			return rect;
		}
		public static void Label(Rect rect, string text) { drawn.Add(text); }
		public static bool Button(Rect rect, string text) {
			drawn.Add("[" + text + "]");
			return text == click;
		}
		public static string TextField(Rect rect, string text) {
			string name = nextName ?? "#" + fields++;
			nextName = null;
			if (text != "" && text == click) focus = name;
			if (name == focus && typed != null) text += typed;
			if (text != "") drawn.Add("> " + text);
			return text;
		}
		public static void SetNextControlName(string name) { nextName = name; }
		public static void FocusControl(string name) { focus = name; }
		public static void UnfocusWindow() { focus = null; }
		public static void BringWindowToFront(int id) { }
		/// <summary>
		/// Both do nothing, so windows never move or change order, unlike Unity.
		/// </summary>
		public static void DragWindow(Rect rect) { }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect view) { return scrollPosition; }
		public static void EndScrollView() { }
	}
	public class GUISkin { public GUISettings settings = new GUISettings(); }
	public class GUISettings { public Color cursorColor, selectionColor; }
	public class Event {
		public static Event current = new Event();
		public KeyCode keyCode;
	}
	public enum KeyCode { None, Tab, Return, BackQuote }
	public static class Screen { public static int width = 800, height = 600; }
	public static class Application {
		public static bool runInBackground;
		public static void LoadLevel(string name) { Engine.level = name; }
	}
	public class WaitForSeconds {
		public float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}
	public struct Vector2 { public float x, y; }
	public struct Color { public static Color green, gray, black; }
	public class Ping {
		public volatile bool isDone;
		public int time = -1;
		public Ping(string address) {
			Task.Run(() => {
				try {
					var reply = new System.Net.NetworkInformation.Ping().Send(address, 1000);
					if (reply.Status == System.Net.NetworkInformation.IPStatus.Success) time = (int)reply.RoundtripTime;
				} catch (Exception e) { Debug.LogError(e.Message); }
				isDone = true;
			});
		}
	}
	public class WWW {
		public volatile bool isDone;
		public string text = "";
		public WWW(string url) {
			Task.Run(async () => {
				try { text = await new HttpClient().GetStringAsync(url); } catch (Exception e) { Debug.LogError(e.Message); }
				isDone = true;
			});
		}
	}
	public static class Random {
		static System.Random random = new System.Random();
		public static int seed { set { random = new System.Random(value); } }
		public static int Range(int min, int max) { return random.Next(min, max); }
	}
	public static class Mathf { public const float PI = (float)Math.PI; }
	public static class Time { public static float time; }
	public static class Debug { public static void LogError(object message) { Console.Error.WriteLine(message); } }
}
