// A web server on this machine for the game's fixed addresses: it answers every request through
// the proxy setting with the body served for the request's path, or 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public sealed class WebServer : IDisposable
{
	readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
	readonly Dictionary<string, byte[]> bodies = new Dictionary<string, byte[]>();
	public readonly List<string> Requests = new List<string>();

	public WebServer()
	{
		listener.Start();
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
		Task.Run(Serve);
	}

	public int Count(string part)
	{
		lock (Requests) return Requests.FindAll(r => r.Contains(part)).Count;
	}

	// the game's requests are real HTTP: waits till the server has had them and the replies are out
	public void WaitFor(string part, int count = 1)
	{
		SpinWait.SpinUntil(() => Count(part) >= count, 5000);
		Thread.Sleep(300);
	}

	public void Serve(string path, string text) => Serve(path, Encoding.UTF8.GetBytes(text));

	public void Serve(string path, byte[] body)
	{
		lock (bodies) bodies[path] = body;
	}

	async Task Serve()
	{
		while (true)
		{
			TcpClient client;
			try { client = await listener.AcceptTcpClientAsync(); }
			catch (Exception) { return; }
			using (client)
			{
				NetworkStream stream = client.GetStream();
				StreamReader reader = new StreamReader(stream, Encoding.ASCII);
				string target = (await reader.ReadLineAsync() ?? string.Empty).Split(' ')[1];
				while (!string.IsNullOrEmpty(await reader.ReadLineAsync())) { }
				Uri uri = new Uri(target);
				byte[] body;
				lock (Requests) Requests.Add(uri.ToString());
				lock (bodies) bodies.TryGetValue(uri.AbsolutePath, out body);
				string head = body == null ? "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\n" : "HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\n";
				byte[] headBytes = Encoding.ASCII.GetBytes(head + "Connection: close\r\n\r\n");
				await stream.WriteAsync(headBytes);
				if (body != null) await stream.WriteAsync(body);
			}
		}
	}

	public void Dispose()
	{
		listener.Stop();
		HttpClient.DefaultProxy = new WebProxy();
	}
}
