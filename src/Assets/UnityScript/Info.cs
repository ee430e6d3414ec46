/*
 * Relays chat, bank requests and level loads over Unity's legacy networking: each sender method
 * issues an RPC through networkView, and the matching handler acts where that RPC arrives. Bank
 * requests reach only the server, which passes them to Bank, while chat, bank replies and level
 * loads are buffered to all peers. Static o refers to the instance after Start, and static ip
 * picks which client shows a bank reply.
 */
using System;
using UnityEngine;

[Serializable]
public class Info : MonoBehaviour {
	[NonSerialized]
	public static Component o;
	[NonSerialized]
	public static string ip;
	[UnityEngine.RPC]
	public virtual void RespondBRPC(string ip, string sender, string message) {
		// Replies go to every peer, so only the client whose ip equals the target shows the
		// message.
		if (Info.ip == ip) ((Computer)Computer.o).AddEntry(sender + ": " + message);
	}
	public virtual void RespondB(string ip, string message) {
		networkView.RPC("RespondBRPC", RPCMode.AllBuffered, ip, "Bank", message);
	}
	[UnityEngine.RPC]
	public virtual System.Collections.IEnumerator LoadLevelRPC(string level, int levelPrefix) {
		lastLevelPrefix = levelPrefix;
		// Sending on group 0 and incoming message handling stop during the load, so nothing
		// reaches objects being replaced, and the prefix tags later messages so those from the old
		// level are dropped.
		Network.SetSendingEnabled(0, false);
		Network.isMessageQueueRunning = false;
		Network.SetLevelPrefix(levelPrefix);
		Application.LoadLevel(level);
		// Two frames pass so the new level's objects exist before queued messages resume.
		yield return null;
		yield return null;
		Network.isMessageQueueRunning = true;
		Network.SetSendingEnabled(0, true);
	}
	public virtual void LoadLevel(string level, int levelPrefix) {
		networkView.RPC("LoadLevelRPC", RPCMode.AllBuffered, level, levelPrefix);
	}
	[NonSerialized]
	public static int prefix;
	[NonSerialized]
	public static int lastLevelPrefix;
	public virtual void AllChat(string ip, string message) {
		networkView.RPC("AllChatRPC", RPCMode.AllBuffered, ip, message);
	}
	[UnityEngine.RPC]
	public virtual void AllChatRPC(string ip, string message) {
		((CLog)CLog.o).AddEntry(MessageLevel.Debug, ip + ": " + message);
	}
	public virtual void BankAccount(string ip, string password) {
		networkView.RPC("BankAccountRPC", RPCMode.Server, ip, password);
	}
	[UnityEngine.RPC]
	public virtual void BankAccountRPC(string ip, string password) {
		if (Network.isServer) ((Bank)Bank.o).BankAccount(ip, password);
	}
	public virtual void BankTransfer(string ip, string password, string to, int amt) {
		networkView.RPC("BankTransferRPC", RPCMode.Server, ip, password, to, amt);
	}
	[UnityEngine.RPC]
	public virtual void BankTransferRPC(string ip, string password, string to, int amt) {
		if (Network.isServer) ((Bank)Bank.o).Transfer(ip, password, to, amt);
	}
	public virtual void BankBalance(string ip, string password, string respond) {
		networkView.RPC("BankBalanceRPC", RPCMode.Server, ip, password, respond);
	}
	[UnityEngine.RPC]
	public virtual void BankBalanceRPC(string ip, string password, string respond) {
		if (Network.isServer) ((Bank)Bank.o).Balance(ip, password, respond);
	}
	public virtual void BankPassword(string ip, string password, string newPassword) {
		networkView.RPC("BankPasswordRPC", RPCMode.Server, ip, password, newPassword);
	}
	[UnityEngine.RPC]
	public virtual void BankPasswordRPC(string ip, string password, string newPassword) {
		if (Network.isServer) ((Bank)Bank.o).Password(ip, password, newPassword);
	}
	[NonSerialized]
	public static UnityScript.Lang.Array sessions = new UnityScript.Lang.Array();
	public virtual void Start() {
		// Group 1 keeps this view's RPCs flowing while LoadLevelRPC disables group 0.
		networkView.group = 1;
		o = this;
	}
}
