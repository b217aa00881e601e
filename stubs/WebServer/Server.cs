// Stand-in for the game's PHP web backend (account sign-in, leaders, saving XP, news) and its
// bundle files: a small HTTP server on 127.0.0.1 with the accounts in memory. The engine
// stand-in's WWW reaches it through the WWW_SERVER setting.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace WebServer {
	public class Account { public string password, nickname, email; public int xp; }

	public class Server : IDisposable {
		/// <summary>The secret the game sends as "hash" (phpLogin.hash, from the game's SHARED_SECRET setting).</summary>
		public const string SharedSecret = "YOUR_SHARED_SECRET";
		public readonly ConcurrentDictionary<string, Account> accounts = new ConcurrentDictionary<string, Account>();
		readonly HttpListener listener = new HttpListener();
		public readonly int port;
		public string newsFile = Path.Combine(AppContext.BaseDirectory, "news.txt");
		public string bundlesFolder = Path.Combine(AppContext.BaseDirectory, "bundles");

		public Server(int port) {
			this.port = port;
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			listener.BeginGetContext(Serve, null);
		}

		public static void Main(string[] args) {
			int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
			using (new Server(port)) {
				Console.WriteLine("web stand-in on http://127.0.0.1:" + port + "/ (Ctrl+C to stop)");
				System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
			}
		}

		void Serve(IAsyncResult ar) {
			HttpListenerContext ctx;
			try { ctx = listener.EndGetContext(ar); listener.BeginGetContext(Serve, null); } catch (Exception) { return; }
			string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
			var form = HttpUtility.ParseQueryString(body);
			string page = ctx.Request.Url.AbsolutePath.Split('/').Last();
			string answer = Answer(page, k => form[k] ?? "");
			byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "");
			ctx.Response.StatusCode = answer == null ? 404 : 200;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}

		public string Answer(string page, Func<string, string> field) {
			switch (page) {
			case "playerLogin.php": return Login(field("hash"), field("formLogin"), field("formPassword"), field("formEmail"), field("guiMode"));
			case "getLeaders.php":
				return string.Join("~", accounts.OrderByDescending(a => a.Value.xp).Select(a => a.Value.nickname + "," + a.Value.xp));
			case "playerUpdate.php": {
				Account account;
				int xp;
				if (!accounts.TryGetValue(field("login"), out account) || !int.TryParse(field("honorPoints"), out xp)) return "dberror";
				account.xp = xp;
				if (field("nickname").Length > 0) account.nickname = field("nickname");
				return "success";
			}
			case "callback.php":
				return field("callback") == "getNews" ? File.ReadAllText(newsFile) : "dberror";
			}
			// The asset bundles the game streams: files of that name in the bundles folder.
			string bundle = Path.Combine(bundlesFolder, page);
			return page.Length > 0 && File.Exists(bundle) ? File.ReadAllText(bundle) : null;
		}

		string Login(string hash, string login, string password, string email, string guiMode) {
			if (hash != SharedSecret) return "dberror";
			if (login.Length == 0 || password.Length == 0) return "missingLoginOrPass";
			Account account;
			bool exists = accounts.TryGetValue(login, out account);
			if (guiMode == "newAccount") {
				if (exists || !accounts.TryAdd(login, new Account { password = password, nickname = login, email = email })) return "accountAlreadyExists";
				return "createdAccount";
			}
			if (!exists) return "noAccount";
			if (account.password != password) return "wrongPassword";
			return account.nickname + "~" + account.xp;
		}

		public void Dispose() { listener.Close(); }
	}
}
