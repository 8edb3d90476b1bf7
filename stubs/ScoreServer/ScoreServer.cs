// Stand-in for the game's online score server, on 127.0.0.1:PORT, keeping its list in LIST_FILE (lines "player,level,score", best first):
// GET /highScore_post.php?st=NEW_LINE&so=OLD_LINE writes st over the line equal to so and saves the file;
// any other GET, such as /game_list/FreeRunHighScores.txt, serves the list (empty while the file is missing).
// dotnet run --project stubs/ScoreServer -- PORT LIST_FILE
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public class ScoreServer {
	public static void Main (string[] args) {
		Start(args[0], args[1]).Join();
	}

	// Listens before it returns; a background thread answers.
	public static Thread Start (string port, string listFile) {
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Thread answering = new Thread(() => {
			while (true) Answer(listener.GetContext(), listFile);
		}) { IsBackground = true };
		answering.Start();
		return answering;
	}

	static void Answer (HttpListenerContext context, string listFile) {
		string list = File.Exists(listFile) ? File.ReadAllText(listFile) : "";
		if (context.Request.Url.AbsolutePath == "/highScore_post.php") {
			string[] lines = list.Split('\n');
			int line = Array.IndexOf(lines, context.Request.QueryString["so"]);
			if (line >= 0) {
				lines[line] = context.Request.QueryString["st"];
				File.WriteAllText(listFile, string.Join("\n", lines));
			}
			list = "";
		}
		byte[] body = Encoding.UTF8.GetBytes(list);
		context.Response.OutputStream.Write(body, 0, body.Length);
		context.Response.Close();
	}
}
