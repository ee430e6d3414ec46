// Stand-in for random.org's integer service: answers num, min and max with that many random integers in range, one a line, on a free loopback port.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public static class RandomOrg {
	static string url;
	// Starts the service once and returns its address, "http://127.0.0.1:port/".
	public static string Start() {
		if (url != null) return url;
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
		free.Stop();
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(url);
		listener.Start();
		Task.Run(() => {
			while (true) {
				HttpListenerContext context = listener.GetContext();
				var query = context.Request.QueryString;
				// A bad query ends this loop, where random.org would answer an error.
				int min = int.Parse(query["min"]), max = int.Parse(query["max"]);
				string text = string.Concat(Enumerable.Range(0, int.Parse(query["num"])).Select(i => System.Random.Shared.Next(min, max + 1) + "\n"));
				context.Response.OutputStream.Write(Encoding.ASCII.GetBytes(text));
				context.Response.Close();
			}
		});
		return url;
	}
}
