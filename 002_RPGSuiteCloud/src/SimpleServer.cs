/*
 * Runs a minimal HTTP listener on one prefix: Create builds and starts it, and a background thread
 * waits for a request, passes it to the handler, then closes the response. The thread serves a
 * single request and ends, and exceptions from waiting or handling are swallowed. Dispose aborts
 * the thread and stops the listener.
 */
using System;
using System.Net;
using System.Threading;

namespace RPGSuiteCloud
{
	internal class  SimpleServer : IDisposable
	{
		private readonly HttpListener _listener;
		private readonly Action<HttpListenerContext> _handler;
		private Thread _processor;

		/// <summary>
		/// makes a simple web server at the given url and performs the handler whe a request comes in
		/// </summary>
		public static SimpleServer Create(string url, Action<HttpListenerContext> handler)
		{
			var simpleServer = new SimpleServer(new HttpListener { Prefixes = { url } }, handler);
			simpleServer.Start();
			return simpleServer;
		}

		private SimpleServer(HttpListener listener, Action<HttpListenerContext> handler)
		{
			_listener = listener;
			_handler = handler;
		}

		public void Start()
		{
			if (_listener.IsListening)
				return;

			_listener.Start();

			_processor = new Thread(() => {
				try {
					var context = _listener.GetContext();
					_handler(context);
					context.Response.Close();
				}
				catch (Exception) {
				}
			}) {
				Name = "WebServer"
			};
			_processor.Start();
		}

		public void Dispose()
		{
			_processor.Abort();
			_listener.Stop();
			_listener.Close();
		}
	}
}
