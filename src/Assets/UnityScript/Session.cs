using System;

[Serializable]
public class Session {
	public string ip;
	// Runs cmd as if typed on this computer, then the triggers set for the session's ip, and answers every new line to that ip.
	public virtual void ParseCommand(string cmd) {
		Computer computer = (Computer)Computer.o;
		// Only lines added after this point are sent to ip; earlier screen lines are not resent.
		int start = computer.screen.length;
		computer.Command(cmd);
		foreach (Trigger trigger in computer.triggers) {
			if (trigger.ip == ip) computer.Command(trigger.command);
		}
		int end = computer.screen.length;
		for (int i = start; i < end; i++) computer.Respond((string)computer.screen[i], ip);
	}
}
