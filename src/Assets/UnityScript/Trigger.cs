/*
 * Pairs an ip with a command that Session runs after each command from that ip.
 */
using System;

[Serializable]
public class Trigger {
	public string ip;
	public string command;
	public Trigger(string ip, string command) {
		this.ip = ip;
		this.command = command;
	}
}
