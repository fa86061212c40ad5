// Stand-in for the game's sign-in web server (the page Login.serverURL points at): a tiny HTTP
// listener on the loopback address that answers a POST of the form fields `mail` and `pass`
// (pass = lower-case hex SHA1 of the password, as Login.GetHashString makes it) with the account
// id from its own accounts file, or the text "error". Written from the caller, src/Login.cs.
//
// Accounts file: plain text, one account per line: `<id> <mail> <sha1hex>` separated by spaces or
// tabs; blank lines and lines starting with '#' are skipped. Mail and hash compare ignoring case.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LoginServer
{
    public sealed class SignInServer : IDisposable
    {
        private struct Account
        {
            public string id;
            public string mail;
            public string hash;
        }

        private readonly List<Account> accounts = new List<Account>();
        private readonly HttpListener listener = new HttpListener();
        private readonly Thread thread;

        /// <param name="port">TCP port on the loopback address; 0 picks a free one.</param>
        /// <param name="accountsFile">Path of the accounts file (format at the top of this file).</param>
        public SignInServer(int port, string accountsFile)
        {
            foreach (string raw in File.ReadAllLines(accountsFile))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 3) continue;
                accounts.Add(new Account { id = parts[0], mail = parts[1], hash = parts[2] });
            }

            if (port == 0) port = FreePort();
            Url = "http://" + IPAddress.Loopback + ":" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();

            thread = new Thread(Serve) { IsBackground = true, Name = "SignInServer" };
            thread.Start();
        }

        public string Url { get; }

        /// <summary>The reply for the given form fields: the account id, or "error".</summary>
        private string Answer(string mail, string pass)
        {
            if (mail == null || pass == null) return "error";
            foreach (Account account in accounts)
            {
                if (string.Equals(account.mail, mail.Trim(), StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(account.hash, pass.Trim(), StringComparison.OrdinalIgnoreCase))
                    return account.id;
            }
            return "error";
        }

        public void Dispose()
        {
            try { listener.Close(); } catch (ObjectDisposedException) { }
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                catch (InvalidOperationException) { return; }

                try { Handle(context); }
                catch (Exception e) { Console.Error.WriteLine("[SignInServer] " + e.Message); }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string reply = "error";
            HttpListenerRequest request = context.Request;
            if (request.HttpMethod == "POST")
            {
                string body;
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                Dictionary<string, string> fields = ParseForm(body);
                string mail, pass;
                fields.TryGetValue("mail", out mail);
                fields.TryGetValue("pass", out pass);
                reply = Answer(mail, pass);
            }

            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = 200;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }

        /// <summary>Reads application/x-www-form-urlencoded fields (what the WWW stand-in posts).</summary>
        private static Dictionary<string, string> ParseForm(string body)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (string pair in body.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string name = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? "" : pair.Substring(eq + 1);
                fields[WebUtility.UrlDecode(name)] = WebUtility.UrlDecode(value);
            }
            return fields;
        }
    }
}
