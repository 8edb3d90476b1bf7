/*
 * Fills three NGUI tables with the online high score list when clicked, with player names, levels
 * and scores each in their own column. OnClick clears old rows and downloads the whole list, and
 * Seperate routes each comma-separated field by its position.
 */
using UnityEngine;
using System;
using System.IO;
using System.Net;

public class FreeRunnerHighScores : MonoBehaviour {

	public GameObject highScoreTable;
	public GameObject playersTable;
	public GameObject levelTable;
	UITable uiHighPosition;
	UITable uiPlayerPosition;
	UITable uiLevelPosition;
    public GameObject freeRunnerLabel;
	public string[] lines;
	public int x;
	public string scoresUrl = "http://game-scores.example";
	void Start () {
		uiHighPosition = highScoreTable.GetComponent<UITable>();
		uiPlayerPosition = playersTable.GetComponent<UITable>();
		uiLevelPosition = levelTable.GetComponent<UITable>();
	}
	void OnClick(){
        // Removes every object tagged Label, clearing rows from an earlier click.
        GameObject[] labels = GameObject.FindGameObjectsWithTag("Label");
        foreach (GameObject label in labels) {
            Destroy(label);
        }
		WebClient webClient = new WebClient();
		// The download blocks until the stream is read. The first non-empty line plus the rest of
		// the stream is split on newlines, and ReadToEnd also ends the loop.
		Stream s = webClient.OpenRead(scoresUrl + "/game_list/FreeRunHighScores.txt");
		StreamReader sr = new StreamReader(s);
		
		while(!sr.EndOfStream){
			string temp = sr.ReadLine();
			if(!String.IsNullOrEmpty(temp)){
				lines = (temp + "\n" + sr.ReadToEnd()).Split(new char[]{'\n'});
			}
		}
		sr.Close();
		Seperate();
	}
	/// <summary>
	/// x counts fields across lines and resets only after a third field, so entries must come in
	/// full groups of three; all three tables are repositioned after each complete entry.
	/// </summary>
	void Seperate(){
		for (int i = 0; i < lines.Length; i++) {
			string line = lines[i];
			if(!String.IsNullOrEmpty(line)){
				foreach (var part in line.Split(new char[]{','})){
					x = x + 1;
					if(x == 1){
						GameObject newHighScores = NGUITools.AddChild(playersTable, freeRunnerLabel);
						newHighScores.name = string.Empty;
						newHighScores.GetComponent<UILabel>().text = part;
					}
					if(x == 2){
						GameObject newHighScores = NGUITools.AddChild(levelTable, freeRunnerLabel);
						newHighScores.name = string.Empty;
						newHighScores.GetComponent<UILabel>().text = part;
					}
					if(x == 3){
						GameObject newHighScores = NGUITools.AddChild(highScoreTable, freeRunnerLabel);
						newHighScores.name = string.Empty;
						newHighScores.GetComponent<UILabel>().text = part;
						uiHighPosition.sorted = false;
						uiHighPosition.repositionNow = true;
						uiPlayerPosition.sorted = false;
						uiPlayerPosition.repositionNow = true;
						uiLevelPosition.sorted = false;
						uiLevelPosition.repositionNow = true;
						x = 0;
					}
				}
			}
		}
	}
}
