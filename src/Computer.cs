/*
 * Runs an in-game terminal computer. Start waits, seeds the random generator from a ping time and
 * fetched text, and generates an IP and two four-digit passwords. It reports these to the log,
 * then keeps restoring Info.ip in a loop. Each OnGUI pass draws the user-built utility windows and
 * the main terminal window, and sends entered text either to Command or, in shell mode, to
 * Evaluator.Eval. Network commands go out as buffered RPCs to every peer. Each receiving peer acts
 * only when the target IP equals its own Info.ip, and it tracks connections in Info.sessions.
 */
using UnityEngine;
using System.Collections;
using System.Reflection;
using UnityScript.Lang;
using UnityScript.Scripting;

public class Computer : MonoBehaviour, IEvaluationDomainProvider {

	/// <summary>
	/// Scroll offset of the terminal log, and the log's content height, which grows by 20 per entry
	/// to match the 20-pixel row spacing in CompWindow.
	/// </summary>
	public Vector2 scrollPosition;
	public int y = 0;
	public Array screen = new Array();
	public string field = "";
	public Array triggers = new Array();
	
	/// <summary>
	/// Utility windows, addressed by list index. GUI ids are that index plus 50, so removing one
	/// window shifts the ids of all later ones.
	/// </summary>
	Array windows = new Array();
	bool elevated;
	bool shell;
	string cPass;
	/// <summary>
	/// Assigned only after Start's 3.5 s wait, so Respond and AddTrigger calls made through it
	/// before then find null.
	/// </summary>
	public static Component o;
	string oip;
	EvaluationDomain evaluationDomain;
	public string pingAddress = "74.125.224.72";
	public string randomURL = "http://www.random.org/integers/?num=1&min=1&max=600000&col=1&base=10&format=plain&rnd=new";
	
