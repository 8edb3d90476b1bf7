/*
 * Runs games against a local HTTP score server whose list of name, level and score lines is kept
 * in a temp file. The file's contents after Retry show which line a new score replaces, and when
 * the list is left unchanged. GameOverAndRetry is the shared step that sets the shown score,
 * forces a game over and taps Retry.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class ScoreTests {
	// The score server stand-in on a free loopback port, keeping the list in listFile; gives its address.
	static string Serve (string listFile, string list) {
		File.WriteAllText(listFile, list);
		int port = FreePort();
		ScoreServer.Start(port.ToString(), listFile);
		return "http://127.0.0.1:" + port;
	}

	/// <summary>
	/// Binding port 0 lets the OS pick a free loopback port, which is then released so a server can
	/// take it, or left unbound to act as a server that is down.
	/// </summary>
	static int FreePort () {
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	static void GameOverAndRetry (FreeRunner game, string score) {
		Play.Run(5);
		game.freeRunnerScoreLable.GetComponent<UILabel>().text = score;
		// The tests rely on dropping the runner to y = -101, then running on, to end the game
		// before Retry is looked up.
		game.userPlayer.transform.position = new Vector3(0, -101, 0);
		Play.Run(5.1f);
		GameObject.Find("Retry").SendMessage("OnClick");
	}

	[Fact]
	public void RetryPostsAScoreThatBeatsALineOverItAndATieNotAtAll () {
		string listFile = Path.GetTempFileName();
		FreeRunner game = Play.Start(Serve(listFile, "ann,1,40\nbob,1,30\ncid,1,20\n"));
		PlayerPrefs.SetString("playerName", "dee");
		GameOverAndRetry(game, "35");
		Assert.Equal("NEW HIGHSCORE", Play.Text(game.startCount));
		// 35 beats bob's 30, so dee's line, at level 0, takes bob's place instead of being
		// inserted, and the list keeps three lines.
		Assert.Equal("ann,1,40\ndee,0,35\ncid,1,20\n", File.ReadAllText(listFile));
		Play.Run(5.1f);
		Assert.Equal("0", Play.Text(game.freeRunnerScoreLable));
		Assert.False(game.menu.active);
		// 20 only ties cid's 20, so the file must stay as it was.
		GameOverAndRetry(game, "20");
		Play.Run(0.1f);
		Assert.Equal("ann,1,40\ndee,0,35\ncid,1,20\n", File.ReadAllText(listFile));
		Assert.Equal("", Play.Text(game.startCount));
		Assert.False(game.gameOverMenu.active || game.menu.active);
		Assert.False(game.userPlayer == null);
	}

	[Fact]
	public void RetryReadsNoFurtherThanTheEleventhLineAtEachTryAndStartsANewGameWithTheServerDown () {
		// Eleven lines scored 1 to 11, then a twelfth at -5 that a score of 0 would beat if it
		// were read.
		string list = string.Concat(Enumerable.Range(1, 11).Select(n => "p" + n + ",1," + n + "\n")) + "low,0,-5\n";
		string listFile = Path.GetTempFileName();
		FreeRunner game = Play.Start(Serve(listFile, list));
		for (int tap = 0; tap < 2; tap++) {
			GameOverAndRetry(game, "0");
			Assert.Equal(list, File.ReadAllText(listFile));
			Assert.False(game.gameOverMenu.active);
		}
		game = Play.Start("http://127.0.0.1:" + FreePort());
		GameOverAndRetry(game, "0");
		Assert.False(game.gameOverMenu.active);
	}

	[Fact]
	public void HighScoresFillThePlayersLevelsAndScoresTablesAfresh () {
		Scene.Build(Serve(Path.GetTempFileName(), "\nann,3,40\n\nbob,2,30\n"));
		Engine.Frame();
		for (int tap = 0; tap < 2; tap++) {
			GameObject.Find("HighScores").SendMessage("OnClick");
			Engine.Frame();
			Assert.Equal(new[] { "ann", "bob" }, GameObject.Find("Players").GetComponentsInChildren<UILabel>().Select(l => l.text));
			Assert.Equal(new[] { "3", "2" }, GameObject.Find("Levels").GetComponentsInChildren<UILabel>().Select(l => l.text));
			Assert.Equal(new[] { "40", "30" }, GameObject.Find("Scores").GetComponentsInChildren<UILabel>().Select(l => l.text));
		}
	}
}
