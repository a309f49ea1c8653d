/*
 * Tracks whether the run is playing, cleared or over. Goal and GameOver show the result UI and
 * start a one-second wait, after which any key reloads the game scene. GameOver is ignored after a
 * clear, and Escape quits at any time.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    public GameState gameState;
    private float restartTime;

    void Awake()
    {
        if(instance == null)
        {
            instance = this;
            // Only the first copy becomes the instance and survives scene loads, but every copy
            // still loads the config below.
            DontDestroyOnLoad(gameObject);
        }

        // 設定の取得

        GameConfig.instance.Load("./config.json");
    }

    void Start()
    {
        SoundManager.instance.PlayBGM("Musics/Music01");
    }

    void Update()
    {
        if (gameState == GameState.GameClear || gameState == GameState.GameOver)
        {
            if (restartTime <= Time.time && Input.anyKeyDown)
            {
                SceneManager.LoadScene("game");
                // Reset here because the surviving instance keeps its state across the reload.
                gameState = GameState.Playing;
            }
        }

        if(Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    public void Goal()
    {
        UI.instance.ShowResult(true);
        gameState = GameState.GameClear;
        restartTime = Time.time + 1.0f;
    }

    public void GameOver()
    {
        // すでにクリアしていたら処理を止める
        if (gameState == GameState.GameClear) return;

        UI.instance.ShowResult(false);
        gameState = GameState.GameOver;
        restartTime = Time.time + 1.0f;
    }
}
