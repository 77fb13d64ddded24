/*
 * Runs a minimal HTTP listener on the loopback address for each port and sends every request to
 * all agents registered on that port. The constructor registers the agent under its port and
 * starts that port's listener the first time the port appears. One background thread per port
 * accepts connections one at a time: ReadRequest answers each request and extracts its data, and
 * Dispatch copies the agent list under the lock and posts Raise to each agent's captured context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MireRa.CommonUtils.Logger;

namespace MireRa.CommonUtils
{
    /// <summary>
    /// Receives the requests the program's local HTML pages (exercise analysis, homework) send to
    /// http://127.0.0.1:{port}/ with XMLHttpRequest, e.g. "?op=2&amp;ot=A", and passes each to the
    /// view: Data holds the request's query (and body), then OnDataChanged is raised on the
    /// thread that created the agent (its SynchronizationContext, e.g. the UI thread), or on the
    /// listener thread when it had none. Agents on the same port share one listener.
    /// </summary>
    public class CefXHRAgent
    {
        /// <summary>
        /// Agents per port, guarded by sync; a port gets its listener when its first agent is
        /// added.
        /// </summary>
        private static readonly Dictionary<int, List<CefXHRAgent>> agentsByPort = new Dictionary<int, List<CefXHRAgent>>();
        private static readonly object sync = new object();
        /// <summary>
        /// Captured at construction; it decides where OnDataChanged runs.
        /// </summary>
        private readonly SynchronizationContext context;

        public event Action OnDataChanged;

        /// <summary>
        /// Query string (without '?') of the last request, followed by its body if it had one.
        /// </summary>
        public string Data { get; private set; }

        public CefXHRAgent(string port)
        {
            // Null when the creating thread has no SynchronizationContext, in which case Raise
            // runs on the listener thread.
            context = SynchronizationContext.Current;
            // Throws on a non-numeric port before anything is registered.
            int portNumber = int.Parse(port);
            lock (sync)
            {
                List<CefXHRAgent> agents;
                if (!agentsByPort.TryGetValue(portNumber, out agents))
                {
                    agents = new List<CefXHRAgent>();
                    agentsByPort.Add(portNumber, agents);
                    // Called under the lock, so two agents created at once cannot both start a
                    // listener for the same port.
                    StartListener(portNumber);
                }
                agents.Add(this);
            }
        }

        private static void StartListener(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            try
            {
                // Start fails if the port is already taken; the error is logged and no thread is
                // started.
                listener.Start();
            }
            catch (SocketException ex)
            {
                Log.Error(string.Format("本地页面交互端口{0}无法监听：{1}", port, ex));
                return;
            }
            // A background thread, so it does not keep the process alive at exit.
            Thread thread = new Thread(() => Listen(listener, port)) { IsBackground = true, Name = "CefXHRAgent:" + port };
            thread.Start();
        }

        private static void Listen(TcpListener listener, int port)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    // Only a failure to accept ends the loop; errors on a single request are
                    // logged below and the next connection is accepted.
                    client = listener.AcceptTcpClient();
                }
                catch (Exception ex)
                {
                    Log.Error("本地页面交互监听停止：" + ex);
                    return;
                }
                try
                {
                    // Each connection carries one request and is closed after it, matching the
                    // Connection: close reply.
                    using (client)
                    {
                        string data = ReadRequest(client.GetStream());
                        if (data != null)
                        {
                            Dispatch(port, data);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Warning("本地页面交互请求处理失败：" + ex);
                }
            }
        }

        /// <summary>
        /// Reads one HTTP request, answers it with an empty 200 that any page may read, and
        /// returns its query and body; null for a CORS preflight.
        /// </summary>
        internal static string ReadRequest(Stream stream)
        {
            // Reads the request line, then headers up to the blank line; only Content-Length is
            // used, and 0 is kept if it is missing or unparsable.
            StreamReader reader = new StreamReader(stream, Encoding.UTF8);
            string requestLine = reader.ReadLine();
            if (string.IsNullOrEmpty(requestLine))
            {
                return null;
            }
            int contentLength = 0;
            string header;
            while (!string.IsNullOrEmpty(header = reader.ReadLine()))
            {
                if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                {
                    int.TryParse(header.Substring("Content-Length:".Length).Trim(), out contentLength);
                }
            }
            char[] body = new char[contentLength];
            int read = 0;
            // Stops early if the stream ends, so read can be smaller than contentLength.
            while (read < contentLength)
            {
                int n = reader.Read(body, read, contentLength - read);
                if (n <= 0)
                {
                    break;
                }
                read += n;
            }

            // Written before the method is checked, so a preflight OPTIONS request also gets the
            // CORS headers it needs.
            byte[] response = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nAccess-Control-Allow-Origin: *\r\nAccess-Control-Allow-Headers: *\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
            stream.Write(response, 0, response.Length);
            stream.Flush();

            string[] parts = requestLine.Split(' ');
            if (parts.Length < 2 || parts[0] == "OPTIONS")
            {
                return null;
            }
            string target = parts[1];
            int question = target.IndexOf('?');
            string query = question < 0 ? string.Empty : target.Substring(question + 1);
            // The plus signs are turned into spaces before unescaping, so "a+b%2B" becomes "a b+".
            string data = Uri.UnescapeDataString(query.Replace('+', ' '));
            if (read > 0)
            {
                string content = Uri.UnescapeDataString(new string(body, 0, read).Replace('+', ' '));
                // For GET /?op=2&ot=A with body x=1 the result is "op=2&ot=A&x=1"; with no query
                // it is just the body.
                data = data.Length == 0 ? content : data + "&" + content;
            }
            return data;
        }

        private static void Dispatch(int port, string data)
        {
            CefXHRAgent[] agents;
            lock (sync)
            {
                // Copied under the lock so that agents added during dispatch do not disturb the
                // loop.
                agents = agentsByPort[port].ToArray();
            }
            foreach (CefXHRAgent agent in agents)
            {
                if (agent.context != null)
                {
                    CefXHRAgent target = agent;
                    // Posts to the captured context, so Data and the event are set on that
                    // context's thread, not on the listener thread.
                    agent.context.Post(state => target.Raise(data), null);
                }
                else
                {
                    agent.Raise(data);
                }
            }
        }

        private void Raise(string data)
        {
            Data = data;
            Action handler = OnDataChanged;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
