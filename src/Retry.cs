/*
 * Handles the retry button after game over: it reads the finished level and score, checks them
 * against the online high score list, then restarts FreeRunner through its retry flag. A
 * qualifying score is celebrated and posted together with the entry it replaces; any other result,
 * including a network failure, restarts at once.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Net;

public class Retry : MonoBehaviour
{
    public GameObject level;
    public GameObject score;
    public string sendLevel;
    public string sendScore;
    public string sendPlayer;
    public string webPlayer;
    public string webLevel;
    public string webScore;
    public int currentLine;
    public GameObject FreeRunnerScoreMenu;
    public GameObject gameOverMenu;
    public GameObject freeRunnerScoreLable;
    public GameObject menuCamera;
    public GameObject countDownLabel;
    public GameObject countDownMenu;
    public AudioClip applause;
    public string scoresUrl = "http://game-scores.example";
    void OnClick()
    {
        // level holds the FreeRunner, and its level minus one is the number of levels completed.
        sendLevel = (level.GetComponent<FreeRunner>().level - 1).ToString();
        sendScore = score.GetComponent<UILabel>().text;
        sendPlayer = PlayerPrefs.GetString("playerName");

        // Only network failures are caught here, and they fall back to a plain restart.
        try
        {
            ValidateScore();
        }
        catch (WebException)
        {
            NoHighScore();
        }



    }
    /// <summary>
    /// Reads entries as groups of three comma fields (player, level, score) and stops at the first
    /// entry whose score is not above ours. An equal score means no high score, while a lower one
    /// starts AddHighScore with the web fields still holding that entry as the one to overwrite.
    /// With entries 900, 500, 300 and our 400, the third entry is replaced.
    /// </summary>
    void ValidateScore()
    {
        WebClient webClient = new WebClient();
        Stream s = webClient.OpenRead(scoresUrl + "/game_list/FreeRunHighScores.txt");
        StreamReader sr = new StreamReader(s);
        int x = 0;
        currentLine = 0;
        while (!sr.EndOfStream)
        {
            string temp = sr.ReadLine();
            if (!string.IsNullOrEmpty(temp))
            {
                foreach (var part in temp.Split(new char[] { ',' }))
                {
                    x = x + 1;
                    if (x == 1)
                    {
                        webPlayer = part;
                    }
                    if (x == 2)
                    {
                        webLevel = part;
                    }
                    if (x == 3)
                    {
                        webScore = part;
                        x = 0;
                        currentLine++;
                        if (long.Parse(webScore) <= long.Parse(sendScore))
                        {
                            if (sendPlayer == webPlayer && (long.Parse(webScore) == long.Parse(sendScore)))
                            {
                                StartCoroutine("NoHighScore");
                                sr.Close();
                                return;
                            }
                            else if (sendPlayer != webPlayer && (long.Parse(webScore) == long.Parse(sendScore)))
                            {
                                StartCoroutine("NoHighScore");
                                sr.Close();
                                return;
                            }
                            else
                            {
                                StartCoroutine("AddHighScore");
                                sr.Close();
                                return;
                            }
                        }
                        else if (currentLine == 11)
                        {
                            sr.Close();
                            NoHighScore();
                            return;
                        }
                    }
                }
            }
        }
        // Reaching the end of the list without a lower score also means no high score.
        sr.Close();
        NoHighScore();
        return;
    }
    /// <summary>
    /// The post request is started but its response is not awaited; after five seconds the menus
    /// are cleared and FreeRunner is reset and told to retry.
    /// </summary>
    IEnumerator AddHighScore()
    {
        audio.clip = applause;
        gameObject.GetComponent<AudioSource>().enabled = true;
        audio.Play();
        countDownMenu.SetActive(true);
        countDownLabel.GetComponent<UILabel>().text = "NEW HIGHSCORE";
        string sendTotal = sendPlayer + "," + sendLevel + "," + sendScore;
        string sendOverWrite = webPlayer + "," + webLevel + "," + webScore;
        // Both entries are URL-escaped because they contain commas and a player name taken from
        // PlayerPrefs.
        WWW highScore = new WWW(scoresUrl + "/highScore_post.php?a=69&z=96&st=" + WWW.EscapeURL(sendTotal) + "&so=" + WWW.EscapeURL(sendOverWrite));
        yield return new WaitForSeconds(5);
        gameObject.GetComponent<AudioSource>().enabled = false;
        menuCamera.GetComponent<AudioListener>().enabled = false;
        countDownMenu.SetActive(false);
        countDownLabel.GetComponent<UILabel>().text = string.Empty;
        gameOverMenu.SetActive(false);
        level.GetComponent<FreeRunner>().retry = true;
        level.GetComponent<FreeRunner>().level = 1;
        level.GetComponent<FreeRunner>().spawnCount = 0;
        level.GetComponent<FreeRunner>().gears = 0;
    }
    /// <summary>
    /// Hides the game over menu and turns off the menu camera's listener; setting retry lets
    /// FreeRunner reset and build a new maze.
    /// </summary>
    void NoHighScore()
    {
        gameOverMenu.SetActive(false);
        menuCamera.GetComponent<AudioListener>().enabled = false;
        level.GetComponent<FreeRunner>().retry = true;
    }
}
