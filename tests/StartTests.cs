/*
 * Checks the start of a run: the score reads 0, the countdown passes through its steps, and the
 * runner's controller ends up enabled. It also checks that the maze from CreateMaze matches the
 * built scene wall for wall. A second test walks that maze to confirm it is closed and connected.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class StartTests {
	[Fact]
	public void TapStartBuildsTheMergedMazeCountsDownAndHandsOverTheRunner () {
		FreeRunner game = Play.Start();
		Assert.Equal("0", Play.Text(game.freeRunnerScoreLable));
		Assert.True(game.freeRunnerScoreLable.GetComponent<UILabel>().enabled);
		List<string> countDown = new List<string>();
		Play.Run(6, () => {
			string text = Play.Text(game.startCount);
			// The countdown text is recorded only when it changes, so each step appears once
			// however many frames it lasts.
			if (countDown.Count == 0 || countDown[countDown.Count - 1] != text) countDown.Add(text);
		});
		Assert.Equal(new[] { "", "GET READY", "GET SET", "G0", "" }, countDown);
		Assert.True(game.userPlayer.GetComponent<AndroidFreeRunnerController>().enabled);

		GameObject directory = GameObject.Find("FreeRunnerDirectory");
		int[,] maze = game.CreateMaze();
		int walls = 0;
		foreach (Transform child in directory.transform) {
			if (child.name == "Cube") {
				walls++;
				Assert.False(child.gameObject.active);
			}
		}
		RaycastHit hit;
		for (int x = 0; x < game.width; x++) {
			for (int y = 0; y < game.height; y++) {
				// Subtracting each cell, where 1 is a wall, must bring the Cube count to zero. A
				// downward ray at (2x, 5, 2y) hits only over walls, so cells sit two units apart.
				walls -= maze[x, y];
				Assert.Equal(maze[x, y] == 1, Physics.Raycast(new Ray(new Vector3(2 * x, 5, 2 * y), Vector3.down), out hit));
			}
		}
		Assert.Equal(0, walls);
		Assert.Same(directory.GetComponent<MeshFilter>().mesh, directory.GetComponent<MeshCollider>().sharedMesh);
	}

	[Fact]
	public void MazeIsClosedWithEveryOddCellOpenAndReachable () {
		FreeRunner game = Play.Start();
		int[,] maze = game.CreateMaze();
		int w = game.width, h = game.height;
		bool[,] reached = new bool[w, h];
		Queue<(int x, int y)> todo = new Queue<(int x, int y)>();
		todo.Enqueue((1, 1));
		while (todo.Count > 0) {
			var (x, y) = todo.Dequeue();
			// Breadth-first flood fill from (1, 1) through open cells, stopping at the grid edge,
			// at walls and at cells already reached.
			if (x < 0 || y < 0 || x >= w || y >= h || maze[x, y] == 1 || reached[x, y]) continue;
			reached[x, y] = true;
			todo.Enqueue((x + 1, y));
			todo.Enqueue((x - 1, y));
			todo.Enqueue((x, y + 1));
			todo.Enqueue((x, y - 1));
		}
		for (int x = 0; x < w; x++) {
			for (int y = 0; y < h; y++) {
				if (x == 0 || y == 0 || x == w - 1 || y == h - 1) Assert.Equal(1, maze[x, y]);
				if (x % 2 == 1 && y % 2 == 1) Assert.True(reached[x, y]);
			}
		}
		PropertyInfo tile = typeof(FreeRunner).GetProperty("CurrentTile");
		// (0, 1) lies on the border, which the loop above requires to be a wall. The setter must
		// refuse it with an ArgumentException, which reflection wraps.
		Exception refused = Assert.Throws<TargetInvocationException>(() => tile.SetValue(game, new Vector2(0, 1)));
		Assert.IsType<ArgumentException>(refused.InnerException);
	}
}
