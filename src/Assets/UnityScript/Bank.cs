/*
 * Holds one bank account per ip string, with passwords and balances in two Hashtables under the
 * same key, and sends every answer to an ip through Info's RespondB. BankAccount opens or resets
 * an account at 100. Balance, Transfer and Password each begin with Allowed, which sends the
 * refusal itself, so callers only need to stop when it returns false.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class Bank : MonoBehaviour {
	[NonSerialized]
	public static Component o;
	public Hashtable passwords = new Hashtable();
	public Hashtable balances = new Hashtable();
	public virtual void BankAccount(string ip, string password) {
		passwords[ip] = password;
		balances[ip] = 100;
	}
	public virtual bool Allowed(string ip, string password, string respond) {
		if (!passwords.ContainsKey(ip)) Respond(respond, "No Such Account!");
		else if ((string)passwords[ip] != password) Respond(respond, "Access Denied!");
		else return true;
		return false;
	}
	public virtual void Balance(string ip, string password, string respond) {
		if (Allowed(ip, password, respond)) Respond(respond, "Balance Is " + balances[ip]);
	}
	public virtual void Transfer(string ip, string password, string to, int amt) {
		if (!Allowed(ip, password, ip)) return;
		// A missing target, or an amount below zero or above the sender's balance, is refused:
		// with 70 left, 71 fails and 70 empties the account.
		if (!balances.ContainsKey(to)) Respond(ip, "No Such Account!");
		else if (amt < 0 || (int)balances[ip] < amt) Respond(ip, "Insufficient Funds!");
		else {
			balances[ip] = (int)balances[ip] - amt;
			balances[to] = (int)balances[to] + amt;
			Respond(ip, "Transferred " + amt + " To " + to);
			Respond(to, "Received " + amt + " From " + ip);
		}
	}
	public virtual void Password(string ip, string password, string newPassword) {
		if (!Allowed(ip, password, ip)) return;
		passwords[ip] = newPassword;
		Respond(ip, "Password Changed");
	}
	public virtual void Respond(string ip, string message) {
		((Info)Info.o).RespondB(ip, message);
	}
	public virtual void Start() {
		o = this;
	}
}
