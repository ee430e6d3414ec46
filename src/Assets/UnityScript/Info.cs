using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Info : MonoBehaviour {
	[NonSerialized]
	public static Component o;
	[NonSerialized]
	public static string ip;
	[UnityEngine.RPC]
	public virtual void RespondBRPC(string ip, string sender, string message) {
		if (Info.ip == ip) UnityRuntimeServices.Invoke(Computer.o, "AddEntry", new object[] { RuntimeServices.op_Addition(RuntimeServices.op_Addition(sender, ": "), message) }, typeof(MonoBehaviour));
	}
	public virtual void RespondB(string ip, string message) {
		networkView.RPC("RespondBRPC", RPCMode.AllBuffered, new object[] { ip, "Bank", message });
	}
	[UnityEngine.RPC]
	public virtual System.Collections.IEnumerator LoadLevelRPC(string level, int levelPrefix) {
		lastLevelPrefix = levelPrefix;
		Network.SetSendingEnabled(0, false);
		Network.isMessageQueueRunning = false;
		Network.SetLevelPrefix(levelPrefix);
		Application.LoadLevel(level);
		yield return null;
		yield return null;
		Network.isMessageQueueRunning = true;
		Network.SetSendingEnabled(0, true);
	}
	public virtual void LoadLevel(string level, int levelPrefix) {
		networkView.RPC("LoadLevelRPC", RPCMode.AllBuffered, new object[] { level, levelPrefix });
	}
	[NonSerialized]
	public static int prefix;
	[NonSerialized]
	public static int lastLevelPrefix;
	public virtual void AllChat(string ip, string message) {
		networkView.RPC("AllChatRPC", RPCMode.AllBuffered, new object[] { ip, message });
	}
	[UnityEngine.RPC]
	public virtual void AllChatRPC(string ip, string message) {
		UnityRuntimeServices.Invoke(CLog.o, "AddEntry", new object[] { MessageLevel.Debug, RuntimeServices.op_Addition(RuntimeServices.op_Addition(ip, ": "), message) }, typeof(MonoBehaviour));
	}
	public virtual void BankAccount(string ip, string password) {
		networkView.RPC("BankAccountRPC", RPCMode.Server, new object[] { ip, password });
	}
	[UnityEngine.RPC]
	public virtual void BankAccountRPC(string ip, string password) {
		if (Network.isServer) UnityRuntimeServices.Invoke(Bank.o, "BankAccount", new object[] { ip, password }, typeof(MonoBehaviour));
	}
	public virtual void BankTransfer(string ip, string password, string to, int amt) {
		networkView.RPC("BankTransferRPC", RPCMode.Server, new object[] { ip, password, to, amt });
	}
	[UnityEngine.RPC]
	public virtual void BankTransferRPC(string ip, string password, string to, int amt) {
		if (Network.isServer) UnityRuntimeServices.Invoke(Bank.o, "Transfer", new object[] { ip, password, to, amt }, typeof(MonoBehaviour));
	}
	public virtual void BankBalance(string ip, string password, string respond) {
		networkView.RPC("BankBalanceRPC", RPCMode.Server, new object[] { ip, password, respond });
	}
	[UnityEngine.RPC]
	public virtual void BankBalanceRPC(string ip, string password, string respond) {
		if (Network.isServer) UnityRuntimeServices.Invoke(Bank.o, "Balance", new object[] { ip, password, respond }, typeof(MonoBehaviour));
	}
	public virtual void BankPassword(string ip, string password, string newPassword) {
		networkView.RPC("BankPasswordRPC", RPCMode.Server, new object[] { ip, password, newPassword });
	}
	[UnityEngine.RPC]
	public virtual void BankPasswordRPC(string ip, string password, string newPassword) {
		if (Network.isServer) UnityRuntimeServices.Invoke(Bank.o, "Password", new object[] { ip, password, newPassword }, typeof(MonoBehaviour));
	}
	[NonSerialized]
	public static UnityScript.Lang.Array sessions = new UnityScript.Lang.Array();
	public virtual void Start() {
		networkView.group = 1;
		o = this;
	}
}