	public IEnumerator Start () {
		
		yield return new WaitForSeconds(3.5f);
		
		o = this;
		
		Ping googPing = new Ping(pingAddress);
		while (!googPing.isDone)
		{
			yield return null;
		}
		
		WWW randomGrab = new WWW(randomURL);
		yield return randomGrab;
		
		// Example: Time.time 4, ping time 50, fetched text "120000" gives 12.566 + 500 + 12000
		// (integer division), cast to 12512.
		Random.seed = (int)(Time.time * Mathf.PI + googPing.time * 10 + UnityBuiltins.parseInt(randomGrab.text) / 10);
		
		// Range with ints excludes the maximum, so each octet is 0 to 254 and each password below
		// is 1000 to 9998.
		string r1 = Random.Range(0,255).ToString();
		string r2 = Random.Range(0,255).ToString();
		string r3 = Random.Range(0,255).ToString();
		string r4 = Random.Range(0,255).ToString();
		
		Info.ip = r1 + "." + r2 + "." + r3 + "." + r4;
		((CLog)CLog.o).AddEntry(MessageLevel.Normal, "Your IP Adress Is - " + Info.ip);
		
		int bPass = Random.Range(1000,9999);
		((Info)Info.o).BankAccount(Info.ip, bPass.ToString());
		
		((CLog)CLog.o).AddEntry(MessageLevel.Normal, "Your Bank Password Is - " + bPass);
		// Zeroed once the account is created and the value has been logged.
		bPass = 0; // CLEAR
		
		cPass = Random.Range(1000,9999).ToString();
		((CLog)CLog.o).AddEntry(MessageLevel.Normal, "Your Computer Password Is - " + cPass);
		
		yield return new WaitForSeconds(1.5f);
		
		((Info)Info.o).AllChat("@", "Ip found at "+r1+"."+r2+"."+r3+"."+ new string('*', r4.Length));
		
		oip = Info.ip;
		
		// Rewrites Info.ip from the saved copy every 0.1 s, so any other change to it lasts at
		// most a tenth of a second.
		while (true)
		{
			Info.ip = oip;
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	public void AddEntry (string m) {
		
		screen.Add(m);
		y += 20;
		
		// Oversized value that the scroll view clamps, keeping the view at the newest line.
		scrollPosition.y = 100000000;
	}
	
	public void OnGUI () {
		
		GUI.color = Color.green;
		GUI.backgroundColor = Color.green;
		GUI.skin.settings.cursorColor = Color.green;
		GUI.skin.settings.selectionColor = Color.gray;
		
		foreach (Window a in windows)
		{
			a.rect = GUI.Window(IndexOf(windows, a)+50, a.rect, new GUI.WindowFunction(UtilityWindow), a.name);
		}
		
		GUI.backgroundColor = Color.black;
		GUI.Window(100, new Rect(0,0,Screen.width,Screen.height/4*3), id => CompWindow(), "Computer");
		
		Event e = Event.current;
		
		// OnGUI can run several times per frame with the same event. Clearing field after the
		// first run makes the field != "" check stop repeats.
		if (e.keyCode == KeyCode.Return && !shell && field != "")
		{
			Command(field);
			field = "";
		}
		else if (e.keyCode == KeyCode.Return && shell && field != "")
		{
			if (field == "exit")
			{
				shell = false;
				AddEntry("Closed Local Shell");
				field = "";
			}
			else
			{
				// Shell input is compiled and run against this component's evaluation domain. Its
				// result, or "Null", is echoed.
				object x = Evaluator.Eval(new EvaluationContext(this), field);
				if (x != null) AddEntry(">>> " + x.ToString());
				else AddEntry(">>> Null");
				field = "";
			}
		}
		
		// Tab brings every utility window to the front over the terminal.
		if (e.keyCode == KeyCode.Tab)
		{
			GUI.UnfocusWindow();
			foreach (object c in windows)
			{
				GUI.BringWindowToFront(IndexOf(windows, c)+50);
			}
			GUI.UnfocusWindow();
		}
		
		if (e.keyCode == KeyCode.BackQuote)
		{			
			// "input" is the name that CompWindow gives its text field.
			GUI.FocusControl("input");
			field = "";
		}
	}
	
	public void UtilityWindow (int windowID) {
		
		GUI.color = Color.green;
		GUI.backgroundColor = Color.green;
		
		GUI.DragWindow(new Rect(0,0,10000,20));
		
		// Recovers the list index from the GUI id. Type 0 draws a label, type 1 a button whose
		// command string is evaluated on click, and type 2 an editable text field.
		foreach (Control c in ((Window)windows[windowID-50]).controls)
		{
			var ctype = c.type;
			if (ctype == 0)
			{
				GUI.Label (c.rect, c.text);
			}
			else if (ctype == 1)
			{
				if (GUI.Button (c.rect, c.text))
				{
					Evaluator.Eval(new EvaluationContext(this), c.command);
				}
			}
			else if (ctype == 2)
			{
				c.text = GUI.TextField(c.rect, c.text);
			}
			else Debug.LogError ("Error - Invalid Type");
		}
	}
	
	public void CompWindow () {
		
		GUI.contentColor = Color.green;
		GUI.backgroundColor = Color.black;
		
		scrollPosition = GUI.BeginScrollView(new Rect(10,20,Screen.width-20,Screen.height/4*3-90), scrollPosition, new Rect(0,0,Screen.width-40,y));
		int u = 5;
		foreach (string c in screen)
		{
			GUI.Label(new Rect(0,u,1000,30), c);
			u += 20;
		}
		GUI.EndScrollView();
		
		GUI.SetNextControlName("input");
		field = GUI.TextField(new Rect(10,Screen.height/4*3-45,Screen.width-20,30), field);
	}
	
	public void ShellWindow () {
		
		field = GUI.TextField(new Rect(10,Screen.height/4*3-45,Screen.width-20,30), field);
	}
	
	public void Command (string message) {
		
		// Splits on single spaces, so repeated spaces produce empty words that shift argument
		// positions.
		string[] m = message.Split(' ');
		
		switch(m[0])
		{
			case "ping":
				AddEntry("pong");
			break;
			
			case "elevate":
				if (m.Length > 1)
				{
					if (m[1] == cPass)
					{
						AddEntry("Elevated To Root");
						((CLog)CLog.o).AddEntry(MessageLevel.Warning, "User local Elevated to Root Access!");
						elevated = true;
					}
					else AddEntry("Access Denied!");
				}
			break;
			
			case "connect":
				if (m.Length > 1) networkView.RPC ("OpenConnection", RPCMode.AllBuffered, m[1], Info.ip);
			break;
			
			case "disconnect":
				if (m.Length > 1) networkView.RPC ("CloseConnection", RPCMode.AllBuffered, m[1], Info.ip);
			break;
			
			case "sendcommand":
				if (m.Length > 2) networkView.RPC ("SendCommand", RPCMode.AllBuffered, m[1], Info.ip, JoinAt(new Array(m), 2));
			break;
			
			case "balance":
				if (m.Length > 2) ((Info)Info.o).BankBalance(m[1], m[2], Info.ip);
			break;
			
			case "transfer":
				if (m.Length > 4) ((Info)Info.o).BankTransfer(m[1], m[2], m[3], UnityBuiltins.parseInt(m[4]));
			break;
			
			case "bankpassword":
				if (m.Length > 3) ((Info)Info.o).BankPassword(m[1], m[2], m[3]);
			break;
			
			case "chat":
				if (m.Length > 1) ((Info)Info.o).AllChat(Info.ip, JoinAt(new Array(m),1));
			break;
			
			case "trigger":
				if (elevated)
				{
					if (m.Length > 2)
					{
						AddTrigger(m[1], JoinAt(new Array(m),2));
						AddEntry("Trigger ID is: " + (triggers.length -1).ToString());
					}
				}
				break;
			
			case "removetrigger":
				if (m.Length > 1) triggers.RemoveAt(UnityBuiltins.parseInt(m[1]));
			break;
			
			case "cleartrigger":
				triggers.Clear();
			break;
			
			case "window":
				if (m.Length > 5)
				{
					// Needs "window name x y w h". The reported ID is the list index used by the
					// other window commands.
					AddWindow (m[1], new Rect(UnityBuiltins.parseInt (m[2]), UnityBuiltins.parseInt (m[3]), UnityBuiltins.parseInt (m[4]),UnityBuiltins.parseInt (m[5])));
					AddEntry ("Window ID is: " + (windows.length -1).ToString());
				}	
			break;
			
			case "removewindow":
				if (m.Length > 1) windows.RemoveAt(UnityBuiltins.parseInt(m[1]));
			break;
			
			case "removecontrol":
				if (m.Length > 2) ((dynamic)windows[UnityBuiltins.parseInt(m[1])]).controls.RemoveAt(UnityBuiltins.parseInt(m[2]));
			break;
			
			case "clearwindow":
				windows.Clear ();
			break;
			
			case "clearcontrol":
				if (m.Length > 1) ((dynamic)windows[UnityBuiltins.parseInt(m[1])]).controls.Clear();
			break;
			
			case "label":
				if (m.Length > 6)
				{
					((dynamic)windows[UnityBuiltins.parseInt(m[1])]).AddControl(0, new Rect (UnityBuiltins.parseInt(m[2]),UnityBuiltins.parseInt(m[3]),UnityBuiltins.parseInt(m[4]),UnityBuiltins.parseInt(m[5])), JoinAt(new Array(m),6));
					AddEntry ("Control ID is: " + (((dynamic)windows[UnityBuiltins.parseInt(m[1])]).controls.length - 1).ToString());
				}
			break;
			
			case "button":
				if (elevated)
				{
					if (m.Length > 7)
					{
						((dynamic)windows[UnityBuiltins.parseInt(m[1])]).AddControl(1, new Rect (UnityBuiltins.parseInt(m[2]),UnityBuiltins.parseInt(m[3]),UnityBuiltins.parseInt(m[4]),UnityBuiltins.parseInt(m[5])), m[6], JoinAt(new Array(m), 7));
						AddEntry ("Control ID is: " + (((dynamic)windows[UnityBuiltins.parseInt(m[1])]).controls.length - 1).ToString());
					}
				}
				else AddEntry("Access Denied!");
			break;
			
			case "textfield":
				if (m.Length > 6)
				{
					((dynamic)windows[UnityBuiltins.parseInt(m[1])]).AddControl(2, new Rect (UnityBuiltins.parseInt(m[2]),UnityBuiltins.parseInt(m[3]),UnityBuiltins.parseInt(m[4]),UnityBuiltins.parseInt(m[5])), JoinAt(new Array(m),6));
					AddEntry ("Control ID is: " + (((dynamic)windows[UnityBuiltins.parseInt(m[1])]).controls.length - 1).ToString());
				}
			break;
			
			case "volume":
				if (m.Length > 1)
				{
					// vol is a float, so 50 gives 0.5 rather than 0.
					float vol = UnityBuiltins.parseInt(m[1]);
					gameObject.audio.volume = vol / 100;
				}
			break;
			
			case "clearlog":
				((CLog)CLog.o).log.Clear();
				((CLog)CLog.o).y = 5;
			break;
			
			case "clear":
				screen.Clear();
				y = 5;
			break;
			
			case "shell":
				if (elevated)
				{
					AddEntry ("Opened Local Shell");
					shell = true;
				}
				else AddEntry("Access Denied!");
			break;
			
			case "password":
				if (m.Length > 2 && elevated)
				{
					// A wrong old password changes nothing and prints nothing. Only a missing
					// argument or a non-elevated user gets "Access Denied!".
					if (cPass == m[1]) cPass = m[2];
				}
				else AddEntry("Access Denied!");
			break;
			
			default:
				AddEntry("Command Not Recognized");
			break;
		}
	}
		
	[RPC]
	public void SendCommand (string ip, string sender, string cmd)
	{
		// RPCs reach every peer, so each handler acts only on the peer whose Info.ip is the
		// target.
		if (Info.ip == ip)
		{
			foreach (Session session in Info.sessions)
			{
				if (session.ip == sender)
				{
					session.ParseCommand(cmd);
				}
			}
		}
	}
	
	[RPC]
	public void OpenConnection (string ip, string sender)
	{
		if (Info.ip == ip)
		{
			// Walks backwards so that RemoveAt does not skip the entry that follows a removed one.
			// Any earlier session from the same sender is replaced.
			for (int i = Info.sessions.length - 1; i >= 0; i--)
			{
				dynamic session = Info.sessions[i];
				if (session.ip == sender)
				{
					try { Info.sessions.RemoveAt(i); }
					catch (System.Exception e) { Debug.LogError(e.ToString()); }
				}
			}
			
			// Push returns the new length, so index - 1 is the session just added.
			int index = Info.sessions.Push(new Session());
			((dynamic)Info.sessions[index - 1]).ip = sender;
			
			((Computer)o).Respond("Secure Tunnel Established", sender);
		}
	}
	
	[RPC]
	public void CloseConnection (string ip, string sender)
	{	
		if (Info.ip == ip)
		{
			for (int i = Info.sessions.length - 1; i >= 0; i--)
			{
				dynamic session = Info.sessions[i];
				if (session.ip == sender)
				{
					try { Info.sessions.RemoveAt(i); }
					catch (System.Exception e) { Debug.LogError(e.ToString()); }
				}
			}
			
			((Computer)o).Respond("Secure Tunnel Closed", sender);
		}
	}
	
	[RPC]
	public void RespondRPC (string ip, string sender, string message)
	{
		if (Info.ip == ip)
		{
			AddEntry (sender + ": " + message);
		}
	}
	
	public void Respond (string message, string ip)
	{
		// Passes the target IP first and this peer's IP as sender, matching RespondRPC's filter
		// and its "sender: message" display.
		networkView.RPC ("RespondRPC", RPCMode.AllBuffered, ip, Info.ip, message);
	}
	
	public void AddWindow (string name, Rect rect)
	{
		windows.Push(new Window(name, rect));
	}
	
	public void AddTrigger (string ip, string command)
	{
		((Computer)o).triggers.Push(new Trigger(ip, command));
	}
	
	/// <summary>
	/// Returns the first index whose element Equals obj, or -1 when either argument is null or
	/// nothing matches.
	/// </summary>
	public int IndexOf (Array a, object obj)
	{
		if (a == null || obj == null)
		{
			return -1;
		}
		for (int i = 0; i < a.length; i++)
		{
			if (Equals(a[i], obj))
			{
				return i;
			}
		}
		return -1;
	}
	
	public string JoinAt (Array a, int index)
	{
		// a[index] must exist. Joining ["chat","hi","all"] at 1 gives "hi all".
		string m = (string)a[index];
		for (int i = index + 1; i < a.length; i++)
		{
			m += " " + a[i];
		}
		return m;
	}
	
	public EvaluationDomain GetEvaluationDomain ()
	{
		// Created lazily and cached, so all evaluations share one domain.
		return evaluationDomain ?? (evaluationDomain = new EvaluationDomain());
	}
	
	public string[] GetImports ()
	{
		// Namespaces imported into evaluated shell and button code.
		return new string[] { "UnityEngine", "System.Collections" };
	}
	
	public Assembly[] GetAssemblyReferences ()
	{
		// Every currently loaded assembly is made referenceable by evaluated code.
		return System.AppDomain.CurrentDomain.GetAssemblies();
	}
}
